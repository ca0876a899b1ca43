/*
 * Holds a serializable min/max float pair, plus an attribute that carries slider limits for it.
 * RandomInRange draws a value between the two bounds with Unity's random generator.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MinMaxRangeAttribute : Attribute
{
    public float Min { get; }

    public float Max { get; }

    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }
}

[Serializable]
public struct RangedFloat
{
    public float minValue;

    public float maxValue;

    //constructor
    public RangedFloat(float minValue, float maxValue)
    {
        this.minValue = minValue;
        this.maxValue = maxValue;
    }

    public float RandomInRange()
    {
        // The float overload of Unity's Random.Range can return either bound itself.
        return Random.Range(minValue, maxValue);
    }
}
