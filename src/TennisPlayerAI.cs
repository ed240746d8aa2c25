using UnityEngine;

// currently an edited copy of TennisPlayer which implements basic AI functionality
[System.Serializable]
public class TennisPlayerAI : MonoBehaviour
{
    public enum State { Serve, Rally, ReturnServe }

    public TennisPlayer_Base basePlayer  { get; private set; }

    // cached from base on load - references kept as member for simpler code
    public PlayerAnims       anims       { get; private set; }
    public PlayerStats       stats       { get; private set; }

    // cached AI data
    public GameData.AIData   aiData      { get; private set; }


    public OpponentMovement movement { get; private set; }
    public TennisBall       ball { get; private set; }

    // Serve data
    [System.Serializable]
    public struct ServeData
    {
        public float launchHeight;
        public float minSpeed;
        public float maxSpeed;
    }
    public ServeData serveData;

    // Serve return data
    [System.Serializable]
    public struct ServeReceiveData
    {
        public float prepTimeRequired;       // min amount of time required to ready the AI for a novel input
        public float preferredReturnHeightMin; // preferred height at which returns are struck.  A height under which dropshots are more likely, above which lobs are more likely
        public float preferredReturnHeightMax; // preferred height at which returns are struck.  A height under which dropshots are more likely, above which lobs are more likely
        public float minReactionTime;        // (in seconds) the minimum amount of time the AI spends reacting to and returning a serve
        public float maxReactionTime;        // (in seconds) the maximum amount of time the AI spends reacting to and returning a serve
    }
    public ServeReceiveData serveReceiveData;

    // Return data
    public ReturnData returnData;

    // Daze
    [Header("Daze")]
    public GameObject dazeEffectsPrefab;
    public GameObject dazeEffectsPrefabDespawn;
    float             dazeEffectsTimer;
    GameObject        dazeEffectsInstance;
    GameObject        dazeEffectsInstanceDespawn;

    // AI movement requires preparation time to swing.  This affects how long before a return data is invalid
    [HideInInspector] public bool firstReturn;
    public float prepTimeReturn = 0.4f;           // minimum amount of time required by the AI to ready to return a shot
    public float prepTimeVolley = 0.2f;      // minimum amount of time required by the AI to ready to return a volley

    float baseScale = 1;

    public float dazeEffectsDuration = 2f;
    public float dazeMovementSpeedMultiplier = 0.8f;
    public float dazeAnimationSpeed = 0.5f;
    public float dazeChargeMultiplier = 0.5f;
    public float dazeChance = 0.5f;

    void Awake()
    {
        basePlayer = GetComponent<TennisPlayer_Base>();
        dazeEffectsInstance = InitializeDazeEffects(dazeEffectsPrefab);
        dazeEffectsInstanceDespawn = InitializeDazeEffects(dazeEffectsPrefabDespawn);
    }

    public void OnPause(bool pause) { basePlayer.Pause(pause); }
    /// <summary>
    /// Initialises a player previously initialised to act as the player, rather than AI
    /// Avoids instantiations and transforms
    /// </summary>
    public void Initialise(GameData.SeriesData.Event currentEvent)
    {
        Reset();

        Initialise(currentEvent.opponent, currentEvent.opponentRacket, currentEvent.opponentHat, currentEvent.opponentExpLevel);

        baseScale = currentEvent.opponentScale;
        transform.localScale = Vector3.one * baseScale;
    }

    /// <summary>
    /// Initialises a player previously initialised to act as the player, rather than AI
    /// Avoids instantiations and transforms
    /// </summary>
    public void Initialise(GameData_EndlessMode.StageData stage)
    {
        Reset();
        Initialise(stage.character, stage.racket, stage.hat, 0);

        stats.ForcePowerLevel(stage.powerLevel);

        baseScale = GameData_EndlessMode.instance.currentScale;
        transform.localScale = Vector3.one * baseScale;
    }

    void Initialise(GameData.CharacterData character, GameData.RacketData racket, GameData.HatData hat, int exp)
    {
        Reset();
        basePlayer.Initialise(character, racket, hat, exp, true);

        anims = basePlayer.anims;
        stats = basePlayer.stats;
        ball = TennisCourt.instance.ball;

        aiData = character.aiData;

        movement = new OpponentMovement(this);
    }

    void Reset()
    {
        ClearDazeEffects();
        firstReturn = true;
    }

