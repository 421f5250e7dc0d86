/*
 * Debuff data that Attack sends to hit agents as a "Type,Amount,Time" message.
 */
using System;

[Serializable]
public class Buff
{
	public string Type;
	public float Amount;
	public float Time;

	public Buff()
	{
		Type = "fire";
		Amount = 5;
		Time = 5;
	}
}
