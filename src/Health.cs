/*
 * Tracks hit points, refilled to MaxHealth on each enable. Damage randomises the amount, shows a
 * popup through DamageIndicator and sends Death once health reaches zero.
 */
using UnityEngine;
using System;

[Serializable]
public class Health : MonoBehaviour
{
	public float MaxHealth;

	public float CurrentHealth;

	public Transform PopupPrefab;

	public ParticleSystem DeathEmitter;

	public Health()
	{
		MaxHealth = 100;
		CurrentHealth = 100;
	}

	public virtual void Start()
	{
		OnEnable();
	}

	public virtual void OnEnable()
	{
		CurrentHealth = MaxHealth;
	}

	public virtual void Damage(float d)
	{
		// Adds a rounded ±10% jitter, so 20 becomes anything from 18 to 22.
		d += Mathf.Round(UnityEngine.Random.Range(-d / 10, d / 10));
		CurrentHealth -= d;
		DamageIndicator(d);
		if (CurrentHealth <= 0)
		{
			gameObject.SendMessage("Death");
		}
		// Clamping after the Death check also keeps healing (negative d) from exceeding MaxHealth.
		CurrentHealth = Mathf.Clamp(CurrentHealth, 0, MaxHealth);
	}

	public virtual void DamageIndicator(float d)
	{
		// Negated and rounded to hundredths, so 20 damage shows "-20" and a heal of -5 shows "+5".
		d = Mathf.Round(-d * 100) / 100f;
		var ScreenPos = Camera.main.WorldToViewportPoint(transform.position);
		ScreenPos.x = Mathf.Clamp(ScreenPos.x, 0.05f, 0.95f);
		ScreenPos.y = Mathf.Clamp(ScreenPos.y, 0.05f, 0.9f);
		ScreenPos.z = 0;
		Transform t = PoolManager.Spawn(PopupPrefab, ScreenPos, Quaternion.identity);
		t.guiText.text = (d <= 0 ? string.Empty : "+") + d.ToString();
	}
}
