using UnityEngine;

/// <summary>
/// Player serve tuning
/// </summary>
public class ServeData : ScriptableObject
{
    public float failedServeAccuracyReq;
    public float accuracyCircleMaxRadius;
    public float launchHeight;
}
