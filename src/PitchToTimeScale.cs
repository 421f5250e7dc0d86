/*
 * Sets an AudioSource's pitch each frame from the smoothed time scale, clamped to 0–1 and mapped
 * onto pitch 0.5–1.
 */
using UnityEngine;
using System;

[Serializable]
public class PitchToTimeScale : MonoBehaviour
{
		public AudioSource audioSource;
		
		public virtual void Start ()
		{
			if (!audioSource)
			audioSource = GetComponent<AudioSource>();
		}
		
		public virtual void Update ()
		{
			audioSource.pitch = 0.5f + Mathf.Clamp(TimeManager.GetSmoothTimeScale(), 0f, 1f) / 2;
		}
}
