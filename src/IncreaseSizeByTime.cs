/*
 * Grows a pooled object along Axis every frame, starting from unit scale with pitch and roll
 * cleared on enable. The defaults widen X by 2 units a second.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class IncreaseSizeByTime : MonoBehaviour
{
	public float Speed;

	public Vector3 Axis;

	public IncreaseSizeByTime()
	{
		Speed = 2;
		Axis = new Vector3(1, 0, 0);
	}

	public virtual void OnEnable()
	{
		transform.localScale = Vector3.one;
		transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
		StartCoroutine(Scale());
	}

	public virtual IEnumerator Scale()
	{
		while (true)
		{
			transform.localScale += Axis * Speed * Time.deltaTime;
			yield return null;
		}
	}
}
