/*
 * Plain serializable record of saved progress: wave, position, character class, health, money,
 * deaths and ten upgrade strings. The constructor sets Class to -1, which GameManager.Load treats
 * as no character, health to 100 and every upgrade to empty.
 */
using UnityEngine;

[System.Serializable]
public class GlobalSave
{
	public int		Wave;
	public Vector3	Position;
	public int		Class;

	public float	Health;
	public float	Money;

	public float	Deaths;

	public string	Upgrade0;
	public string	Upgrade1;
	public string	Upgrade2;
	public string	Upgrade3;
	public string	Upgrade4;
	public string	Upgrade5;
	public string	Upgrade6;
	public string	Upgrade7;
	public string	Upgrade8;
	public string	Upgrade9;

	public GlobalSave()
	{
		Position		=	Vector3.zero;
		Class			=	-1;
		Health			=	100;

		Upgrade0		=	string.Empty;
		Upgrade1		=	string.Empty;
		Upgrade2		=	string.Empty;
		Upgrade3		=	string.Empty;
		Upgrade4		=	string.Empty;
		Upgrade5		=	string.Empty;
		Upgrade6		=	string.Empty;
		Upgrade7		=	string.Empty;
		Upgrade8		=	string.Empty;
		Upgrade9		=	string.Empty;
	}
}
