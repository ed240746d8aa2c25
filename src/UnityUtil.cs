using UnityEngine;

/// <summary>
/// Static utility functions for working with game objects and the UI
/// </summary>
public class UnityUtil
{
    /// <summary>
    /// Find a descendant by name (depth first), null if there is none
    /// </summary>
    public static GameObject FindChild(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }

            GameObject found = FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Destroy every child of an object
    /// </summary>
    public static void DestroyAllChildren(GameObject parent)
    {
        foreach (Transform child in parent.transform)
        {
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Put an object and all its descendants on the layer of another object
    /// </summary>
    public static void SetLayerRecursive(GameObject go, GameObject layerSource)
    {
        SetLayerRecursive(go, layerSource.layer);
    }

    /// <summary>
    /// Put an object and all its descendants on a layer
    /// </summary>
    public static void SetLayerRecursive(GameObject go, int layer)
    {
        go.layer = layer;

        foreach (Transform child in go.transform)
        {
            SetLayerRecursive(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Convert a world position to a position local to the canvas (origin at its centre)
    /// </summary>
    public static Vector2 WorldToCanvas(Canvas canvas, Vector3 worldPosition, Camera camera)
    {
        Vector3 viewportPoint = camera.WorldToViewportPoint(worldPosition);
        Vector2 size = canvas.GetComponent<RectTransform>().sizeDelta;

        return new Vector2((viewportPoint.x - 0.5f) * size.x, (viewportPoint.y - 0.5f) * size.y);
    }
}
