/*
 * Holds baseline return tuning as a ScriptableObject asset: prep time, a distance range behind the
 * baseline, ball height, miss chance and aim speed.
 */
using UnityEngine;

/// <summary>
/// Baseline return tuning
/// </summary>
public class ReturnData : ScriptableObject
{
    public float prepTimeRequired;
    public float minDistanceFromBaseline;
    public float maxDistanceFromBaseline;
    public float preferredBallHeight;
    public float chanceToMissAfterAccuracyCheck;
    public float prepAimSpeed;
}
