/*
 * Keeps its own x and z, holds its height just above the ground, and scales with the ball's
 * height: the defaults give 1 on the ground, 0.75 at 2.5 units, and 0.5 from 5 units up.
 */
using UnityEngine;

public class TennisBallShadow : MonoBehaviour
{
    public float minScale = 0.5f;
    public float maxScale = 1.0f;
    public float heightForMinScale = 5.0f;

    private void LateUpdate()
    {
        Vector3 p = TennisCourt.instance.ball.transform.position;
        float height = Mathf.Clamp(p.y, 0.0f, heightForMinScale);
        float scale = Mathf.Lerp(maxScale, minScale, height / heightForMinScale);
        Vector3 position = transform.position;
        position.y = 0.004f; // Hard coding to avoid z-fighting
        transform.position = position;
        transform.localScale = Vector3.one * scale;
    }
}
