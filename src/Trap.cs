/*
 * Sets its scale from Size on enable. It calls Mana.LockMana with ManaUsage on enable and with its
 * negation on disable. After LifeTime seconds, or on touching a collider with a NavMeshAgent, it
 * spawns Ammo at its pose and despawns itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class Trap : MonoBehaviour
{
    public Transform Ammo;
    public float LifeTime;
    public float Size;
    public float ManaUsage;

    public virtual void OnEnable()
    {
        transform.localScale = Vector3.one * Size;
        Mana.LockMana(ManaUsage);
        StartCoroutine(Lifetime());
    }

    public virtual void OnDisable()
    {
        // This mirrors the OnEnable call, so the two calls must stay paired for every enable and
        // disable.
        Mana.LockMana(-ManaUsage);
    }

    public virtual IEnumerator Lifetime()
    {
        yield return new WaitForSeconds(LifeTime);
        Suicide();
    }

    public virtual void OnCollisionEnter(Collision c)
    {
        foreach (var contact in c.contacts)
            if (contact.otherCollider.GetComponent(typeof(NavMeshAgent)))
            {
                Suicide();
                // Break ensures Suicide runs at most once per collision, even when several
                // contacts match.
                break;
            }
    }

    public virtual void Suicide()
    {
        PoolManager.Spawn(Ammo, transform.position, transform.rotation);
        PoolManager.Despawn(transform);
    }
}
