/*
 * Global mana pool, reached through static methods that use whichever instance was enabled last.
 * It refills continuously, and LockMana moves capacity from MaxMana into LockedMana.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class Mana : MonoBehaviour
{
	[NonSerialized]
	public static Mana _Instance;

	public float MaxMana;

	public float LockedMana;

	public float CurrentMana;

	public Mana()
	{
		MaxMana = 100;
	}

	public virtual void OnEnable()
	{
		_Instance = this;
		CurrentMana = MaxMana;
		// Respawn sends OnEnable again; one refill runs at a time.
		StopAllCoroutines();
		StartCoroutine(Refill());
	}

	public virtual IEnumerator Refill()
	{
		while (true)
		{
			// A negative cost adds mana, 12 per second.
			SetMana(-Time.deltaTime * 12);
			if (!enabled)
			{
				break;
			}
			yield return null;
		}
	}

	public static float GetMana()
	{
		return _Instance.CurrentMana;
	}

	public static float GetMaxMana()
	{
		return _Instance.MaxMana;
	}

	public static void LockMana(float i)
	{
		_Instance.LockedMana += i;
		_Instance.MaxMana -= i;
	}

	public static void SetMana(float i)
	{
		// Current mana is clamped to 0..MaxMana, so lowering MaxMana through LockMana caps current
		// mana on its next change.
		_Instance.CurrentMana = Mathf.Clamp(_Instance.CurrentMana - i, 0, _Instance.MaxMana);
	}
}
