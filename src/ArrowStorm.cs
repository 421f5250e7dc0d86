/*
 * Launches a volley of pooled projectiles from the player, or from this object if no player is
 * tagged, onto random points around the mouse target, then returns itself to the pool. OnEnable
 * finds the player and starts SpawnArrows. BallisticVel turns each landing point into a launch
 * velocity at a fixed elevation angle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class ArrowStorm : MonoBehaviour
{
    public float amount;
    public float radius;
    public float angle;
    public Transform prefab;
    public Transform player;

    public ArrowStorm()
    {
        amount = 20;
        radius = 5;
        angle = 80;
    }

    public virtual void OnEnable()
    {
        var p = GameObject.FindWithTag("Player");
        if (p) player = p.transform;
        StartCoroutine(SpawnArrows());
    }

    public virtual IEnumerator SpawnArrows()
    {
        if (!prefab) yield break;
        var hit = default(RaycastHit);
        // When the mouse ray hits nothing within 100 units, the storm centres on this object
        // instead.
        var pos = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100)
            ? hit.point
            : transform.position;

        // Amount is a float, so 20.5 would spawn 21 arrows (i runs from 0 to 20).
        for (var i = 0; i < amount; i++)
        {
            var t = PoolManager.Spawn(prefab, (!player ? transform : player).position + Vector3.up,
                Quaternion.identity);
            t.rigidbody.velocity = BallisticVel(pos + GetRandomPointOnCircle(radius), angle);
            // One spawn per frame, so 20 arrows take 20 frames.
            yield return null;
        }

        PoolManager.Despawn(transform);
    }

    public static Vector3 GetRandomPointOnCircle(float radius)
    {
        var t = UnityEngine.Random.value * Mathf.PI * 2;
        // The distance is chosen uniformly between 0 and radius, not by area, so points gather
        // toward the centre.
        radius = UnityEngine.Random.Range(0, radius);
        return new Vector3(radius * Mathf.Cos(t), 0, radius * Mathf.Sin(t));
    }

    public virtual Vector3 BallisticVel(Vector3 target, float angle)
    {
        var dir = target - ((!player ? transform : player).position + Vector3.up); // get target direction from where the arrows launch
        var h = dir.y; // get height difference
        dir.y = 0; // retain only the horizontal direction
        var dist = dir.magnitude; // get horizontal distance
        var a = angle * Mathf.Deg2Rad; // convert angle to radians
        dir.y = dist * Mathf.Tan(a); // set dir to the elevation angle
        dist += h / Mathf.Tan(a); // correct for small height differences

        // Calculate the velocity magnitude
        var vel = Mathf.Sqrt(dist * Physics.gravity.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }
}
