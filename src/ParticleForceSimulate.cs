using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class ParticleForceSimulate : MonoBehaviour
{
	private ParticleSystem myParticle;

	public virtual IEnumerator Start()
	{
		myParticle = GetComponent<ParticleSystem>();
		while (true)
		{
			// The system is stepped manually by real time, once a frame and without restarting, so
			// particles keep moving while the time scale is near zero.
			myParticle.Simulate(TimeManager.GetRealDeltaTime(), true, false);
			yield return null;
		}
	}
}
