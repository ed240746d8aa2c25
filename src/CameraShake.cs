/*
 * Produces a wandering look offset for one shake type: each Update moves the offset toward a
 * random point on a circle of radius magnitude in the x-y plane at speed units per second, and
 * picks a new point on arrival.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraShake
{
    public CameraShakeType type;
    public float speed;
    public float magnitude;
    public float duration;
    public Vector3 offset { get; private set; }
    private float elapsed;
    private Vector3 destination;
    private bool active;
    private bool endShake;

    public void Start()
    {
        elapsed = 0.0f;
        endShake = false;
        active = true;
        offset = Vector3.zero;
        destination = Vector3.zero;
    }

    public void Stop()
    {
        offset = Vector3.zero;
        active = false;
    }

    public void Update(float dt)
    {
        if (!active)
        {
            return;
        }

        elapsed += dt;

        // A negative duration shakes until Stop; otherwise, once the duration has passed, the
        // offset eases back to zero and the shake then deactivates.
        if (duration >= 0.0f && elapsed >= duration)
        {
            endShake = true;
            destination = Vector3.zero;
        }

        float moveAmount = speed * dt;
        float distance = Vector3.Magnitude(offset - destination);
        if (distance <= moveAmount)
        {
            offset = destination;
            if (endShake)
            {
                active = false;
                offset = Vector3.zero;
            }
            else
            {
                destination = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0.0f);
                destination = magnitude * Vector3.Normalize(destination);
            }
        }
        else
        {
            Vector3 delta = destination - offset;
            offset += moveAmount * Vector3.Normalize(delta);
        }
    }
}
