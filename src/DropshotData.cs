using UnityEngine;

/// <summary>
/// Drop shot tuning
/// </summary>
public class DropshotData : ScriptableObject
{
    public float prepTimeRequired;
    public float chanceToMissAfterAccuracyCheck;
    public float minDepthInCourt;
    public float maxDepthInCourt;
}
