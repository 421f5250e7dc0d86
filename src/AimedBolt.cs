/*
 * Each late update, pulls a non-kinematic rigidbody horizontally toward the point the mouse ray
 * hits within 100 units.
 */
using System;
using UnityEngine;


[Serializable]
public class AimedBolt : MonoBehaviour
{
    public virtual void LateUpdate()
    {
        var hit = default(RaycastHit);
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100))
            if (!rigidbody.isKinematic)
            {
                var vel = (transform.position - hit.point).normalized * Time.deltaTime * 100;
                // Y is zeroed after normalizing, so a hit point far above or below gives a weaker
                // sideways pull.
                vel.y = 0;
                rigidbody.velocity -= vel;
            }
    }
}
