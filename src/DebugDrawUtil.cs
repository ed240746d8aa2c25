using UnityEngine;

/// <summary>
/// Debug drawing helpers
/// </summary>
public class DebugDrawUtil
{
    const int CIRCLE_SEGMENTS = 32;

    /// <summary>
    /// Draw a circle in the XZ plane
    /// </summary>
    public static void DrawCircleXZ(Vector3 centre, float radius, Color colour)
    {
        Vector3 previous = centre + new Vector3(radius, 0, 0);

        for (int i = 1; i <= CIRCLE_SEGMENTS; i++)
        {
            float angle = i * 2 * Mathf.PI / CIRCLE_SEGMENTS;
            Vector3 next = centre + new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
            Debug.DrawLine(previous, next, colour);
            previous = next;
        }
    }
}
