/*
 * Moves a tennis player each frame based on input flags. A tap toward the net or the baseline
 * starts a z transit between two anchor depths, and held left/right buttons slide the player along
 * x. Input handlers such as StartHorizontalMovement and OnMoveToNet only change state flags.
 * Update then reads those flags, works out the net and baseline depths, steps z and x, and writes
 * the transform back once. Speed comes from stats and multipliers, then is scaled by a
 * gravity-well curve near the return circle position that SetReturnCircleDestinations caches.
 */
using UnityEngine;

public class PlayerMovement
{
    /// <summary>
    /// The four vertical flags form one state: at most one is true at a time, and Reset starts the
    /// player at the baseline.
    /// </summary>
    public bool isMovingToNet { get; private set; }
    public bool isMovingToBaseline { get; private set; }
    public bool isAtBaseline { get; private set; }
    public bool isAtNet { get; private set; }

    public bool isMovingLeft { get; private set; }
    public bool isMovingRight { get; private set; }
    /// <summary>
    /// The held flags are tracked apart from the moving flags, so releasing one button can fall
    /// back to the other if it is still held.
    /// </summary>
    public bool leftButtonHeld { get; private set; }
    public bool rightButtonHeld { get; private set; }
    public float leftButtonTime { get; private set; }
    public float rightButtonTime { get; private set; }

    /// <summary>
    /// These gates only block starting a move. A move already under way keeps going when its gate
    /// is turned off.
    /// </summary>
    public bool canMoveLeft = true;
    public bool canMoveRight = true;
    public bool canSwipeUp = true;
    public bool canSwipeDown = true;

    TennisPlayer                 player;
    PlayerStats                  stats;

    TennisCourtReturnCircle      returnCircleVolley;
    TennisCourtReturnCircle      returnCircleBaseLine;
    Vector3                      bestVolleyPosition;
    Vector3                      bestBaselinePosition;
    bool                         hasReturnPositions;

    public PlayerMovement(TennisPlayer player)
    {
        this.player         = player;
                
        Reset();
    }

    public void Reset()
    {
        isMovingToNet = false;
        isMovingToBaseline = false;
        isAtBaseline = true;
        isAtNet = false;
        isMovingLeft = false;
        isMovingRight = false;
        leftButtonHeld = false;
        rightButtonHeld = false;

        hasReturnPositions = false;

        canMoveLeft = true;
        canMoveRight = true;
        canSwipeUp = true;
        canSwipeDown = true;
    }

    /// <summary>
    /// Set the best destination for the current volley and baseline return circles
    /// </summary>    
    public void SetReturnCircleDestinations(TennisCourtReturnCircle volley, TennisCourtReturnCircle baseLine)
    {
        returnCircleVolley = volley;
        // The position is copied as a Vector3 value, so later moves of the circle are not picked
        // up until this is called again.
        bestVolleyPosition = volley.transform.position;

        returnCircleBaseLine = baseLine;
        bestBaselinePosition = baseLine.transform.position;

        hasReturnPositions = true;
    }

    /// <summary>
    /// Clear the destination for the current volley and baseline return circles
    /// </summary>    
    public void ClearReturnCircleDestinations()
    {
        // Only the flag is dropped. GetCurrentReturnCircleDestination still returns the last
        // stored positions, while the net and baseline depth calculations fall back to their
        // ranges.
        hasReturnPositions = false;
    }

    /// <summary>
    /// Returns the current volley (when at net) and baseline (when at baseline) circle destinations
    /// </summary>    
    public Vector3 GetCurrentReturnCircleDestination()
    {
        return IsUsingVolleyReturnCircle() && returnCircleVolley.isValid ? bestVolleyPosition : bestBaselinePosition;
    }

    public bool IsUsingVolleyReturnCircle()
    {
        return isAtNet || isMovingToNet;
    }

