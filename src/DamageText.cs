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
		color = new Color((float)0.8, (float)0.8, 0, 1);
		scroll = (float)0.05;
		duration = (float)1.5;
	}

	public virtual void OnEnable()
	{
		// The pooled popup is reset on every spawn so a reused instance starts fully visible.
		guiText.material.color = color;
		alpha = 1;
	}

	public virtual void Update()
	{
		if (!(alpha <= 0))
		{
			float x = transform.position.y + scroll * Time.deltaTime;
			Vector3 position = transform.position;
			position.y = x;
			transform.position = position;
			// Alpha falls from 1 to 0 over duration seconds, after which the object is returned to
			// the pool.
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
