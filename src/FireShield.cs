/*
 * For lifetime seconds, fires rings of pooled projectiles outward from the object found by Tag, or
 * from itself, then returns itself to the pool. OnEnable resolves the target and starts
 * SpawnFireBalls, and GetPointOnCircle gives each shot its direction.
 */
using System;
using System.Collections;
using UnityEngine;


[Serializable]
public class FireShield : MonoBehaviour
{
    public float PENTABALL;
    public float lifetime;
    public float fireRate;
    public Transform prefab;
    public Transform player;
    public string Tag;

    public FireShield()
    {
        PENTABALL = 3;
        lifetime = 1;
        fireRate = 0.5f;
        Tag = "Player";
    }

    public virtual void OnEnable()
    {
        var p = GameObject.FindWithTag(Tag);
        if (p) player = p.transform;
        StartCoroutine(SpawnFireBalls());
    }

    public virtual IEnumerator SpawnFireBalls()
    {
        if (!prefab) yield break;
        var life = lifetime;
        while (life > 0)
        {
            for (var i = 0; i < PENTABALL; i++)
            {
                var t = PoolManager.Spawn(prefab, (!player ? transform : player).position,
                    (!player ? transform : player).rotation);
                // With PENTABALL = 3 the angles are 0, 120 and 240 degrees. A radius of 2 times 20
                // gives speed 40 in the XZ plane.
                t.rigidbody.velocity = GetPointOnCircle(i * (360f / PENTABALL), 2) * 20;
                yield return null;
            }

            yield return new WaitForSeconds(fireRate);
            // With lifetime 1 and fireRate 0.5 the loop runs twice. Frames spent spawning are not
            // subtracted.
            life -= fireRate;
        }

        PoolManager.Despawn(transform);
    }

    public static Vector3 GetPointOnCircle(float angle, float radius)
    {
        angle *= Mathf.Deg2Rad;
        return new Vector3(radius * Mathf.Cos(angle), 0, radius * Mathf.Sin(angle));
    }
}
