/*
 * Drives one pooled enemy: each frame it steers a NavMeshAgent at the object tagged Player, fires
 * when the player is in range and in line of sight, tilts its visual mesh to the ground and ticks
 * timed debuffs. OnEnable resets per-life state so a respawned instance starts clean, and
 * OnEnable/OnDisable keep WaveManager._EnemyCount in step. Shoot halts the agent, then restores
 * speed from GetSpeed, which reads the SpeedModifier that Debuff sets. Death disables the enemy,
 * drops loot and despawns it after the death emitter's lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Enemy : MonoBehaviour
{
	/// <summary>
	/// Seconds between shots at SpeedModifier 1; Shoot divides it by SpeedModifier, so a modifier
	/// of 0.5 doubles the wait.
	/// </summary>
	public float		ShootingSpeed = 2;
	public float		ShootingStopTimer = 1;
	public float		MinimumDistanceToShoot = 10;
	public float		SlowDownAmount = 0.5f;
	public Transform	Projectile;

	public bool			DirectAim = true;
	public float		SpeedModifier = 1;

	public Renderer		myRenderer; 

	public LayerMask	Layermask;
	public LayerMask	VisualLayerMask;

	public Animation	Animator;
	/// <summary>
	/// Local-space offset added to the position captured when an attack starts, reapplied every
	/// frame while the Attack animation plays.
	/// </summary>
	public Vector3		Offset;

	private NavMeshAgent	nav;
	private Transform		player;
	
	private float			shootTimer;

	public Transform		VisualMesh;

	private Color			color = Color.white;
	private Material		originalMaterial;

	private Health			health;
	private float			defaultSpeed;
	private bool			isDead;

	private Transform		globalParent;
	/// <summary>
	/// Active debuffs keyed by type ("speed" or "fire"), so each type has at most one entry;
	/// OnEnable recreates it empty.
	/// </summary>
	private Dictionary<string, Buff> debuffs;

	public Transform	HealthOrb;
	public Transform	Gold;
	public float		GoldAmount = 100;

	public virtual void Awake()
	{
		globalParent	=	GameObject.Find("DynamicParent").transform;
		nav				=	GetComponent(typeof(NavMeshAgent)) as NavMeshAgent;
		defaultSpeed	=	nav.speed;
		originalMaterial=	myRenderer.sharedMaterial;
		health			=	GetComponent<Health>();
	}

	public virtual void Start()
	{
		transform.parent	=	globalParent;
	}


	public virtual void OnEnable()
	{
		if(health.DeathEmitter)
			health.DeathEmitter.Clear();

		player				=	GameObject.FindGameObjectWithTag("Player").transform;
		collider.enabled	=	true;
		nav.enabled			=	true;
		myRenderer.enabled	=	true;
		transform.parent	=	globalParent;

		debuffs				=	new Dictionary<string, Buff>();

		myRenderer.sharedMaterial	=	originalMaterial;
		color				=	Color.white;
		nav.speed			=	defaultSpeed;

		// Paired with the decrement in OnDisable, so the count follows how many enemies are
		// enabled.
		WaveManager._EnemyCount++;

		isDead				= false;
	}

	public virtual void OnDisable()
	{
		WaveManager._EnemyCount--;
		WaveManager.UpdateCount();
	}

	public virtual void Update()
	{
		if(!nav || !player || !nav.enabled)
			return;

		// 0.0001f is the value GameManager and TimeManager.SetTimeScale use for a paused game; the
		// exact comparison halts the agent only at that value.
		if(Time.timeScale == 0.0001f)
			nav.Stop(true);
		else
			nav.Resume();

		MoveUpdate();
		ShootUpdate();
		OtherUpdate();
	}

	public virtual void MoveUpdate()
	{
		nav.destination		=	player.position;
	}

	public virtual void ShootUpdate()
	{
		RaycastHit hit	=	new RaycastHit();

		if(shootTimer >= Time.time)
			return;

		// Compares squared lengths to avoid a square root; at exactly the boundary distance no
		// shot is taken.
		if((player.position - transform.position).sqrMagnitude >=	MinimumDistanceToShoot*MinimumDistanceToShoot)
			return;

		// Anything on Layermask between enemy and player, other than the player's own collider,
		// blocks the shot; if nothing is hit, the shot goes ahead.
		if(Physics.Linecast(transform.position, player.position, out hit, Layermask))
			if(hit.collider != player.collider)
				return;

		StartCoroutine(Shoot());
	}

	public virtual void OtherUpdate()
	{
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(transform.position, -transform.up, out hit, 5, VisualLayerMask))
		{
			VisualMesh.up	=	Vector3.Lerp(VisualMesh.up, hit.normal, Time.deltaTime*10);
			VisualMesh.RotateAround(VisualMesh.position, VisualMesh.up, transform.localEulerAngles.y);
		}

		// Iterates a copy because expired entries are removed from the dictionary inside the loop.
		foreach(Buff b in new List<Buff>(debuffs.Values))
		{
			b.Time	-=	Time.deltaTime;

			if(b.Time <= 0)
			{
				if(b.Type == "speed")
				{
					// Clears the tint only while it is still the slow's blue, so a fire tint set
					// later survives.
					color			=	color == Color.blue	?	Color.white	:	color;
					SpeedModifier	=	1;
					nav.speed		=	defaultSpeed;
				}
				else
					color =	color == Color.red	?	Color.white	:	color;

				debuffs.Remove(b.Type);
			}
			else
			{
				if(b.Type == "fire")
				{
					// Damage this frame is Amount spread over the remaining seconds: Amount 10
					// with 2 s left and a frame delta of 0.02 gives 0.1.
					health.Damage(b.Amount/b.Time*TimeManager.GetDeltaTime());
				}
			}
		}

		// Fades toward the tint at five times delta per second; once settled on the original
		// colour, it swaps back to the shared material and destroys its own copy. Only the fade
		// reads material, which copies the shared one.
		if(myRenderer.sharedMaterial.color != color)
			myRenderer.material.color = Color.Lerp(myRenderer.material.color, color, TimeManager.GetDeltaTime()*5);

		else if(myRenderer.sharedMaterial != originalMaterial && myRenderer.sharedMaterial.color == originalMaterial.color)
		{
			Destroy(myRenderer.sharedMaterial);
			myRenderer.sharedMaterial	=	originalMaterial;
		}
	}

	public virtual IEnumerator Shoot()
	{

		shootTimer			=	Time.time + ShootingSpeed/SpeedModifier;
		nav.speed			=	0;

		if(Animator)
		{
			if(Animator.IsPlaying("Attack"))
				yield break;

			Animator.Play();
			Animator["Attack"].speed			=	SpeedModifier;


			float targetAngle	=	Quaternion.LookRotation(player.position -transform.position).eulerAngles.y;
			Vector3 pos			=	transform.position;

			while(Animator.IsPlaying("Attack"))
			{
				float n	=	Mathf.LerpAngle(transform.localEulerAngles.y, targetAngle, TimeManager.GetDeltaTime()*5);
				transform.localEulerAngles	=	new Vector3(transform.localEulerAngles.x, n, transform.localEulerAngles.z);
				// Re-anchors the enemy to its starting spot plus Offset turned by its current
				// facing, so it stays put while turning toward the player.
				transform.position	=	pos + transform.TransformDirection(Offset);
				yield return null;
			}
		}
		else
		{
			// Fires at 20% of the stop time and waits out the rest; ShootingStopTimer 1 with
			// SpeedModifier 0.5 gives a 0.4 s wait, the attack, then 1.6 s.
			yield return new WaitForSeconds(ShootingStopTimer*0.2f/SpeedModifier);
			Attack();
			yield return new WaitForSeconds(ShootingStopTimer*0.8f/SpeedModifier);
		}
		nav.speed			=	GetSpeed();
	}

	public virtual void Attack()
	{
		// With DirectAim the projectile points straight at the player; otherwise it takes the
		// enemy's own rotation.
		Transform proj			=	PoolManager.Spawn(Projectile, transform.position, DirectAim	?	Quaternion.LookRotation(player.position-transform.position) :	transform.rotation) as Transform;
		proj.gameObject.SendMessage("SpeedModifier", SpeedModifier, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Parses "type,amount,seconds". A repeated type only raises its remaining time, and for fire
	/// its amount, never lowering either. For speed, amount is a divisor: "speed,2,3" sets
	/// SpeedModifier to 0.5, halving agent speed for at least 3 s.
	/// </summary>
	public virtual void Debuff(string s)
	{
		string[] cut		=	s.Split(',');

		Buff	b;

		switch (cut[0])
		{
			case	"speed":

				if(!debuffs.ContainsKey("speed"))
				{
					b		=	new Buff();
					b.Type	=	"speed";
					b.Time	=	0;
					debuffs["speed"]	=	b;

					color	=	Color.blue;
				}
				else
					b		=	debuffs["speed"];

				if(b.Time < UnityBuiltins.parseFloat(cut[2]))
					b.Time				=	UnityBuiltins.parseFloat(cut[2]);

				SpeedModifier	=	1/UnityBuiltins.parseFloat(cut[1]);
				nav.speed		=	defaultSpeed*SpeedModifier;

				break;

			case	"fire":

				if(!debuffs.ContainsKey("fire"))
				{
					b		=	new Buff();
					b.Type	=	"fire";
					b.Time	=	0;
					b.Amount=	0;
					debuffs["fire"]	=	b;

					color	=	Color.red;
				}
				else
					b		=	debuffs["fire"];

				if(b.Time < UnityBuiltins.parseFloat(cut[2]))
					b.Time				=	UnityBuiltins.parseFloat(cut[2]);

				if(b.Amount < UnityBuiltins.parseFloat(cut[1]))
					b.Amount			=	UnityBuiltins.parseFloat(cut[1]);

				break;
		}
	}

	public virtual float GetSpeed()
	{
		return defaultSpeed*SpeedModifier;
	}

	/// <summary>
	/// Sent by Health; turns off what OnEnable turns back on, and despawns once the death emitter
	/// has played out.
	/// </summary>
	public virtual void Death()
	{
		// Stops a second Death call from dropping loot twice or despawning again.
		if(isDead)
			return;

		isDead				=	true;
		collider.enabled	=	false;
		nav.enabled			=	false;
		myRenderer.enabled	=	false;

		float delay			=	0;
		if(health.DeathEmitter)
		{
			health.DeathEmitter.Play();
			delay			=	health.DeathEmitter.startLifetime;
		}

		Drop();
		PoolManager.Despawn(transform, delay);
	}

	public virtual void Drop()
	{
		// Random.value lies in [0,1], so a health orb drops about one time in five; gold always
		// drops, valued at GoldAmount.
		if(Random.value < 0.2f)
			PoolManager.Spawn(HealthOrb, transform.position, Quaternion.identity);

		Transform gold			=	PoolManager.Spawn(this.Gold, transform.position, Quaternion.identity);
		gold.gameObject.GetComponent<Gold>().SetValue(GoldAmount);
	}
}
