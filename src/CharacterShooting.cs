using System;
using System.Linq;

using UnityEngine;

[Serializable]
public class CharacterShooting : MonoBehaviour
{
	
	public float TurnSpeed = 2f;
	public bool ShouldUseController;

	public Transform VisualMesh;


	Quaternion targetRotation;

	Vector3 last;

	float shootingTimer;

	public float ShootingDelay = 0.25f;
	public Weapon MainProjectile;
	public Weapon SecondaryProjectile;

	public bool CanShoot = true;
	public LayerMask Mask;

	// Update is called once per frame
	public virtual void Update() {

		RaycastHit hit = default(RaycastHit);

		// Tilts the visible mesh to match the ground normal below, then reapplies the body's yaw
		// around that tilted up axis.
		if (Physics.Raycast(transform.position, -transform.up, out hit, 5f)) {
			VisualMesh.up = Vector3.Lerp(VisualMesh.up, hit.normal, Time.deltaTime * 10f);
			VisualMesh.RotateAround(VisualMesh.position, VisualMesh.up, transform.localEulerAngles.y);
		}


		// If the game is paused, return.
		if (Time.timeScale != 1f)
			return;
		
		// Getting input from joystick
		Vector3 stickInput = new Vector3(Input.GetAxisRaw("Gamepad Horizontal"), 0, -Input.GetAxisRaw("Gamepad Vertical"));
		// Compare mouse position with last mouse position
		float mouseMovement = Input.GetAxisRaw("Mouse X") + Input.GetAxisRaw("Mouse Y");

		// Gamepad mode is chosen only when the mouse is still and a stick is pushed; any mouse
		// movement switches back.
		if (mouseMovement == 0 && stickInput != Vector3.zero) {
			ShouldUseController = true;
			Screen.showCursor = false;
		} else if (mouseMovement != 0) {
			ShouldUseController = false;
			Screen.showCursor = true;
		}

		// We declare a ray for this
		Ray ray;
		// and a Vector3 to hold the end position of the ray
		Vector3 aimPoint = default(Vector3);


		if (ShouldUseController == false) {
			// We assign a Ray using the Main Camera function ScreenPointToRay.
			// The function requires a Vector3 (x, y, z) and as such we use the same Vector3
			// function to get the current position of the mouse (Input.mousePosition) so that
			// we can generate a line from that position on screen to somewhere else.
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			// We then cast the ray we just created to see if it finds anything (i.e. does it collide
			// with any object that has a collider affixed?)
			if (Physics.Raycast(ray, out hit)) {
				aimPoint = hit.point;
				aimPoint.y = transform.position.y;
				// last keeps the aim direction, so aiming holds when the ray misses or the stick
				// is released.
				last = aimPoint - transform.position;
			} else aimPoint = transform.position + last;
		} else {
			//allow controller to act when a palyer is using controller inputs
			if (stickInput != Vector3.zero) last = stickInput;
			aimPoint = transform.position + last;
		}

		// We will match our rotation to the rotation of the mouse pointer, so that the player can aim where they want to with the mouse
		// Next, we store the target rotation as a rotation straight towards our mouse pointer.
		targetRotation = Quaternion.LookRotation(aimPoint - transform.position);
		// We then assign the Slerp function to the player's rotation, making them face towards the mouse pointer to full effect.
		// The Slerp function appears similalar to the Lerp function, but it can accept rotations as well as positions. It requires that we
		// specify where we're heading, where we're currently standing, and how far towards where we're heading to we should be.
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, TurnSpeed * Time.deltaTime);
		
		Vector3 shotTarget;
		Quaternion shotRotation = default(Quaternion);

		if (Input.GetButton("Fire1") || Input.GetButton("Fire2")) {

			// Projectile direction always comes from the mouse ray, even in gamepad mode; with no
			// hit it fires straight ahead.
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f, Mask.value)) {
				shotTarget = hit.point;
				shotTarget.y += 0.5f;
			} else shotTarget = transform.position + transform.forward;

			shotRotation = Quaternion.LookRotation(shotTarget - transform.position);
		}


		// If we can fire again and we press fire1, we restart the shootingTimer and create a new projectile.
		if (Input.GetButton("Fire1") && shootingTimer < Time.time) {
			shootingTimer = Time.time + ShootingDelay;
			// Main fire spawns one unit ahead of the character, the secondary at its centre.
			PoolManager.Spawn(MainProjectile.Prefab, transform.position +  transform.forward, shotRotation);
		}

		// We call SecondaryWeapon to see if our player even has a secondary weapon(prefab) to use, then if they have, we check for input.
		// if they have, and can use, we set/deduct the manacost, then spawns new prefab/generates a model.
		if (SecondaryProjectile != null && Input.GetButtonDown("Fire2") && Mana.GetMana() >= SecondaryProjectile.ManaCost) {
			// The cost is passed to SetMana, which is relied on to deduct it.
			Mana.SetMana(SecondaryProjectile.ManaCost);
			PoolManager.Spawn(SecondaryProjectile.Prefab, transform.position, shotRotation);
		}

	}

}
