using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[Serializable]
public class CharacterMovement : MonoBehaviour
{
	// This will be the speed that the character moves at.
	public float Speed = 5;

	public float MaxSpeed = 20;

	public float SlowDownSpeed = 0.5f;

	Vector3 move;

	NavMeshAgent controller; // We'll use the controller to move the character.

	Health healthScript; // We'll use this to get the character's remaining health.

	ColorCorrectionCurves colorImageEffect; // This image effect will make the game go black & white on death.

	CharacterShooting characterShooting; // We need a reference to this to read the secondary weapon's mana cost.

	public Texture2D HealthBarTexture;

	public GUISkin Skin;

	public Texture2D MoneyIcon;

	bool hasDied;

	// Use this for initialization
	public virtual void Start() {
		controller = GetComponent<NavMeshAgent>();
		healthScript = GetComponent<Health>();
		colorImageEffect = Camera.main.gameObject.GetComponent<ColorCorrectionCurves>();
		characterShooting = GetComponent<CharacterShooting>();

		// We'll use the respawn function to position the character at the appropriate point.
		Respawn();
	}
	
	// Update is called once per frame
	public virtual void Update() {
		// If the game is paused...
		if (Time.timeScale == 0.0001f) {
			return;
		}

		// Get the axis of input for the character's movement.
		move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		// Limit the length of the move Vector3 to one.
		move = move.normalized * Mathf.Clamp01(move.magnitude);
		// Move the character with the controller, pulling it downwards as well.
		controller.Move((move * Speed + (Vector3.up * -10)) * Time.deltaTime);

		//tipping point, reached max velocity
		if (controller.velocity.magnitude > MaxSpeed) {
			controller.velocity = controller.velocity.normalized * Mathf.Clamp(controller.velocity.magnitude, 0, MaxSpeed);
		}

		// Between waves, restore the character's health.
		if (WaveManager._EnemyCount == -1) {
			if (healthScript.CurrentHealth < healthScript.MaxHealth) {
				healthScript.Damage(-Time.deltaTime * 100); // repair the character to full (if not at max already)
			}
		}

		ApplyHealth();
	}

	// Using the image effect make the game black & white as the character approaches death, using the Health script to determine those properties.
	public virtual void ApplyHealth() {
		// Saturation reaches zero only at zero health and is full from half health upward: 30 of
		// 100 health gives 0.6.
		colorImageEffect.saturation = Mathf.Clamp01(healthScript.CurrentHealth * 2 / healthScript.MaxHealth);
	}

	public virtual void OnGUI() {
		// order matters if different skins are used. will depend on the elements
		GUI.skin = Skin;
		GUI.depth = -20;

		// Money Gain
		string moneyText = GameManager._GlobalSave.Money + " NC\t";
		// The text width is measured so the label is right-aligned against the screen edge.
		GUI.Label(new Rect(Screen.width - Skin.label.CalcSize(new GUIContent(moneyText)).x, 10, Skin.label.CalcSize(new GUIContent(moneyText)).x, 50), moneyText);


		// Bottom two bars
		if (!GameManager.isFreezed) { // if game is not in pause
			// Both bars grow from the screen centre: health is drawn with a negative width so it
			// extends left, mana extends right.
			float HPBarWidth = (Screen.width - 14) / 2;

			// Health bar:
			float HealthBarAlpha = 0.25f;
			Color barColor = GUI.color;
			barColor.a = HealthBarAlpha;
			GUI.color = barColor;
			GUI.DrawTexture(new Rect(5, Screen.height - 19, Screen.width - 10, 14), HealthBarTexture);
			float HPBarAlpha = 0.75f;
			barColor = GUI.color;
			barColor.a = HPBarAlpha;
			GUI.color = barColor;
			// This replaces the colour entirely, so the alpha set just above has no effect on the
			// health bar.
			GUI.color = new Color(216 / 255f, 63 / 255f, 63 / 255f);
			GUI.DrawTexture(new Rect((Screen.width / 2), Screen.height - 17, -HPBarWidth * (healthScript.CurrentHealth / healthScript.MaxHealth), 10), HealthBarTexture);

			// Mana bar:
			bool haveSecondaryWeapon = characterShooting.SecondaryProjectile.Prefab != null;
			GUI.color = new Color(51/255f, 58/255f, 107/255f);
			// The mana bar dims to half alpha when there is not enough mana for one secondary
			// shot.
			float MPBarAlpha = haveSecondaryWeapon ? ((Mana.GetMana() < characterShooting.SecondaryProjectile.ManaCost) ? 0.5f : 0.75f) : 0.75f;
			barColor = GUI.color;
			barColor.a = MPBarAlpha;
			GUI.color = barColor;
			// Mana bar length scales with the maximum mana, where a maximum of 100 fills half the
			// screen.
			HPBarWidth = HPBarWidth * Mana.GetMaxMana() / 100;
			if (HPBarWidth > 0) GUI.DrawTexture(new Rect((Screen.width / 2), Screen.height - 17, HPBarWidth * Mana.GetMana() / Mana.GetMaxMana(), 10), HealthBarTexture);
		}
	}

