/*
 * Runs a pooled projectile or area attack. Enabling it resets physics and particles, and can start
 * a lifetime timer and a repeating overlap-sphere scan. Physics hits and scan hits both reach
 * ProcessCollision, which applies knockback, damage and debuffs. It then either lets the attack
 * pass through or calls Suicide, which returns the object to the pool after its longest particle
 * or death delay.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class Attack : MonoBehaviour
{
	public float Damage;

	public float Speed;

	public float KnockBack;

	public float LifeTime;

	public float CollisionTimer;

	public float DeathTimer;

	public bool HasFixedDirection;

	/// <summary>
	/// Hit outcome: 0 passes through everything. 1 passes through colliders with a navmesh agent or
	/// attached rigidbody and ends on other hits. -1 never ends on a hit. Any other value, such as
	/// the default 2, ends on every hit.
	/// </summary>
	public int DestroyOnCollision;

	public bool UseOverlapSphere;

	public LayerMask Mask;

	public ParticleSystem NormalParticle;

	public ParticleSystem DeathParticle;

	public Buff[] Buffs;

	public Attack()
	{
		Damage = 20;
		Speed = 20;
		KnockBack = 5;
		// -1 means no timed despawn, since OnEnable starts Lifetime only when this is zero or
		// more.
		LifeTime = -1;
		CollisionTimer = -1;
		HasFixedDirection = true;
		DestroyOnCollision = 2;
	}

	public virtual void OnEnable()
	{
		if (collider)
		{
			collider.enabled = true;
		}
		if (rigidbody)
		{
			rigidbody.isKinematic = false;
		}
		if (Speed != 0)
		{
			rigidbody.velocity = transform.forward * Speed;
		}
		if (NormalParticle)
		{
			NormalParticle.Clear();
			NormalParticle.enableEmission = true;
		}
		if (DeathParticle)
		{
			DeathParticle.Clear();
		}
		if (LifeTime >= 0)
		{
			StartCoroutine(Lifetime());
		}
		if (UseOverlapSphere)
		{
			StartCoroutine(OverlapSphere());
		}
	}

	public virtual IEnumerator Lifetime()
	{
		yield return new WaitForSeconds(LifeTime);
		Suicide();
	}

	public virtual IEnumerator OverlapSphere()
	{
		while (true)
		{
			int i = 0;
			var colliders = Physics.OverlapSphere(transform.position, transform.localScale.x / 2, Mask);
			while (i < colliders.Length)
			{
				ProcessCollision(colliders[i]);
				i++;
			}
			// Rescans every CollisionTimer seconds, or after one frame's deltaTime when it is
			// zero.
			yield return new WaitForSeconds(CollisionTimer != 0 ? CollisionTimer : Time.deltaTime);
		}
	}

	public virtual void OnCollisionEnter(Collision c)
	{
		ProcessCollision(c.contacts[0].otherCollider);
	}

	public virtual void ProcessCollision(Collider col)
	{
		if (HasFixedDirection && !rigidbody.isKinematic)
		{
			rigidbody.velocity = transform.forward * Speed;
		}
		Rigidbody r = col.attachedRigidbody;
		var agent = col.GetComponent<NavMeshAgent>();
		if (agent)
		{
			if (KnockBack > 0)
			{
				agent.velocity = (col.transform.position - transform.position).normalized * KnockBack;
			}
			if (Damage != 0)
			{
				// Sphere scans hit the same target repeatedly, so their damage is scaled by frame
				// time.
				agent.GetComponent<Health>().Damage(!UseOverlapSphere ? Damage : Damage * Time.deltaTime);
			}
			if (KnockBack == -1)
			{
				// KnockBack -1 pulls toward the centre at speed 2 × scale / distance; for example,
				// scale 4 at distance 2 gives speed 4.
				agent.velocity = (transform.position - agent.transform.position).normalized * (1 / ((transform.position - agent.transform.position).magnitude / transform.localScale.x / 2));
			}
			if (Buffs.Length > 0)
			{
				int i = 0;
				while (i < Buffs.Length)
				{
					col.SendMessage("Debuff", Buffs[i].Type + "," + Buffs[i].Amount.ToString() + "," + Buffs[i].Time.ToString(), SendMessageOptions.DontRequireReceiver);
					i++;
				}
			}
		}
		else if (r && !r.isKinematic)
		{
			if (KnockBack > 0)
			{
				r.velocity = (col.transform.position - transform.position).normalized * KnockBack;
			}
			if (KnockBack == -1)
			{
				// Same pull, with distance clamped to 0.1..scale so the speed tops out at 20 ×
				// scale. Vertical velocity is kept so gravity still acts.
				var velocity = (transform.position - r.transform.position).normalized * (1 / (Mathf.Clamp((transform.position - r.transform.position).magnitude, 0.1f, transform.localScale.x) / transform.localScale.x / 2));
				velocity.y = r.velocity.y;
				r.velocity = velocity;
			}
		}
		// With a death delay, the attack parents itself to a hit agent and ends at once; Suicide
		// then waits at least DeathTimer before despawning.
		if (DeathTimer > 0)
		{
			if (agent)
			{
				transform.parent = col.transform;
			}
			Suicide();
		}
		else
		{
			if (DestroyOnCollision == 1 && (agent || r) || DestroyOnCollision == 0)
			{
				// Ignoring the pair lets the attack keep moving through this collider. If either
				// collider is disabled, control falls through to the ending check.
				if (col.enabled && collider.enabled)
				{
					Physics.IgnoreCollision(collider, col);
					return;
				}
			}
			if (DestroyOnCollision != -1)
			{
				Suicide();
			}
		}
	}

	public virtual void Suicide()
	{
		float delay = 0;
		if (NormalParticle)
		{
			NormalParticle.enableEmission = false;
			delay = NormalParticle.startLifetime;
		}
		if (DeathParticle)
		{
			DeathParticle.Play();
			if (DeathParticle.startLifetime > delay)
			{
				delay = DeathParticle.startLifetime;
			}
		}
		// The delay becomes the largest of both particle lifetimes and DeathTimer, so effects
		// finish before the object returns to the pool.
		if (DeathTimer > delay)
		{
			delay = DeathTimer;
		}
		if (collider)
		{
			collider.enabled = false;
		}
		if (rigidbody)
		{
			rigidbody.isKinematic = true;
		}
		PoolManager.Despawn(transform, delay);
	}

	public virtual void SpeedModifier(float i)
	{
		Speed *= i;
	}
}
