using UnityEngine;

[System.Serializable]
public class CameraFollow : MonoBehaviour
{
	public Transform	target;

	public virtual void LateUpdate()
	{
		// While frozen the death camera and the menus move or hold the camera.
		if(GameManager.isFreezed)
			return;

		transform.position	=	target.position;
		transform.rotation	=	target.rotation;
	}
}
