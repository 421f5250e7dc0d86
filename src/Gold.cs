/*
 * Stores a float amount on an object, 100 by default, behind a setter and getter.
 */
using System;
using UnityEngine;


[Serializable]
public class Gold : MonoBehaviour
{
    public float value;

    public Gold()
    {
        value = 100;
    }

    public virtual void SetValue(float v)
    {
        value = v;
    }

    public virtual float GetValue()
    {
        return value;
    }
}
