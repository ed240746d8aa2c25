using UnityEngine;

/// <summary>
/// Where and when the AI can return the ball
/// </summary>
public struct ReturnPosition
{
    public bool isValid;                // Whether the ball can be reached in time
    public Vector3 ballPosition;        // Ball position at the return
    public Vector3 groundPosition;      // Position the player moves to
    public float requiredPlayerTime;    // Time the player needs to get there
    public float ballTime;              // Time the ball takes to get there
}