    public void StartHorizontalMovement(bool left, float time)
    {
        if (left)
        {
            // A blocked press is ignored entirely and does not set the held flag, so a later
            // release cannot revive it.
            if (canMoveLeft)
            {
                isMovingLeft = true;
                isMovingRight = false;
                leftButtonHeld = true;
                leftButtonTime = time;
            }
        }
        else
        {
            if (canMoveRight)
            {
                isMovingLeft = false;
                isMovingRight = true;
                rightButtonHeld = true;
                rightButtonTime = time;
            }
        }
    }
    public void StopHorizontalMovement(bool left)
    {
        if (left)
        {
            isMovingLeft = false;
            // Example: hold left, then press right, and the player moves right. Release right and
            // isMovingLeft becomes leftButtonHeld, which is true, so the player resumes moving
            // left.
            isMovingRight = rightButtonHeld;
            leftButtonHeld = false;
        }
        else
        {
            isMovingRight = false;
            isMovingLeft = leftButtonHeld;
            rightButtonHeld = false;
        }
    }

    public void OnMoveToNet()
    {
        // Accepting isMovingToBaseline lets a swipe reverse a transit halfway through. A swipe
        // while already at or heading to the net does nothing.
        if (isAtBaseline || isMovingToBaseline)
        {
            if (canSwipeUp)
            {
                isAtBaseline = isAtNet = false;
                isMovingToNet = true;
                isMovingToBaseline = false;
            }
        }
    }
    public void OnMoveToBaseline()
    {
        if (isAtNet || isMovingToNet)
        {
            if (canSwipeDown)
            {
                isAtBaseline = isAtNet = false;
                isMovingToNet = false;
                isMovingToBaseline = true;
            }
        }
    }

    public void Update()
    {
        Vector3 position = player.transform.position;

        // Both handlers edit a local copy of the position, and the transform is set once
        // afterwards. The vertical step runs first, so the horizontal step sees the transit flags
        // after any arrival this frame.
        HandleVerticalMovement(ref position);
        HandleHorizontalMovement(ref position);

        player.transform.position = position;
    }

    /// <summary>
    /// Calculate the player z position for standing at the net position (i.e. between volleyData.min/maxDistanceFromNet)
    /// </summary>    
    float CalculateNetPosition()
    {
        // Without a cached circle, the two distances are averaged and used directly as z. For
        // example, 2 and 4 give 3.
        return hasReturnPositions ? bestVolleyPosition.z : 0.5f * (player.volleyData.minDistanceFromNet + player.volleyData.maxDistanceFromNet);
    }

    /// <summary>
    /// Calculate the player z position for standing at the baseline position (i.e. between returnData.min/maxDistanceFromBaseline)
    /// </summary>    
    float CalculateBasePosition()
    {
        if (hasReturnPositions)
            return bestBaselinePosition.z;
              

        // else stay where we are, or move to the center if outside the baseline range
        var minZ = TennisCourt.instance.baseLine + player.returnData.minDistanceFromBaseline;
        var maxZ = TennisCourt.instance.baseLine + player.returnData.maxDistanceFromBaseline;

        // Example: with baseLine 10, min 0 and max 2, the range is 10 to 12. A player at z 14 is
        // sent to 11, while a player at 11.5 stays where they are.
        if (player.transform.position.z < minZ || player.transform.position.z > maxZ)
        {
            return 0.5f * (minZ + maxZ);
        }
                       
        return player.transform.position.z;
    }

