/*
 * Turns the transform each frame by Axis times Speed degrees in local space.
 */
using UnityEngine;

[System.Serializable]
public class RotateAroundAxis : MonoBehaviour
{
	public float	Speed		=	4;
	public Vector3	Axis		=	new Vector3(0, 1, 0);

	public virtual void Update()
	{
		transform.Rotate(Axis*Speed);
	}
}
