/*
 * Plays a two-image credits sequence on unscaled time, then loads scene index 1. Start fades the
 * first image in, holds it for a second, fades it out and pauses half a second. It then shows the
 * second image at once for two seconds and fades it out at half the rate, while OnGUI draws both
 * full-screen at those alphas.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class MenuCredits : MonoBehaviour
{
	public float		alpha1;
	public float		alpha2;
	public Texture2D	credits1;
	public Texture2D	credits2;

	public virtual IEnumerator Start()
	{
		float t			=	Time.realtimeSinceStartup;

		// Lerping by a fraction of the remainder only approaches 1, so the loop stops at 0.99 and
		// the next line snaps the value.
		while(alpha1 < 0.99f)
		{
			alpha1			=	Mathf.Lerp(alpha1, 1, TimeManager.GetRealDeltaTime()*2);
			yield return null;
		}

		alpha1				=	1;
		t			=	Time.realtimeSinceStartup;
		// Waits until a full second of real time has passed since t.
		while(t > Time.realtimeSinceStartup - 1)
			yield return null;

		t			=	Time.realtimeSinceStartup;

		while(alpha1 >= 0.01f)
		{
			alpha1			=	Mathf.Lerp(alpha1, 0, TimeManager.GetRealDeltaTime()*2);
			yield return null;
		}

		alpha1				=	0;
		t			=	Time.realtimeSinceStartup;

		while(t > Time.realtimeSinceStartup - 0.5f)
			yield return null;

		alpha2				=	1;
		t			=	Time.realtimeSinceStartup;

		while(t > Time.realtimeSinceStartup - 2)
			yield return null;

		t			=	Time.realtimeSinceStartup;
		while(alpha2 >= 0.01f)
		{
			alpha2			=	Mathf.Lerp(alpha2, 0, TimeManager.GetRealDeltaTime());
			yield return null;
		}

		alpha2				=	0;
		Application.LoadLevel(1);
	}

	public virtual void OnGUI()
	{
		GUI.color	=	new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha1);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), credits1, ScaleMode.ScaleAndCrop);

		GUI.color	=	new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha2);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), credits2, ScaleMode.ScaleAndCrop);
	}
}
