/*
 * Runs one tennis match: it spawns the ball, the player and the AI opponent once, builds the court
 * scenery for each match, and turns ball events into scoring and serve order. Court space is
 * centred on the net at z = 0, with the player's half at positive z and the opponent's at negative
 * z; the location helpers map parametric 0..1 coordinates into it. InitialiseMatch must run before
 * play, and it calls RestartMatch, which resets the score, works out who serves and places both
 * players. Ball callbacks reach OnEndOfPoint, which scores through UpdateScore until the
 * scoreboard reports a winner; OnMatchCompleted then hands off to GameState.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class TennisCourt : MonoBehaviour
{
	public static TennisCourt instance;
	/// <summary>
	/// Frame time for gameplay code; Update sets it to zero while paused, so anything reading it
	/// stops moving.
	/// </summary>
	public static float deltaTime;

	// prefabs
	public GameObject playerPrefab;
	public GameObject opponentPrefab;
	public GameObject ballPrefab;

	// court data
	public float serviceLine = 6.40f;
	public float baseLine = 11.89f;
	public float singlesWidth = 8.23f;
	public float doublesWidth = 10.97f;
	public float netHeight = 1.07f;
	public float courtWidth = 12.0f;
	public float courtLength = 16.0f;

	[HideInInspector]
	public GameData.SeriesData.Event currentEvent;
    [HideInInspector]
    public bool isEndlessMode;
    [HideInInspector]
	public bool playerWins;

	// properties
	public TennisPlayer player { get; private set; }
	public TennisPlayerAI opponent { get; private set; }
	public TennisBall ball { get; private set; }
	public bool playerServe { get; private set; }
	public bool serveFromLeft { get; private set; }
	public bool firstServe { get; private set; }
	public bool isPaused { get; private set; }

	// secondary data
	private GameObject courtVisuals;
	public ScoreBoard scoreBoard;
	public Score_EndOfPoint endOfPointDisplay;
	private bool hasShownTutorialThisMatch = false;

	// physics data
	public float ballBounceFriction = 0.7f;
	public float ballSpeedFriction = 0.85f;
	public float ballSpinFriction = 0.5f;
	public float ballHitNetSpeedMultiplier = 0.15f;

	/// <summary>
	/// The ball and both players are created once under the court and stay inactive until
	/// InitialiseMatch switches them on.
	/// </summary>
	private void Awake()
	{
		instance = this;

		ball = Instantiate(ballPrefab).GetComponent<TennisBall>();
		ball.transform.SetParent(transform);

		player = Instantiate(playerPrefab).GetComponent<TennisPlayer>();
		player.transform.SetParent(transform);

		opponent = Instantiate(opponentPrefab).GetComponent<TennisPlayerAI>();
		opponent.transform.SetParent(transform);

		player.gameObject.SetActive(false);
		opponent.gameObject.SetActive(false);
	}

	private void Start()
	{
		instance.InitialiseMainMenu();
	}

	private void OnDestroy()
	{
		instance = null;
	}

    public void Update()
    {
		deltaTime = isPaused ? 0.0f : Time.deltaTime;
	}

    public void InitialiseMainMenu()
	{
		ActionCamera.instance.SetMainMenu(true);
		SetCourtVisuals(GameData.instance.courts["Court_BouncyStadium_Menu"]);
	}

	public void InitialiseMatch(bool quickMatch, bool isSummerSlam)
    {
		isEndlessMode = quickMatch;

		// Endless mode takes its court and opponent from the current stage, and other matches take
		// them from the current event. The Arrows object is shown only in series 0 of regular
		// events, and a Summer Slam match leaves it as it was.
		if (quickMatch)
        {
			var data = GameData_EndlessMode.instance.currentStageData;
	
			SetCourtVisuals(data.court);
			player.Initialise(GameData.SelectedCharacter(), GameData.SelectedRacket(), GameData.SelectedHat());
			opponent.Initialise(data);
        
	
			// Debugging
			string diagnosticMessage = "Endless Mode Started";
            Dictionary<string, object> diagnosticParameters = new Dictionary<string, object>();
            diagnosticParameters.Add("Court", data.court.name);
            diagnosticParameters.Add("PR", data.powerLevel);
            diagnosticParameters.Add("Opponent", data.character.name);
            Analytics.CustomEvent(diagnosticMessage, diagnosticParameters);

			Arrows.instance.gameObject.SetActive(false);
        }
        else
        {
			if (isSummerSlam)
            {
				currentEvent = GameData.GetCurrentEventSS();

            } else
            {
				currentEvent = GameData.GetCurrentEvent();
			
				Arrows.instance.gameObject.SetActive(currentEvent.seriesNumber == 0);
            }
		
			SetCourtVisuals(currentEvent.court);
			player.Initialise(GameData.SelectedCharacter(), GameData.SelectedRacket(), GameData.SelectedHat());
			opponent.Initialise(currentEvent);
        
			// Debugging
			string diagnosticMessage = "Event Started";
			Dictionary<string, object> diagnosticParameters = new Dictionary<string, object>();
			diagnosticParameters.Add("Court", currentEvent.court.name);
			diagnosticParameters.Add("Series", currentEvent.seriesNumber);
			diagnosticParameters.Add("Event Number", currentEvent.eventNumber);
			diagnosticParameters.Add("Opponent", currentEvent.opponent.name);
			Analytics.CustomEvent(diagnosticMessage, diagnosticParameters);
		}
    
        player.gameObject.SetActive(true);
		opponent.gameObject.SetActive(true);
		CameraController.instance.SetOpponentHitShakeStrength(player.stats.rating, instance.opponent.stats.rating);


		ball.gameObject.SetActive(true);
		courtVisuals.SetActive(true);
		hasShownTutorialThisMatch = false;
		CourtItemSpawner.instance.canSpawnItems = true;

		// RestartMatch must follow activation, since it sets the states of the now-active players
		// for the first point.
		RestartMatch();
    
		endOfPointDisplay.Initialise(player.basePlayer, opponent.basePlayer);
    }


	/// <summary>
	/// With force left at its default of true, the scenery is always rebuilt; passing false keeps
	/// the current object when its name already contains the court name.
	/// </summary>
	private void SetCourtVisuals(GameData.CourtData data, bool force = true)
    {

		if (force || courtVisuals == null || !courtVisuals.name.Contains(data.name))
        {
			Destroy(courtVisuals);
			courtVisuals = Instantiate(data.prefab);
			courtVisuals.transform.SetParent(transform, false);

			KeylightColourPicker.SetCourt(data.prefab);
			FogColourPicker.SetCourt(data.prefab);
		}

		//bounce court variant
		GameObject variantCourts = UnityUtil.FindChild(courtVisuals.transform, "VariantCourts");

        if (variantCourts != null)
        {
			// Random.Range with ints excludes its upper bound, so exactly one child stays active
			// and the rest are hidden; with no children the loop does nothing.
			int randChild = Random.Range(0, variantCourts.transform.childCount);

			for (int i = 0; i < variantCourts.transform.childCount; i++)
			{
				variantCourts.transform.GetChild(i).gameObject.SetActive(i == randChild);
			}
		}

		
	}

	/// <summary>
	/// Order matters: the score is reset first so that UpdateMatchProgress derives the opening
	/// serve, and ResetPlayingField then uses that serve to choose player states and the camera.
	/// </summary>
	public void RestartMatch()
	{
		scoreBoard.Reset();
		UpdateMatchProgress();
		ResetPlayingField();
	}

    public void ClearMatch()
    {
		player.gameObject.SetActive(false);
		player.ClearReturnLocations();
		opponent.gameObject.SetActive(false);
		opponent.ClearReturnLocations();
		ball.gameObject.SetActive(false);
	}

	public void PauseMatch(bool pause)
	{
		isPaused = pause;
		player.OnPause(pause);
		opponent.OnPause(pause);
		ball.OnPause(pause);
	}

	/// <summary>
	/// Corners 0 and 1 lie on the net and corners 2 and 3 on the service line; left takes the span
	/// from 0.5 to 1.0 of the singles width. With the default sizes, depth is 6.40 / 11.89, about
	/// 0.538 of the way from the net to the baseline.
	/// </summary>
	public Vector3[] GetServiceBox(bool playerSide, bool left)
	{
        float horizontalStart = left ? 0.5f : 0.0f;
		float horizontalEnd = left ? 1.0f : 0.5f;
	
		
		float depth = serviceLine / baseLine;

		Vector3[] box = new Vector3[4];

		box[0] = GetSinglesLocation(playerSide, horizontalStart, 0.0f);
		box[1] = GetSinglesLocation(playerSide, horizontalEnd, 0.0f);
		box[2] = GetSinglesLocation(playerSide, horizontalStart, depth);
		box[3] = GetSinglesLocation(playerSide, horizontalEnd, depth);

		return box;
	}

	public Vector3 GetServiceLocation(bool playerSide, bool left, float horizontal, float depth)
	{
		//(parametric) horizontal and depth coordinates, returns a point in the service box
		// where
		//	(0, 0) -> bottom left
		//	(1, 0) -> bottom right
		//	(0, 1) -> top left
		//	(1, 1) -> top right

		Vector3[] box = GetServiceBox(playerSide, left);

		// Interpolates between diagonal corners 0 and 3, so (0.5, 0.5) gives the centre of the
		// box.
		float initialHorizontal = box[0].x + horizontal * (box[3].x - box[0].x);
		float initialDepth = box[0].z + depth * (box[3].z - box[0].z);

		return new Vector3(initialHorizontal, 0.0f, initialDepth);
	}

	public Vector3 GetSinglesLocation(bool playerSide, float horizontal, float depth)
	{
		return GetLocation(playerSide, singlesWidth, horizontal, depth);
	}

	public Vector3 GetDoublesLocation(bool playerSide, float horizontal, float depth)
	{
		return GetLocation(playerSide, doublesWidth, horizontal, depth);
	}

	private Vector3 GetLocation(bool playerSide, float courtWidth, float horizontal, float depth)
	{
		//(parametric) horizontal and depth coordinates, returns a point in the court
		// where
		//	(0, 0) -> left end of court, on the net
		//	(1, 0) -> right end of court, on the net
		//	(0, 1) -> left end of court, on the base line
		//	(1, 1) -> right end of court, on the base line

		float baseLeft = -courtWidth * 0.5f;
		float baseRight = courtWidth * 0.5f;
		// With singles width 8.23, horizontal 0.25 gives -4.115 + 0.25 * 8.23 = -2.0575.
		float initialHorizontal = baseLeft + horizontal * (baseRight - baseLeft);

		// player is positioned below the court
		// opponent is positioned above the court
		float initialDepthBase = playerSide ? baseLine : -baseLine;
		float initialDepthNet = 0.0f;
		// Depth 0.5 gives z = 5.945 on the player side and -5.945 on the opponent side.
		float initialVerticalPosition = initialDepthNet + depth * (initialDepthBase - initialDepthNet);

		return new Vector3(initialHorizontal, 0.0f, initialVerticalPosition);
	}

	/// <summary>
	/// Inverse of GetSinglesLocation for the player's half: x = 0 maps to 0.5 and z = baseLine maps
	/// to 1, while opponent-side points give a negative depth.
	/// </summary>
	public Vector3 GetParametricSinglesLocation(Vector3 position)
	{
		float width = singlesWidth;
		float x = (position.x + width * 0.5f) / width;
		float z = position.z / baseLine;
		return new Vector3(x, 0.0f, z);
	}

	/// <summary>
	/// Clamps to the surrounding walls, which with the default 12 by 16 size keeps x within ±6 and
	/// z within ±8, and drops the height.
	/// </summary>
	public Vector3 BindToCourt(Vector3 position)
	{
		return new Vector3(Mathf.Clamp(position.x, -0.5f * courtWidth, 0.5f * courtWidth),
						0.0f,
						Mathf.Clamp(position.z, -0.5f * courtLength, 0.5f * courtLength));
	}

    public void OnBallHit(bool hitByPlayer, bool serve)
	{
		player.OnBallHit(hitByPlayer, serve);
		opponent.OnBallHit(hitByPlayer, serve);
	}

    public bool IsBallInPlay()
	{
		Vector3 bodyPosition = ball.CalculatePosition();
        float halfWidth = 0.5f * ball.width;
        // A ball on the same half as whoever last hit it is out at once. The half is read from the
        // transform, and the bounds below from CalculatePosition.
        if (ball.lastHitByPlayer && IsBallOnPlayerSide() || !ball.lastHitByPlayer && !IsBallOnPlayerSide())
        {
            return false;
        }

        // Adding half the ball width means a ball that touches the line still counts as in.
        if (bodyPosition.x + halfWidth < -0.5f * singlesWidth || bodyPosition.x - halfWidth > 0.5f * singlesWidth)
        {
            return false;
        }

        if (bodyPosition.z + halfWidth < -baseLine || bodyPosition.z - halfWidth > baseLine)
        {
            return false;
        }

        return true;
    }

    public bool IsServeInPlay()
	{
        // The target box is on the receiver's half, on the opposite side from the server, so both
        // flags are inverted. Min and max are taken because opponent-side corners have negative z.
        Vector3[] serviceBox = GetServiceBox(!playerServe, !serveFromLeft);
		Vector3 bodyPosition = ball.CalculatePosition();
        float halfWidth = 0.5f * ball.width;
		float xMin = Mathf.Min(serviceBox[0].x, serviceBox[3].x);
		float xMax = Mathf.Max(serviceBox[0].x, serviceBox[3].x);
		float zMin = Mathf.Min(serviceBox[0].z, serviceBox[3].z);
		float zMax = Mathf.Max(serviceBox[0].z, serviceBox[3].z);

		return ((bodyPosition.x + halfWidth) >= xMin && (bodyPosition.x - halfWidth) <= xMax)
		     && ((bodyPosition.z + halfWidth) >= zMin && (bodyPosition.z - halfWidth) <= zMax);
	}

    public bool IsBallOnPlayerSide()
    {
        return ball.transform.position.z >= 0.0f;
    }

	public void OnBallBounced()
	{
		player.OnBallBounced();
		opponent.OnBallBounced();
	}

	/// <summary>
	/// If the ball reached the end of its path after a net hit, a serve faults and a rally point
	/// goes to the side that did not hit last. Without a net hit, the last hitter wins, and an
	/// unreturned serve counts as an ace. If the ball did not reach the end of its path, a serve
	/// faults and a rally point goes to the other side. GameState callbacks run only when
	/// UpdateScore reports that the match is still going.
	/// </summary>
	public void OnEndOfPoint(bool ballReachedEndOfPath)
	{
		if (ballReachedEndOfPath)
		{
			if (ball.hitNetIndex != -1)
			{
				if (ball.isServe)
				{
					OnFailedServe();
				}
				else if (UpdateScore(!ball.lastHitByPlayer))
				{
					GameState.instance.OnPointCompleted(false);
				}
			}
			else if (UpdateScore(ball.lastHitByPlayer))
			{
				if (ball.isServe)
				{
					GameState.instance.OnAce();
				}
				else
				{
                    GameState.instance.OnPointCompleted(false);
				}
			}
		}
		else if (ball.isServe)
		{
			OnFailedServe();
		}
		else if (UpdateScore(!ball.lastHitByPlayer))
		{
			GameState.instance.OnPointCompleted(true);
		}
	}

	public void OnFailedServe()
	{
		// A first fault only switches to the second serve, and a second fault gives the point to
		// the receiver. UpdateMatchProgress sets firstServe back to true for the next point.
		if (firstServe)
		{
			GameState.instance.OnFault();
			firstServe = false;
		}
		else if (UpdateScore(!ball.lastHitByPlayer))
		{
			GameState.instance.OnPointCompleted(true);
		}
	}

	/// <summary>
	/// The parameter hides the field of the same name, so the field is written through this.
	/// Returns false once the scoreboard reports a winner, after OnMatchCompleted has run, so
	/// callers skip their end-of-point handling.
	/// </summary>
	private bool UpdateScore(bool playerWins)
	{
		scoreBoard.IncrementScore(playerWins);
		if (scoreBoard.playerVictory || scoreBoard.opponentVictory)
		{
			this.playerWins = scoreBoard.playerVictory;

			OnMatchCompleted();

			return false;
		}
		else
		{
			player.OnEndOfPoint(playerWins);
			opponent.OnEndOfPoint(!playerWins);

			Score_EndOfPoint.instance.Trigger(playerWins);

			UpdateMatchProgress();

			return true;
		}
	}

	public void UpdateMatchProgress()
    {
		// Serve order comes from the points played. A total of 0 has the player serving from the
		// right; after that, scoreMinusFirst / 2 changes the server every two points, and its
		// parity alternates the side. Totals 1 and 2 give the opponent serving right then left, 3
		// and 4 the player right then left, and 5 the opponent again.
		int total = scoreBoard.playerScore + scoreBoard.opponentScore;
		if (total == 0)
		{
			playerServe = true;
			serveFromLeft = false;
		}
		else
		{
			int scoreMinusFirst = total - 1;
			playerServe = (scoreMinusFirst / 2) % 2 == 1;
			serveFromLeft = scoreMinusFirst % 2 == 1;
		}
		firstServe = true;

		scoreBoard.SetServeIcon(playerServe);
	}

	public void OnMatchCompleted()
	{
		// check for unlock
		bool unlocked = false;
		// Only a won event can unlock progress, while a loss in either mode is counted by
		// DeathMilstones.
		if (playerWins && !isEndlessMode)
		{
			//progress events as player can only progress if they win
			unlocked = GameData.CompleteEvent(currentEvent);
		} else if (!playerWins)
        {
            TenjinHandler.DeathMilstones();
        }

		// Debugging
		if (isEndlessMode)
		{
			string diagnosticMessage = "GameCompleted";
			Dictionary<string, object> diagnosticParameters = new Dictionary<string, object>();
		    diagnosticParameters.Add("Did Player Win", playerWins);
		    diagnosticParameters.Add("Was Endless", isEndlessMode);
		    Analytics.CustomEvent(diagnosticMessage, diagnosticParameters);
		}
		else
		{
			string diagnosticMessage = "GameCompleted";
			Dictionary<string, object> diagnosticParameters = new Dictionary<string, object>();
			diagnosticParameters.Add("Court", currentEvent.court.name);
			diagnosticParameters.Add("Series", currentEvent.seriesNumber);
			diagnosticParameters.Add("Event Number", currentEvent.eventNumber);
			diagnosticParameters.Add("Opponent", currentEvent.opponent.name);
		    diagnosticParameters.Add("Did Player Win", playerWins);
		    diagnosticParameters.Add("Was Endless", isEndlessMode);
		    Analytics.CustomEvent(diagnosticMessage, diagnosticParameters);
		}
        // Items and gauges are cleared, and the ball hidden, before GameState starts the
        // post-match sequence.
        CourtItemSpawner.Clear();
		ChargeGauge.Hide(true);
		ServeGauge.Hide(true);

		player.OnMatchCompleted(playerWins);
		opponent.OnMatchCompleted(!playerWins);

		ball.gameObject.SetActive(false);

		GameState.instance.StartPostMatchSequence(playerWins, unlocked);

		Score_EndOfPoint.instance.Trigger(playerWins);
	}

	/// <summary>
	/// Tears down the scenery built by SetCourtVisuals and clears the court from both colour
	/// pickers, so the next InitialiseMatch builds it again.
	/// </summary>
	public void OnPostMatchSequenceCompleted()
	{
		ActionCamera.instance.PlayEndSequence();
		courtVisuals.SetActive(false);
		Destroy(courtVisuals);
		player.OnPostMatchSequenceCompleted(playerWins);
		opponent.OnPostMatchSequenceCompleted(!playerWins);

        KeylightColourPicker.SetCourt(null);
		FogColourPicker.SetCourt(null);
	}

	public void ResetPlayingField()
	{
		ball.Show(false);

		// The tutorial runs once per match, only on the first event of series 0 when GameData
		// allows it, and item spawning is turned off for it.
		if (!isEndlessMode && !hasShownTutorialThisMatch && currentEvent.seriesNumber == 0 && GameData.ShowTutorialChallengeMatch1() && currentEvent.eventNumber == 0)
		{
			CameraController.instance.SetNormalCamera();

			CourtItemSpawner.instance.canSpawnItems = false;

			player.SetState(TennisPlayer.State.Tutorial);
			opponent.SetState(TennisPlayerAI.State.ReturnServe);

			hasShownTutorialThisMatch = true;
		}
		else if (playerServe)
		{
			CameraController.instance.SetServeCamera(serveFromLeft, scoreBoard.IsFirstPoint());

			player.SetState(TennisPlayer.State.Serve);
			opponent.SetState(TennisPlayerAI.State.ReturnServe);
		}
		else
		{
			CameraController.instance.SetNormalCamera();

			player.SetState(TennisPlayer.State.PrepareReturnServe);
			opponent.SetState(TennisPlayerAI.State.Serve);
		}
	}

	public void PlayerWillWin()
	{
		CameraController.instance.SetFinalShotCamera();
	}

	/// <summary>
	/// Draws the court in two passes, i = 0 for the opponent's half at negative z in black and i =
	/// 1 for the player's half in green, then draws the net and the walls.
	/// </summary>
	public void OnDrawGizmos()
	{
		// iterate court extremes for singles/doubles court lines
		for (int i = 0; i < 2; ++i)
		{
			Color lineColour = i == 0 ? Color.black : Color.green;
			float courtDepthSign = i == 0 ? -1.0f : 1.0f;
			Debug.DrawLine(new Vector3(-doublesWidth * 0.5f, 0.0f, courtDepthSign * baseLine), new Vector3(-doublesWidth * 0.5f, 0.0f, 0.0f), lineColour);
			Debug.DrawLine(new Vector3(doublesWidth * 0.5f, 0.0f, courtDepthSign * baseLine), new Vector3(doublesWidth * 0.5f, 0.0f, 0.0f), lineColour);
			Debug.DrawLine(new Vector3(-singlesWidth * 0.5f, 0.0f, courtDepthSign * baseLine), new Vector3(-singlesWidth * 0.5f, 0.0f, 0.0f), lineColour);
			Debug.DrawLine(new Vector3(singlesWidth * 0.5f, 0.0f, courtDepthSign * baseLine), new Vector3(singlesWidth * 0.5f, 0.0f, 0.0f), lineColour);

			Debug.DrawLine(new Vector3(-doublesWidth * 0.5f, 0.0f, courtDepthSign * baseLine), new Vector3(doublesWidth * 0.5f, 0.0f, courtDepthSign * baseLine), lineColour);
			Debug.DrawLine(new Vector3(-singlesWidth * 0.5f, 0.0f, courtDepthSign * serviceLine), new Vector3(singlesWidth * 0.5f, 0.0f, courtDepthSign * serviceLine), lineColour);

			Debug.DrawLine(new Vector3(0.0f, 0.0f, courtDepthSign * serviceLine), new Vector3(0.0f, 0.0f, 0.0f), Gizmos.color);
		}

		// net
		Debug.DrawLine(new Vector3(-doublesWidth * 0.5f, 0.0f, 0.0f), new Vector3(doublesWidth * 0.5f, 0.0f, 0.0f), Color.magenta);
		Debug.DrawLine(new Vector3(-doublesWidth * 0.5f, netHeight, 0.0f), new Vector3(doublesWidth * 0.5f, netHeight, 0.0f), Color.magenta);
		Debug.DrawLine(new Vector3(-doublesWidth * 0.5f, 0.0f, 0.0f), new Vector3(-doublesWidth * 0.5f, netHeight, 0.0f), Color.magenta);
		Debug.DrawLine(new Vector3(doublesWidth * 0.5f, 0.0f, 0.0f), new Vector3(doublesWidth * 0.5f, netHeight, 0.0f), Color.magenta);

		// surrounding walls
		Debug.DrawLine(new Vector3(-courtWidth * 0.5f, 0.0f, -courtLength * 0.5f), new Vector3(courtWidth * 0.5f, 0.0f, -courtLength * 0.5f), Color.magenta);
		Debug.DrawLine(new Vector3(-courtWidth * 0.5f, 0.0f, courtLength * 0.5f), new Vector3(courtWidth * 0.5f, 0.0f, courtLength * 0.5f), Color.magenta);
		Debug.DrawLine(new Vector3(-courtWidth * 0.5f, 0.0f, -courtLength * 0.5f), new Vector3(-courtWidth * 0.5f, 0.0f, courtLength * 0.5f), Color.magenta);
		Debug.DrawLine(new Vector3(courtWidth * 0.5f, 0.0f, -courtLength * 0.5f), new Vector3(courtWidth * 0.5f, 0.0f, courtLength * 0.5f), Color.magenta);
	}
}