    OpponentState state;
    float         stateTimer;
    public void   SetState(State newState) { stateTimer = 0; switch (newState) { case State.Rally: { state = new OpponentRally(this); } break; case State.ReturnServe: { state = new OpponentReturnServe(this); } break; case State.Serve: { state = new OpponentServe(this); } break; } basePlayer.chargeUpState.ClearChargeState(true); ClearReturnLocations(); }

    public void Update()
    {
        if (GameState.instance.state != GameState.State.Match) return;

        movement.Update();
        stateTimer += TennisCourt.deltaTime;

        state.Update();

        transform.position = TennisCourt.instance.BindToCourt(transform.position);

        UpdateDazeEffects();
    }

    /// <summary>
    /// Update charge state
    /// </summary>
    public void UpdateChargeState(ReturnPosition position, float prepTimeRequired)
    {
        float chargeSpeedMultiplier = basePlayer.characterData.aiData.chargeSpeedMultiplier;
        prepTimeRequired /= (chargeSpeedMultiplier == 0) ? 1.0f : chargeSpeedMultiplier;

        if (ball.deadBall || ball.elapsedTime > position.ballTime + 0.5f || !position.isValid)
        {
            basePlayer.chargeUpState.ClearChargeState(true);
            anims.ClearReturnCircle();
            return;
        }
        if (basePlayer.chargeUpState.UpdateChargeState(position.groundPosition, Reach(), prepTimeRequired))
            anims.SetReturnCircle(transform.position, position.groundPosition);
    }

    public void ClearChargeState()
    {
        basePlayer.chargeUpState.ClearChargeState(true);
    }

    public float ChargeValue()
    {
        float chargeMultiplier = ball.powerShot ? dazeChargeMultiplier : 1.0f;
        return basePlayer.chargeUpState.chargeValue * chargeMultiplier;
    }
    public void OnBallHit(bool hitByPlayer, bool serve) { state.OnBallHit(hitByPlayer, serve); }
    public void OnBallBounced() { state.OnBallBounced(); }
    public void OnEndOfPoint(bool didWin) { state.OnEndOfPoint(didWin); ClearReturnLocations(); }

    public void OnMatchCompleted(bool didWin) { if (didWin) { anims.OnWinMatch(); } else { anims.OnLoseMatch(); } basePlayer.chargeUpState.ClearChargeState(true); ClearDazeEffects(); }
    public void OnPostMatchSequenceCompleted(bool didWin) { if (didWin) { transform.position = EOR.instance.winnerLocation.transform.position; transform.rotation = EOR.instance.winnerLocation.transform.rotation; transform.rotation = transform.rotation * Quaternion.AngleAxis(180, Vector3.up); } else { transform.position = EOR.instance.loserLocation.transform.position; transform.rotation = EOR.instance.loserLocation.transform.rotation; } }
    
    public void OnAnimationEvent(string name) { state.OnAnimationEvent(name); }

    public ReturnPosition CalculateBaselineReturnPosition(float reactionTime) { ReturnPosition position = CalculateReturnPosition(reactionTime, prepTimeReturn, ball.bounceIndices[0], ball.bounceIndices[1]); basePlayer.returnCircles[1].SetLocation(position.groundPosition, position.isValid); return position;  }
    public ReturnPosition CalculateVolleyReturnPosition(float reactionTime) { ReturnPosition position = CalculateReturnPosition(reactionTime, prepTimeVolley, 0, ball.bounceIndices[0]); basePlayer.returnCircles[0].SetLocation(position.groundPosition, position.isValid); return position;  }