	/// <summary>
	/// The counter is updated before any yield so a death is recorded even if the coroutine is
	/// stopped.
	/// </summary>
	public virtual IEnumerator Death() {
		// Prevent this function from being called more than once.
		if (hasDied) yield break;
		hasDied = true;
		GameManager.isFreezed = true;
		GameManager._GlobalSave.Deaths = GameManager._GlobalSave.Deaths + 1;

		// I declare random time and position variables that I'll use to give the camera a shake effect when the character dies.
		float ranTime = 0;
		Vector3 ranPos = Vector3.zero;
		// Declare a variable to hold the camera's transform, and set this as the main camera.
		Transform cameraTrans = Camera.main.transform;
		// Move the camera to an angled position over the character.
		cameraTrans.position = transform.position + new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(6f, 8f), UnityEngine.Random.Range(-3f, 3f));
		// Reduce time significantly, to give a slow motion effect.
		TimeManager.SetTimeScale(0.025f);
		float t = 0;
		// Whilst the time is still slowed down, but before the scene is reset...
		while (t < 5) {
			// When the realtime is greater than the ranTime, set a new ranTime and a new ranPos for the camera to move towards.
			if (ranTime < Time.realtimeSinceStartup) {
				ranTime = Time.realtimeSinceStartup + UnityEngine.Random.Range(1f, 2f);
				ranPos = transform.position + new Vector3(UnityEngine.Random.Range(-20f, 20f), 0, UnityEngine.Random.Range(-20f, 20f));
				ranPos.y = cameraTrans.position.y;
			}
			// Move the camera towards the most rec. ranPos, arriving when ranTime comes.
			cameraTrans.position = Vector3.Lerp(cameraTrans.position, ranPos, TimeManager.GetRealDeltaTime() / (ranTime - Time.realtimeSinceStartup));
			yield return null;

			// Desaturate the image.
			colorImageEffect.saturation = -0.5f;
			t += TimeManager.GetRealDeltaTime();
		}

		// Make time normal speed again.
		TimeManager.SetTimeScale(1);
		// Failed... this is for other methods in WaveManager to know about
		WaveManager._Failed = true;
		// Despawn everything
		WaveManager._Instance.DespawnAll();
		// respawn then
		Respawn();
		// wait 1 tenth of a second
		yield return new WaitForSeconds(0.1f);
		GameManager.isFreezed = false;
	}

	// The respawn function puts the character back at the most appropriate respawn point (i.e. the last one they passed before dying).
	public virtual void Respawn() {
		// Turn off the controller so that the character can be moved to the correct position without clipping issues.
		GetComponent<Collider>().enabled = false;
		controller.enabled = false;

		// Move the character to the respawn point nearest to them at the currenr point in the level.
		transform.position = GameObject.FindGameObjectsWithTag("Respawn").Aggregate((current, next) => Vector3.Distance(current.transform.position, transform.position) >= Vector3.Distance(next.transform.position, transform.position) ? next : current).transform.GetChild(0).position;

		// Turn the controller and collider on again.
		GetComponent<Collider>().enabled = true;
		controller.enabled = true;

		// Set hasDied to false again, so that the Death function can be called again if the character dies again.
		hasDied = false;
		// Restore the character to full health.
		SendMessage("OnEnable");
	}

	public void OnTriggerEnter(Collider c) {
		if (c.CompareTag("HealthOrb")) {
			// Negative damage heals by 10.
			healthScript.Damage(-10f);
			PoolManager.Despawn(c.transform);
		}
	}

}
