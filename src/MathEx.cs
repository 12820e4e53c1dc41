/*
 * Helpers for random numbers and ground-plane geometry; the random ones all draw from
 * UnityEngine.Random's shared state.
 */
using System;
using UnityEngine;

[Serializable]
public struct FloatRange
{
    public float min;
    public float max;

    public float Random()
    {
        return UnityEngine.Random.Range(min, max);
    }
}

public static class MathEx
{
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static float Min(float a, float b) { return a < b ? a : b; }
}

public static class Vector3Ex
{
    /// <summary>
    /// Height is dropped first: (0,5,0) to (3,0,4) gives 5.
    /// </summary>
    public static float HorizontalDistance(this Vector3 a, Vector3 b)
    {
        return Vector3.Distance(a.OnGround(), b.OnGround());
    }

    public static Vector3 OnGround(this Vector3 v)
    {
        return new Vector3(v.x, 0, v.z);
    }
}

public class GaussDistribution
{
    static GaussDistribution instance_;
    public static GaussDistribution instance { get { return instance_ ?? (instance_ = new GaussDistribution()); } }

    // Box-Muller: a normal value with the given mean and standard deviation.
    public float Next(float mean, float deviation)
    {
        // Only the sine output is used; with u1 = e^-0.5 and u2 = 0.25 the factor is 1, so
        // Next(10, 2) returns 12.
        float u1 = 1f - UnityEngine.Random.value;
        float u2 = UnityEngine.Random.value;
        return mean + deviation * Mathf.Sqrt(-2f * Mathf.Log(u1)) * Mathf.Sin(2f * Mathf.PI * u2);
    }
}
