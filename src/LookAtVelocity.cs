/*
 * Faces the rigidbody's direction of travel only while its speed exceeds about 1.41, which is a
 * squared magnitude of 2.
 */
using System;
using UnityEngine;


[Serializable]
public class LookAtVelocity : MonoBehaviour
{
    public virtual void Update()
    {
        if (rigidbody.velocity.sqrMagnitude > 2)
            transform.LookAt(transform.position + rigidbody.velocity);
    }
}
