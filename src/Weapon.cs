/*
 * Selectable weapon entry: the prefab it fires, its menu icon, its mana cost and its upgrade.
 */
using System;
using UnityEngine;

[Serializable]
public class Weapon
{
	public Transform Prefab;
	public Texture2D Icon;
	public float ManaCost;
	public Upgrade Ug;
}
