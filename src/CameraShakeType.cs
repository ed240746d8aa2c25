/// <summary>
/// Events that shake the camera
/// </summary>
public enum CameraShakeType
{
    OpponentHit,
    ServeHit,
    Hit
}
