/*
 * Drives the main camera each frame in one of two modes: a fixed shot blended toward a stored
 * position, target and field of view (the serve view), or a dynamic view that pans with the
 * player's x position and moves along the view axis as the player goes past the baseline. Public
 * calls such as SetServeCamera, SetNormalCamera, SetFinalShotCamera and OnBallHit only set flags
 * and capture a starting pose through StartInterpolation, and LateUpdate then does all the
 * movement. The current* fields hold the last pose applied, so every blend starts from what was on
 * screen. Shake entries from cameraShakeData start on ball hits and offset only the look target,
 * and only in dynamic mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance = null;

    public float panSpeedX = 0.4f;
    public float panSpeedZ = 0.4f; // how much the camera moves on the Z axis as the player moves towards the net
    public float zoomMultiplier = 4.0f; // dictates how much the pitch cam zooms when the player hits the ball.  Affected by slo-mo too.
    public float interpolationDuration = 1.0f; // How long it takes to interpolate to the serve/return and from the serve/return cameras
    public float fovNormal = 14.0f;
    public float fovServe = 40.0f;

    public Camera cachedCamera { get; private set; }
    private Vector3 defaultPosition;
    private Vector3 defaultTarget;
    /// <summary>
    /// Unit vector from the default camera position toward its ground target; the baseline
    /// pull-back and the hit zoom both move the camera along it.
    /// </summary>
    private Vector3 zoomAxis;

    // Current camera movement parameters
    private Vector3 currentPosition;
    private Vector3 currentTarget;
    private float currentFOV;

    // Camera parameters used during a fixed cam, e.g. serve, end of point
    private Vector3 fixedCameraPosition;
    private Vector3 fixedCameraTarget;
    private float fixedCameraFOV;

    // Camera shake effects
    public List<CameraShake> cameraShakeData;
    /// <summary>
    /// Shake entry started last; it stays assigned after it finishes, and an inactive CameraShake's
    /// Update does nothing and leaves its offset at zero.
    /// </summary>
    private CameraShake currentCameraShake;

    // Animation curve that dictates how the camera zooms as the player hits the ball
    public AnimationCurve zoomCurveOnPlayerHit;
    private bool performingPlayerHitZoom = false;
    private bool performingFinalShotCamera = false;
    private float playerHitZoomTimer;

    // Flags dictating how the camera interacts for a round
    private bool isFixedCamera;
    private bool isInterpolating;

    // Data used during camera interpolation (e.g. from normal cam to serve cam)
    private Vector3 srcInterpolationPosition;
    private Vector3 srcInterpolationTarget;
    private float srcInterpolationFOV;
    private float interpolationElapsed;
    public AnimationCurve interpolationCurve; // Used to ease the interpolation

    /// <summary>
    /// Base OpponentHit shake values read once in Awake, so SetOpponentHitShakeStrength scales from
    /// them rather than from its own earlier result.
    /// </summary>
    private float opponentShakeSpeed;
    private float opponentShakeMagnitude;

    private void Awake()
    {
        cachedCamera = GetComponent<Camera>();
        instance = this;
        // The default target is where the camera's starting forward ray meets the ground plane, so
        // the scene transform defines the dynamic view.
        CalculatePositionAndTargetFromTransform(transform, out defaultPosition, out defaultTarget);
        zoomAxis = Vector3.Normalize(defaultTarget - defaultPosition);
        currentPosition = defaultPosition;
        currentTarget = defaultTarget;
        currentFOV = fovNormal;

        // If several entries have type OpponentHit, the last one's values are kept.
        foreach (var data in cameraShakeData)
        {
            if (data.type == CameraShakeType.OpponentHit)
            {
                opponentShakeMagnitude = data.magnitude;
                opponentShakeSpeed = data.speed;
            }
        }
    }

    private void LateUpdate()
    {
        if (isFixedCamera)
        {
            // Fixed camera movement (used during serve/end of point)
            if (isInterpolating)
            {
                interpolationElapsed += Time.deltaTime;
                // isInterpolating turns false on the frame the elapsed time reaches the duration,
                // but that frame still uses ratio 1, so the blend ends exactly on the fixed pose;
                // a duration of 0 makes the ratio clamp straight to 1.
                isInterpolating = interpolationElapsed < interpolationDuration;
                float ratio = Mathf.Clamp01(interpolationElapsed / interpolationDuration);
                float curveRatio = interpolationCurve.Evaluate(ratio);
                currentPosition = Vector3.Lerp(srcInterpolationPosition, fixedCameraPosition, curveRatio);
                currentTarget = Vector3.Lerp(srcInterpolationTarget, fixedCameraTarget, curveRatio);
                currentFOV = Mathf.Lerp(srcInterpolationFOV, fixedCameraFOV, curveRatio);
            }

            // No shake offset is applied in fixed mode.
            cachedCamera.transform.position = currentPosition;
            cachedCamera.transform.LookAt(currentTarget);
            cachedCamera.fieldOfView = currentFOV;
        }
        else
        {
            // Normal camera movement that varies based on player position

            TennisPlayer player = TennisCourt.instance.player;

            // Calculate target point relative to player's lateral position and camera zoom depending on proximity to the net
            float x = player.transform.position.x - defaultTarget.x;
            // Only distance past the baseline counts; e.g. player z 3 greater than baseLine with
            // panSpeedZ 0.4 moves the camera 1.2 units back along zoomAxis, away from the target.
            float z = Mathf.Max(0.0f, player.transform.position.z - TennisCourt.instance.baseLine);
            Vector3 newPosition = defaultPosition - zoomAxis * z * panSpeedZ;
            // The target pans only in x, by panSpeedX of the player's offset from the default
            // target; e.g. an offset of 2 with 0.4 shifts it 0.8.
            Vector3 newTarget = defaultTarget + new Vector3(x * panSpeedX, 0.0f, 0.0f);
            float newFOV = fovNormal;

            if (performingFinalShotCamera)
            {
                Vector3 ballPosition = TennisCourt.instance.ball.transform.position;
                TennisCourt court = TennisCourt.instance;
                // The target follows the ball, clamped in x to the singles width and in z to 0.8
                // of serviceLine either side of zero, while the position stays at the pose
                // captured when SetFinalShotCamera started its blend.
                newTarget.x = Mathf.Clamp(ballPosition.x, -0.5f * court.singlesWidth, 0.5f * court.singlesWidth);
                newTarget.y = ballPosition.y;
                newTarget.z = Mathf.Clamp(ballPosition.z, -0.8f * court.serviceLine, 0.8f * court.serviceLine);
                newPosition = srcInterpolationPosition;
            }
            else if (performingPlayerHitZoom)
            {
                // Perform camera zoom when the user hits the ball
                // Can be modulated by the shape of the animation curve
                playerHitZoomTimer += TennisCourt.deltaTime;
                // The zoom ends once the timer reaches the curve's last key time; that final frame
                // still applies the curve's value at that time.
                if (playerHitZoomTimer >= zoomCurveOnPlayerHit.keys[zoomCurveOnPlayerHit.length-1].time)
                {
                    performingPlayerHitZoom = false;
                }
                float zoom = zoomCurveOnPlayerHit.Evaluate(playerHitZoomTimer);
                // Positive curve values move the camera toward the target.
                newPosition += zoomAxis * zoom * zoomMultiplier;
            }

            if (isInterpolating)
            {
                // This blend uses Time.deltaTime, while the hit zoom and shake use
                // TennisCourt.deltaTime; it goes from the captured pose to the freshly computed
                // dynamic pose, so the camera already tracks the player during the transition.
                interpolationElapsed += Time.deltaTime;
                isInterpolating = interpolationElapsed < interpolationDuration;
                float ratio = Mathf.Clamp01(interpolationElapsed / interpolationDuration);
                float curveRatio = interpolationCurve.Evaluate(ratio);
                newPosition = Vector3.Lerp(srcInterpolationPosition, newPosition, curveRatio);
                newTarget = Vector3.Lerp(srcInterpolationTarget, newTarget, curveRatio);
                newFOV = Mathf.Lerp(srcInterpolationFOV, newFOV, curveRatio);
            }

            currentPosition = newPosition;
            currentTarget = newTarget;
            currentFOV = newFOV;

            // Shake goes only on the look target and is not stored in currentTarget, so the next
            // blend starts from the unshaken target.
            Vector3 offsetTarget = currentTarget;
            if (currentCameraShake != null)
            {
                currentCameraShake.Update(TennisCourt.deltaTime);
                offsetTarget += currentCameraShake.offset;
            }

            cachedCamera.transform.position = currentPosition;
            cachedCamera.transform.LookAt(offsetTarget);
            cachedCamera.fieldOfView = currentFOV;
        }
    }

    private Vector3 MoveTowards(Vector3 from, Vector3 to, float amount)
    {
        if (Vector3.Magnitude(to - from) <= amount)
        {
            return to;
        }

        Vector3 deltaNormal = Vector3.Normalize(to - from);
        return from += deltaNormal * amount;
    }

    public void SetServeCamera(bool playerLeft, bool snap)
    {
        // StartInterpolation clears isFixedCamera, so the flag has to be set after that call.
        StartInterpolation();
        Transform targetTransform = playerLeft ? ActionCamera.instance.servePositionLeft.transform : ActionCamera.instance.servePositionRight.transform;
        CalculatePositionAndTargetFromTransform(targetTransform, out fixedCameraPosition, out fixedCameraTarget);
        fixedCameraFOV = fovServe;
        isFixedCamera = true;
        performingFinalShotCamera = false;
        performingPlayerHitZoom = false;
        // Snap skips the blend by writing the fixed pose straight into the current pose.
        if (snap)
        {
            isInterpolating = false;
            currentPosition = fixedCameraPosition;
            currentTarget = fixedCameraTarget;
            currentFOV = fixedCameraFOV;
        }
    }

    public void SetNormalCamera()
    {
        performingFinalShotCamera = false;
        performingPlayerHitZoom = false;
        StartInterpolation();
    }

    public void SetFinalShotCamera()
    {
        performingFinalShotCamera = true;
        performingPlayerHitZoom = false;
        StartInterpolation();
    }

    public void StartInterpolation()
    {
        // Captures the on-screen pose as the blend start and switches to dynamic mode, so calling
        // it while the serve camera is up leaves the serve camera.
        srcInterpolationPosition = currentPosition;
        srcInterpolationTarget = currentTarget;
        srcInterpolationFOV = currentFOV;
        interpolationElapsed = 0.0f;
        isInterpolating = true;
        isFixedCamera = false;
    }

    public void OnBallHit(bool hitByPlayer, bool serve, float power)
    {
        // A player serve leaves the fixed serve camera with a blend back to the dynamic view.
        if (serve && hitByPlayer)
        {
            StartInterpolation();
        }

        if (hitByPlayer)
        {
            instance.StartCameraShake(serve ? CameraShakeType.ServeHit : CameraShakeType.Hit);
            instance.OnPlayerHit();
        }
        else
        {
            instance.StartCameraShake(CameraShakeType.OpponentHit);
        }
    }

    private void StartCameraShake(CameraShakeType type)
    {
        // Every entry of the matching type is started and the last one becomes current; with no
        // match the previous shake stays current.
        foreach (var data in cameraShakeData)
        {
            if (data.type == type)
            {
                currentCameraShake = data;
                currentCameraShake.Start();
            }
        }
    }

    private void StopCameraShake()
    {
        if (currentCameraShake != null)
        {
            currentCameraShake.Stop();
        }
    }

    private void OnPlayerHit()
    {
        // A hit during a running zoom does not restart it.
        if (!performingPlayerHitZoom)
        {
            playerHitZoomTimer = 0.0f;
            performingPlayerHitZoom = true;
        }
    }


    private void CalculatePositionAndTargetFromTransform(Transform transform, out Vector3 position, out Vector3 target)
    {
        // The position is the transform's own; the target is where its forward ray hits the y = 0
        // ground plane, and the Raycast result is not checked, so a meaningful target needs the
        // transform to face down toward that plane.
        Ray ray = new Ray(transform.position, transform.forward);
        Plane plane = new Plane(Vector3.up, Vector3.zero);
        float distance;
        plane.Raycast(ray, out distance);
        position = transform.position;
        target = ray.GetPoint(distance);
    }

    public void SetOpponentHitShakeStrength(int _playerPR, int _OpponentPR)
    {
        CameraShake cameraShakeHit = new CameraShake();
        CameraShake cameraShakeHitOpponent = new CameraShake();

        // Edits the shared entries in cameraShakeData in place, so the new values apply to later
        // OpponentHit shakes.
        foreach (var data in cameraShakeData)
        {
            if (data.type == CameraShakeType.OpponentHit)
            {
                cameraShakeHitOpponent = data;
            }
            else if (data.type == CameraShakeType.Hit)
            {
                cameraShakeHit = data;
            }
        }

        if (cameraShakeHit != null && cameraShakeHitOpponent != null)
        {
            if (_OpponentPR > _playerPR)
            {
                // Each rating point of difference adds 1% of the base values; e.g. opponent 60 and
                // player 50 give 1.1 times the base speed and magnitude.
                cameraShakeHitOpponent.speed = opponentShakeSpeed + ((_OpponentPR - _playerPR) * 0.01f * opponentShakeSpeed);
                cameraShakeHitOpponent.magnitude = opponentShakeMagnitude + ((_OpponentPR - _playerPR) * 0.01f * opponentShakeMagnitude);
            }
            else if (_OpponentPR == _playerPR)
            {
                // Equal ratings copy the Hit shake's values.
                cameraShakeHitOpponent.speed = cameraShakeHit.speed;
                cameraShakeHitOpponent.magnitude = cameraShakeHit.magnitude;
            }
            else
            {
                // A lower-rated opponent causes no shake.
                cameraShakeHitOpponent.speed = 0;
                cameraShakeHitOpponent.magnitude = 0;
            }
        }
    }
}
