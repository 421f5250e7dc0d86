/*
 * Repeatedly sets the light to a random intensity in the min–max range and holds it for a random
 * interval in the flicker-speed range.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LightFlicker : MonoBehaviour
{
	public float	minFlickerSpeed	= 0.01f;
	public float	maxFlickerSpeed	= 0.1f;
	public float	minLightIntensity;
	public float	maxLightIntensity = 1;

	public virtual IEnumerator Start()
	{
		for(;;)
		{
			light.intensity		=	Random.Range(minLightIntensity, maxLightIntensity);
			yield return new WaitForSeconds(Random.Range(minFlickerSpeed, maxFlickerSpeed));
		}
	}
}