    /// <summary>
    /// Update movement of this player (if moving)
    /// </summary>    
    void HandleVerticalMovement(ref Vector3 position)
    {
        float net = CalculateNetPosition();
        float baseLine = CalculateBasePosition();

        // updating movement transition
        if (isMovingToNet || isMovingToBaseline)
        {
            float movementDelta = GetModifiedSpeed(GetBaseSpeed(true) * TennisCourt.deltaTime);

            // get the desired position
            float desiredPosition = isMovingToNet ? net : baseLine;

            // Snapping when within one step stops the player overshooting and jittering around the
            // target.
            if (Mathf.Abs(desiredPosition - position.z) <= movementDelta)
            {
                // On arrival the moving flag becomes the matching at-flag, and then both moving
                // flags are cleared.
                isAtBaseline = isMovingToBaseline;
                isAtNet = isMovingToNet;
                isMovingToNet = false;
                isMovingToBaseline = false;
                position.z = desiredPosition;
            }
            else
                position.z += desiredPosition <= position.z ? -movementDelta : movementDelta;
        }
        else // otherwise, bind to baseline/net
        {
            float movementDelta = GetModifiedSpeed(GetBaseSpeed(false) * TennisCourt.deltaTime);
            // When no transit is running, the player is still pulled toward the current anchor at
            // plain speed. At the baseline without cached circles, the anchor is the current z, so
            // there is no pull.
            float desiredPosition = isAtBaseline ? baseLine : net;
            if (Mathf.Abs(desiredPosition - position.z) <= movementDelta)
            {
                position.z = desiredPosition;
            }
            else
                position.z += desiredPosition <= position.z ? -movementDelta : movementDelta;
        }
    }

    void HandleHorizontalMovement(ref Vector3 position)
    {
        float movementDelta = GetModifiedSpeed(GetBaseSpeed(isMovingToBaseline || isMovingToNet));
        // Left moves toward positive x and right toward negative x. When neither flag is set, the
        // delta is zero.
        movementDelta *= isMovingLeft ? 1.0f : isMovingRight ? -1.0f : 0.0f;

        // During a transit, sideways speed uses the net multiplier and is then cut to three
        // quarters.
        if (isMovingToBaseline || isMovingToNet)
            movementDelta *= 0.75f;

        position.x += movementDelta * TennisCourt.deltaTime;
    }

    float GetBaseSpeed(bool moveToNet)
    {
        // The multipliers stack. For example, speed 5 with hyper mode 1.5 and a net multiplier of
        // 0.8 gives 6.
        float baseSpeed = player.stats.CalcMovementSpeed();

        if (player.hyperModeActive)
        {
            baseSpeed *= player.hyperModeMovementSpeedMultiplier;
        }

        if (player.movementSpeedMultiplierActive)
        {
            baseSpeed *= player.movementSpeedMultiplier;
        }
        
        if (moveToNet)
        {
            baseSpeed *= player.basePlayer.characterData.playerNetMovementSpeedMultiplier;
        }

        return baseSpeed;
    }

    float GetModifiedSpeed(float inputSpeed)
    {
        // in the tutorial we should always move at a constant speed so that the gravity wells don't affect the back and forth movement between return circles
        if (player.IsTutorial())
        {
            // The tutorial skips the gravity-well scaling altogether.
            return inputSpeed;
        }

        // ball validity checks are to deal with player deceleration after the ball has been hit

        bool ballValid = !player.ball.lastHitByPlayer && !player.ball.deadBall;
        // The well applies only while the ball is live and the other side hit it last. After this
        // player's own hit, speed returns to normal.
        if (ballValid)
        {
            Vector3 destination = GetCurrentReturnCircleDestination();
            float distanceMagnitude = Vector3.Magnitude(destination - player.transform.position);
            // The distance is measured in 3D from the player to the circle, so height and depth
            // count as well as x.
            if (distanceMagnitude <= player.reach)
            {
                AnimationCurve curve = IsMovingTowards(destination) ? player.gravityWellEnter : player.gravityWellExit;
                // Example: with reach 2 and distance 1, the curve is evaluated at 0.5, and its
                // output multiplies the speed.
                float playerDistNormalized = Mathf.Clamp01(distanceMagnitude / player.reach);
                float gravityEvaluatedDelta = curve.Evaluate(playerDistNormalized);
                return inputSpeed * gravityEvaluatedDelta;
            }
        }

        return inputSpeed;
    }

    bool IsMovingTowards(Vector3 destination)
    {
        // Only horizontal input counts. With no left or right movement this returns false, so the
        // exit curve is used.
        return (isMovingLeft && destination.x >= player.transform.position.x) || (isMovingRight && destination.x <= player.transform.position.x);
    }
}
