/*
 * Holds four lob tuning numbers as a ScriptableObject asset, with no logic of its own.
 */
using UnityEngine;

/// <summary>
/// Lob tuning
/// </summary>
public class LobData : ScriptableObject
{
    public float prepTimeRequired;
    public float chanceToMissAfterAccuracyCheck;
    public float minDepthInCourt;
    public float maxDepthInCourt;
}
