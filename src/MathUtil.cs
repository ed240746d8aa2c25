using UnityEngine;

/// <summary>
/// Static maths helpers
/// </summary>
public class MathUtil
{
    /// <summary>
    /// Unclamped linear interpolation
    /// </summary>
    public static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }

    /// <summary>
    /// Intersection of the infinite lines p1-p2 and p3-p4, false if they are parallel
    /// </summary>
    public static bool LineLineIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, out Vector2 result)
    {
        Vector2 d1 = p2 - p1;
        Vector2 d2 = p4 - p3;
        float denominator = d1.x * d2.y - d1.y * d2.x;

        if (denominator == 0)
        {
            result = Vector2.zero;
            return false;
        }

        float t = ((p3.x - p1.x) * d2.y - (p3.y - p1.y) * d2.x) / denominator;
        result = p1 + d1 * t;
        return true;
    }
}
