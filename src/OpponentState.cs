/// <summary>
/// A state of the AI opponent (rally, serve, return serve)
/// </summary>
public interface OpponentState
{
    void Update();
    void OnAnimationEvent(string name);
    void OnBallHit(bool hitByPlayer, bool serve);
    void OnBallBounced();
    void OnEndOfPoint(bool didWin);
    void OnDrawGizmos();
}
