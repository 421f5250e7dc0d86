/*
 * Floating damage popup that rises and fades its GUI text, then returns to the pool. OnEnable
 * restores full opacity so a reused instance starts visible.
 */
using UnityEngine;
using System;

[Serializable]
public class DamageText : MonoBehaviour
{
	public Color color;

	public float scroll;

	public float duration;

	public float alpha;

	public DamageText()
	{
		color = new Color(0.8f, 0.8f, 0, 1);
		scroll = 0.05f;
		duration = 1.5f;
	}

	public virtual void OnEnable()
	{
		guiText.material.color = color;
		alpha = 1;
	}

	public virtual void Update()
	{
		if (alpha > 0)
		{
			Vector3 position = transform.position;
			position.y += scroll * Time.deltaTime;
			transform.position = position;
			// Alpha falls from 1 to 0 over duration seconds, which is 1.5 by default.
			alpha -= Time.deltaTime / duration;
			Color textColor = guiText.material.color;
			textColor.a = alpha;
			guiText.material.color = textColor;
		}
		else
		{
			PoolManager.Despawn(transform);
		}
	}
}
