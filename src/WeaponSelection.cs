/*
 * Shows a radial weapon menu and a between-waves upgrade screen. Holding WeaponSelect freezes the
 * game, slows time to 0.05 and draws the unlocked weapons among all but the last two. Releasing
 * with the mouse far enough out sets that weapon as the secondary projectile. Entering a
 * PlayerSpawn trigger while the enemy count is -1 opens the upgrade screen, which Escape saves and
 * closes. Gold pickups are also collected here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class WeaponSelection : MonoBehaviour
{
	public List<Weapon> Weapons;

	public float Radius;

	public GUISkin Skin;

	public Texture2D Background1;

	public Texture2D Background2;

	public Texture2D Background3;

	public Texture2D Pointer;

	private CharacterShooting characterShooting;

	private bool isSelecting;

	private bool isUpgrading;

	private int currentUpgrade;

	private Vector2 mousePos;

	private float alpha;

	private float[] alphas;

	/// <summary>
	/// Index of the weapon shown on the upgrade screen, kept within 0..9.
	/// </summary>
	private int currentUpgrading;

	private bool first;

	public WeaponSelection()
	{
		Radius = 200;
		first = true;
	}

	public virtual void Awake()
	{
		characterShooting = GetComponent<CharacterShooting>();
		// One fade value per weapon, indexed like Weapons.
		alphas = new float[Weapons.Count];
	}

	public virtual void OnEnable()
	{
		Camera.main.gameObject.GetComponent<CameraFollow>().target = transform.Find("Follow");
		for (int i = 0; i < Weapons.Count; i++)
		{
			Upgrade ug = Weapons[i].Ug;
			if (ug != null)
			{
				ug.Load(i);
			}
		}
	}

	public virtual void Save()
	{
		for (int i = 0; i < Weapons.Count; i++)
		{
			Upgrade ug = Weapons[i].Ug;
			if (ug != null)
			{
				ug.Save();
				// Each upgrade is saved and applied before the account is saved.
				ug.ApplyUpgrades();
			}
		}
		GameManager._Instance.accountManager.Save();
	}

	public virtual void OnGUI()
	{
		GUI.skin = Skin;
		if (!GameManager.isFreezed && Input.GetButtonDown("WeaponSelect"))
		{
			GameManager.isFreezed = true;
			isSelecting = true;
			TimeManager.SetTimeScale(0.05f);
			mousePos = Vector2.zero;
			alpha = 0;
			// A fresh array zeroes every slot fade each time the menu opens.
			alphas = new float[alphas.Length];
		}
		if (isSelecting)
		{
			alpha = Mathf.Lerp(alpha, 0.9f, TimeManager.GetRealDeltaTime());
			Vector2 center = new Vector2(Screen.width, Screen.height) / 2;
			// Sizes are based on a 720-pixel-high screen, so at 1080 everything scales by 1.5;
			// only the x factor is used, for both axes.
			Vector2 scale = new Vector2((float)Screen.height / 720, (float)Screen.height / 720);
			var slotCount = Weapons.Count - 2;
			characterShooting.CanShoot = false;
			// Vector from the mouse to the centre. The mouse counts as aiming once it is more than
			// a third of Radius away.
			mousePos = center - (Vector2)Input.mousePosition;
			bool isOut = mousePos.magnitude > Radius / 3;
			GUI.depth = -5;
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Background1);
			GUI.DrawTexture(new Rect(center.x - Background2.width / 2 * scale.x, center.y - Background2.height / 2 * scale.x, Background2.width * scale.x, Background2.height * scale.x), Background2);
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
			// Ring radius follows the background texture; a 750-pixel-wide texture at scale 1
			// gives 300.
			Radius = ((Background2.width - 150) * scale.x / 2);
			// The angle runs clockwise from the top of the screen: mouse straight up gives 0,
			// straight right gives 90.
			float angle = Vector2.Angle(-Vector2.up, mousePos);
			if (mousePos.x > 0)
			{
				angle = 360 - angle;
			}
			float slotAngle = 360 / (float)slotCount;
			// For example, six slots are 60° each, so an angle of 130 picks slot 2.
			var currentWeapon = (int)(angle / slotAngle);
			var release = Input.GetButtonUp("WeaponSelect");
			for (var i = 0; i < slotCount; i++)
			{
				if (Weapons[i].Ug.Upgrades.isUnlocked)
				{
					alphas[i] = Mathf.Lerp(alphas[i], (i == currentWeapon && isOut) ? 1 : 0.3f, TimeManager.GetRealDeltaTime() * 2);
					// Maps a fade of 0.3..1 to 0..1, so a slot's background shows only while that
					// slot fades toward highlighted.
					float slotAlpha = (alphas[i] - 0.3f) * 1.4285715f;
					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, slotAlpha);
					// Rotates the slot background into place; the opposite rotation below restores
					// the GUI matrix.
					GUIUtility.RotateAroundPivot(Mathf.Round(i * slotAngle), center);
					GUI.DrawTexture(new Rect(center.x - Background3.width / 2 * scale.x, center.y - Background3.height / 2 * scale.x, Background3.width * scale.x, Background3.height * scale.x), Background3);
					GUIUtility.RotateAroundPivot(Mathf.Round(-i * slotAngle), center);
					GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alphas[i]);
					Texture2D icon = Weapons[i].Icon;
					if (icon)
					{
						// Icons sit at the middle of their slot's arc.
						GUI.DrawTexture(new Rect(center.x + Mathf.Sin((slotAngle * i + slotAngle / 2) * Mathf.Deg2Rad) * Radius - icon.width / 2 * scale.x, center.y - Mathf.Cos((slotAngle * i + slotAngle / 2) * Mathf.Deg2Rad) * Radius - icon.height / 2 * scale.x, icon.width * scale.x, icon.height * scale.x), icon);
					}
					if (i == currentWeapon)
					{
						if (isOut)
						{
							GUI.Label(new Rect(center.x - 100, center.y - 100, 200, 200), Weapons[i].Prefab.gameObject.name);
						}
					}
					// Releasing closes the menu. The time scale is reset only if it is still the
					// menu's 0.05.
					if (release)
					{
						if (i == currentWeapon)
						{
							if (isOut)
							{
								characterShooting.SecondaryProjectile = Weapons[i];
							}
						}
						isSelecting = false;
						characterShooting.CanShoot = true;
						if (Time.timeScale == 0.05f)
						{
							TimeManager.SetTimeScale(1);
						}
						GameManager.isFreezed = false;
					}
				}
			}
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
			GUI.depth = -10;
			// The pointer is placed below the centre at the mouse's distance, then rotated around
			// the centre so it lands under the mouse.
			Vector2 pointerPos = new Vector2(center.x, center.y + mousePos.magnitude);
			pointerPos.x -= (float)Pointer.width / 2;
			pointerPos.y -= (float)Pointer.height / 2;
			float pointerAngle = Vector2.Angle(Vector2.up, mousePos);
			if (mousePos.x < 0)
			{
				pointerAngle = 360 - pointerAngle;
			}
			GUIUtility.RotateAroundPivot(pointerAngle, center);
			GUI.DrawTexture(new Rect(pointerPos.x, pointerPos.y, Pointer.width, Pointer.height), Pointer);
			GUIUtility.RotateAroundPivot(-pointerAngle, center);
			// Same close as inside the loop, so releasing still ends the menu when no slot is
			// unlocked.
			if (release)
			{
				isSelecting = false;
				characterShooting.CanShoot = true;
				if (Time.timeScale == 0.05f)
				{
					TimeManager.SetTimeScale(1);
				}
				GameManager.isFreezed = false;
			}
		}
		if (isUpgrading)
		{
			// Draw returns a step through the weapons. The index wraps within 0..9, and the newly
			// shown upgrade is reset.
			int i = Weapons[currentUpgrading].Ug.Draw();
			if (i != 0)
			{
				currentUpgrading += i;
				if (currentUpgrading >= 10)
				{
					currentUpgrading -= 10;
				}
				else if (currentUpgrading < 0)
				{
					currentUpgrading += 10;
				}
				Weapons[currentUpgrading].Ug.DrawReset();
			}
		}
	}

	public virtual void LateUpdate()
	{
		if (isUpgrading)
		{
			// Escape saves every upgrade before resuming at normal time.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Save();
				isUpgrading = false;
				Time.timeScale = 1;
				GameManager.isFreezed = false;
			}
			if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				currentUpgrading++;
				if (currentUpgrading >= 10)
				{
					currentUpgrading -= 10;
				}
				Weapons[currentUpgrading].Ug.DrawReset();
			}
			if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				currentUpgrading--;
				if (currentUpgrading < 0)
				{
					currentUpgrading += 10;
				}
				Weapons[currentUpgrading].Ug.DrawReset();
			}
		}
	}

	public virtual void OnTriggerEnter(Collider c)
	{
		// The first trigger entry after creation is ignored.
		if (first)
		{
			first = false;
		}
		else if (WaveManager._EnemyCount == -1 && !GameManager.isFreezed && c.CompareTag("PlayerSpawn"))
		{
			isUpgrading = true;
			Time.timeScale = 0.0001f;
			Weapons[currentUpgrading].Ug.DrawReset();
			GameManager.isFreezed = true;
		}
	}

	public virtual void OnCollisionEnter(Collision c)
	{
		if (c.contacts[0].otherCollider.CompareTag("Gold"))
		{
			// Adds the gold's value with a rounded ±10% jitter, so 50 gives 45 to 55, then returns
			// the pickup to the pool.
			GameManager._GlobalSave.Money += Mathf.Round(c.contacts[0].otherCollider.gameObject.GetComponent<Gold>().GetValue() * UnityEngine.Random.Range(0.9f, 1.1f));
			PoolManager.Despawn(c.contacts[0].otherCollider.transform);
		}
	}
}
