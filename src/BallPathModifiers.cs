/// <summary>
/// Launch angle and spin ranges for a shot
/// </summary>
[System.Serializable]
public class BallPathModifiers
{
    public float minLaunchAngleDeg;
    public float maxLaunchAngleDeg;
    public float maxSpinDeg;
}