    ReturnPosition CalculateReturnPosition(float reactionTime, float prepTime, int node0, int node1)
    {
        ReturnPosition    position        = new ReturnPosition();
        position.isValid                  = false; // can become true at the end
        position.ballPosition             = Vector3.up*1000.0f;
        position.groundPosition           = transform.position;
        position.requiredPlayerTime       = float.MaxValue;
        position.ballTime                 = 0.0f;

        float moveSpeed = stats.CalcMovementSpeed() * aiData.movementSpeedMultiplier;
        

        Vector3 playerHeading      = transform.position;
                                   
        float   reach              = Reach()*0.5f;
        float   zThresh            = TennisCourt.instance.GetSinglesLocation(false, 0.0f, 0.1f).z; // I could use baseline but I would need to adjust for returndata lob, dropshot etc which would be a hack
        for (int i = node0; i <= node1; i++)
        {
            TennisBall.PathNode node                  = ball.nodes[i];
            Vector3             ballPosition          = new Vector3(node.position.x, 0.0f, node.position.z);

            if (ballPosition.z > zThresh)
                continue;
          
        
            Vector3 zDirection          = Vector3.Normalize(playerHeading - ballPosition);
            Vector3 destinationPosition = ballPosition + zDirection*reach;

            // if the player is at the ball position, I need to divert the destination position to avoid division by 0
            if (Vector3.Magnitude(zDirection) <= 0.1f)
            {
                destinationPosition   = ballPosition;
                destinationPosition.x += Random.Range(0.0f, 1.0f) < 0.5f ? reach : -reach;
            }

            // if the player can hit the ball from this position, save the result
            float distanceToDesiredPosition  = Vector3.Magnitude(destinationPosition - transform.position);
            float playerTime                 = reactionTime + distanceToDesiredPosition/moveSpeed;
            float ballTime                   = node.time * ball.speedMultiplier;

            bool canHit = playerTime <= ballTime && ball.nodes[i].position.y <= Reach();

            if (canHit)
            {
                // I consider prepTime to be the amount of time the AI has to react between both shots                
                float maxBallTime             = position.ballTime - position.requiredPlayerTime;
                float minBallTime             = ballTime - playerTime;
                if (maxBallTime > prepTime || (minBallTime >= maxBallTime && minBallTime <= prepTime))
                {
                    position.ballPosition         = node.position;
                    position.groundPosition       = destinationPosition;
                    position.requiredPlayerTime   = playerTime;
                    position.ballTime             = ballTime;
                    position.isValid              = true;
                }
            }

            if (!position.isValid)
            {
                float invalidHeightDelta  = Mathf.Abs(Reach() - position.ballPosition.y);
                float thisHeightDelta     = Mathf.Abs(Reach() - node.position.y);
                if (thisHeightDelta <= invalidHeightDelta)
                {
                    position.ballPosition     = node.position;
                    position.groundPosition   = destinationPosition;
                }
            }
        }
               
        return position;
    }

    /// <summary>
    /// Hits the ball according to current charge state
    /// </summary>
    public bool AttemptHitBall(ReturnPosition returnPosition)
    {
        if (ball.deadBall) return false;

        Vector3 ballGroundPosition = ball.CalculateGroundPosition();
        float   distance           = Vector3.Magnitude(ballGroundPosition - transform.position);

        if (ball.transform.position.z <= transform.position.z && distance <= Reach())
        {
            if (ball.powerShot && ShouldStartDaze())
            {
                ShowDazeEffects();
            }

            float chargeValue =  ChargeValue();
            chargeValue = (Mathf.Clamp01(Random.Range(0.4f, 1.1f)));

            ball.SetChargeLevel(chargeValue);

            // random a hit type
            BallPathModifiers modifier = ball.currentBallEffects.pathModifiersBaseline;

            if (Random.Range(0.0f, 1.0f) < aiData.dropLobChance)
            {
                Vector3 playerPosition  = TennisCourt.instance.GetParametricSinglesLocation(TennisCourt.instance.player.transform.position);
                if (playerPosition.z >= 0.5f)
                    modifier = ball.currentBallEffects.pathModifiersDropshot;
                else
                    modifier = ball.currentBallEffects.pathModifiersLob;
            }


            // random launch angle
            float launchAngle = Random.Range(modifier.minLaunchAngleDeg, modifier.maxLaunchAngleDeg);

            // random spin from this point
            float spin = modifier.maxSpinDeg * Random.Range(-chargeValue, chargeValue);

            // consider accuracy
            float accuracyMultiplier = Mathf.Clamp01(stats.accuracy / 100.0f);
            float inaccuracyMultiplier = (1.0f - accuracyMultiplier) * 0.5f; // accuracy multiplier is applied as a random target

            // Forehand check
            bool forehand = ball.transform.position.x > transform.position.x;
            float speedMultiplier = forehand ? aiData.forehandSpeedMultiplier : aiData.backhandSpeedMultiplier;

            if (Random.Range(0.0f, 1.0f) <= inaccuracyMultiplier)
            {
                Vector3 targetLocation = TennisCourt.instance.GetSinglesLocation(true, Random.Range(0.0f, 1.0f), 0.1f);

                ball.GeneratePath(ball.transform.position, targetLocation, launchAngle, spin);
                ball.HitBall(false, false, chargeValue, stats.power * chargeValue * speedMultiplier);
            }
            else
            {
                // get player position to bias against
                TennisPlayer player = TennisCourt.instance.player;
                Vector3 playerPosition = TennisCourt.instance.GetParametricSinglesLocation(player.transform.position);

                float hitXLocation = 0.0f;
                float depth = Random.Range(0.75f, 1.0f);
                if (modifier == ball.currentBallEffects.pathModifiersDropshot)
                {
                    depth = Random.Range(0.25f, 0.5f);
                }
                if (firstReturn && GameData.ShowTutorialChallengeMatch1())
                {
                    hitXLocation = 0.8f;
                }
                else if (Random.Range(0.0f, 1.0f) <= aiData.chanceToHitWide)
                {
                    float maxDistance = Random.Range(0.0f, aiData.maxReturnDistanceFromPlayerWide);
                    float minTarget = Mathf.Clamp01(playerPosition.x - maxDistance);
                    float maxTarget = Mathf.Clamp01(playerPosition.x + maxDistance);
                    hitXLocation = minTarget;
                    if (Mathf.Abs(maxTarget - playerPosition.x) > Mathf.Abs(minTarget - playerPosition.x))
                        hitXLocation = maxTarget;
                }
                else
                {
                    float maxDistance = Random.Range(0.0f, aiData.maxReturnDistanceFromPlayer);
                    float minTarget = Mathf.Clamp01(playerPosition.x - maxDistance);
                    float maxTarget = Mathf.Clamp01(playerPosition.x + maxDistance);

                    hitXLocation = Random.Range(0.0f, 1.0f) < 0.5f ? minTarget : maxTarget;
                }

                Vector3 targetLocation = TennisCourt.instance.GetSinglesLocation(true, hitXLocation, depth);

                ball.GeneratePath(ball.transform.position, targetLocation, launchAngle, spin);
                ball.HitBall(false, false, chargeValue, stats.power * chargeValue * speedMultiplier);
            }

            basePlayer.PlayHitBallSFX();

            return true;
        }

        return false;
    }

