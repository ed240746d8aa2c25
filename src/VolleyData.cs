/*
 * Volley tuning as a ScriptableObject asset, with the return data's six fields but its distance
 * range measured from the net.
 */
using UnityEngine;

/// <summary>
/// Volley tuning
/// </summary>
public class VolleyData : ScriptableObject
{
    public float prepTimeRequired;
    public float minDistanceFromNet;
    public float maxDistanceFromNet;
    public float preferredBallHeight;
    public float chanceToMissAfterAccuracyCheck;
    public float prepAimSpeed;
}
