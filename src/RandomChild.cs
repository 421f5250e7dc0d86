/*
 * On each enable, activates one randomly chosen child and deactivates all others. With no children
 * it does nothing.
 */
using System;
using UnityEngine;


[Serializable]
public class RandomChild : MonoBehaviour
{
    public virtual void OnEnable()
    {
        var r = UnityEngine.Random.Range(0, transform.childCount);
        for (var i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i == r);
    }
}
