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

		// Only the position: the camera keeps its own rotation, so the hero's turning does not turn it.
		transform.position	=	target.position;
	}
}