    public float Reach()
    {
        return aiData.reach * baseScale;
    }

    public void ShowReturnLocation(bool volley)
    {
    }

    public void ClearReturnLocations()
    {
        basePlayer.returnCircles[0].Clear();
        basePlayer.returnCircles[1].Clear();
    }

    bool ShouldStartDaze()
    {
        var playerRating = TennisCourt.instance.player.stats.rating;
        var opponentRating = TennisCourt.instance.opponent.stats.rating;

        // The AI dazes itself based on the relative ratings of both players
        var playerDazeChance = (float)playerRating / (playerRating + opponentRating);

        // Make it easier to land an opponent daze. If they're at 100% chance, they're dazed 40% of the time
        var actualChance = playerDazeChance * (2f/5f);
        
        var rand = UnityEngine.Random.value;
        return rand <= actualChance;
    }

    void ShowDazeEffects()
    {
        if (!IsDazed())
        {
            dazeEffectsInstance.SetActive(true);
            AudioController.Play("Dazed");
        }
        
        dazeEffectsTimer = dazeEffectsDuration;

        basePlayer.anims.animator.SetTrigger("Dazed");
        basePlayer.anims.animator.speed = dazeAnimationSpeed;
    }

    void UpdateDazeEffects()
    {
        if (dazeEffectsTimer > 0f)
        {
            dazeEffectsTimer -= TennisCourt.deltaTime;
            if (dazeEffectsTimer <= 0f)
            {
                ClearDazeEffects();
                dazeEffectsInstanceDespawn.SetActive(true);

                // While it'd be nicer to have a more elegant method to explode stars in all directions we can't have that for non AI characters
                var despawnParticles = dazeEffectsInstanceDespawn.GetComponent<ParticleSystem>();
                despawnParticles.Clear();
                despawnParticles.Play();
            }
        }
    }

    public bool IsDazed()
    {
        return dazeEffectsTimer > 0f;
    }

    public void ClearDazeEffects()
    {
        dazeEffectsInstance.SetActive(false);
        dazeEffectsInstanceDespawn.SetActive(false);
        dazeEffectsTimer = 0f;
        basePlayer.anims.animator.speed = 1f;
    }

    public GameObject InitializeDazeEffects(GameObject prefab)
    {
        GameObject inst = GameObject.Instantiate(prefab);
        inst.transform.SetParent(transform, false);
        inst.SetActive(false);

        // Setup the camera to make it facing
        var billboards = inst.GetComponentsInChildren<CameraFacingBillboard>(true);
        foreach (var billboard in billboards)
        {
            billboard.m_Camera = CameraController.instance.cachedCamera;
        }

        return inst;
    }

    /// <summary>
    /// Debug Draw throughout various states of logic
    /// </summary>        
    public void OnDrawGizmos()
    {
        if (state != null)
        {
            // Player Reach
            DebugDrawUtil.DrawCircleXZ(transform.position, Reach(), Color.grey);

            state.OnDrawGizmos();
        }
    }
}
