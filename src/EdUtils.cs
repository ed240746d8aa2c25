using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// General helpers: collections and screen size / DPI
/// </summary>
public class EdUtils
{
    public static void ForEach<T>(IEnumerable<T> items, System.Action<T> action)
    {
        foreach (T item in items)
        {
            action(item);
        }
    }

    /// <summary>
    /// Screen diagonal in inches
    /// </summary>
    public static float PhysicalScreenSize
    {
        get
        {
            Resolution res = Screen.currentResolution;
            return Mathf.Sqrt(res.width * res.width + res.height * res.height) / Screen.dpi;
        }
    }

    /// <summary>
    /// The current resolution scaled to a target DPI
    /// </summary>
    public static Vector2 DpiToResolution(float targetDpi)
    {
        Resolution res = Screen.currentResolution;
        float scale = targetDpi / Screen.dpi;
        return new Vector2(res.width * scale, res.height * scale);
    }

    /// <summary>
    /// DPI of a resolution on a screen of the given diagonal (inches)
    /// </summary>
    public static float DpiFromResolution(Vector2 resolution, float physicalScreenSize)
    {
        return resolution.magnitude / physicalScreenSize;
    }
}
