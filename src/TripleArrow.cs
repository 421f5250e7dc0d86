/*
 * On each enable, spawns three pooled Ammo copies here: one at the current local rotation and two
 * turned 15 degrees either way around Y.
 */
using System;
using UnityEngine;


[Serializable]
public class TripleArrow : MonoBehaviour
{
    public Transform Ammo;

    public virtual void OnEnable()
    {
        PoolManager.Spawn(Ammo, transform.position, Quaternion.Euler(transform.localEulerAngles + Vector3.up * 15));
        PoolManager.Spawn(Ammo, transform.position, Quaternion.Euler(transform.localEulerAngles - Vector3.up * 15));
        PoolManager.Spawn(Ammo, transform.position, Quaternion.Euler(transform.localEulerAngles));
    }
}
