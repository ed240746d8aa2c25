// The scene's prefabs with their tuning data: the ball (four ball-effect levels and their path
// modifiers), the player and the opponent, the court items and the carousel tiles.
using System.Collections.Generic;
using System.Linq;
using PigeonCoopToolkit.Effects.Trails;
using UnityEngine;

public static partial class Scene
{
	/// <summary>
	/// Packs one shot type's launch-angle range in degrees, from min to max, with its spin cap in
	/// degrees.
	/// </summary>
	static BallPathModifiers Path(float min, float max, float spin)
	{
		return new BallPathModifiers { minLaunchAngleDeg = min, maxLaunchAngleDeg = max, maxSpinDeg = spin };
	}

	/// <summary>
	/// Builds the ball prefab under the asset root. It holds the TennisBall script, child objects
	/// for meshes, particle effects and the shadow, and one BallEffects entry for each charge
	/// level.
	/// </summary>
	static GameObject BallPrefab()
	{
		GameObject ball = Prefab("TennisBall");
		TennisBall script = Add<TennisBall>(ball);
		script.meshContainer = Go("Mesh", ball);
		script.pfxContainer = Go("PFX", ball);
		script.shadow = Go("Shadow", ball);
		script.speedAtMinPower = 1f;
		script.speedAtMaxPower = 1.6f;
		script.additionalSpeedPerLaunchDeg = 0.005f;
		script.width = 0.2f;
		// Each entry's index i becomes effect level i and records the charge it requires. Levels 2
		// and 3, needing 0.6 and 0.9, are flagged as power shots and get the extra Hit_Power
		// sound; levels 0 and 1 get an empty extra sound.
		float[] charge = { 0f, 0.3f, 0.6f, 0.9f };
		// The index names each level's mesh, trails and effects and scales spin. At level 0,
		// serve, baseline and volley have no spin. At level 3, serve goes up to 12 degrees,
		// baseline 15 and volley 9. Dropshot and lob keep 3 at every level. Meshes sit under
		// meshContainer, while trails sit directly under the ball.
		script.ballEffectsData = charge.Select((c, i) => new BallEffects
		{
			chargePercentRequired = c,
			isPowerShot = i >= 2,
			mesh = Go("Mesh" + i, script.meshContainer),
			trails = Trails(Go("Trails" + i, ball)),
			onHitPFX = Pfx("HitPFX" + i),
			onBouncePFX = Pfx("BouncePFX" + i),
			onBouncePFXOut = Pfx("BounceOutPFX" + i),
			onHitSFX = "Hit_" + i,
			onHitSFX_Extra = i >= 2 ? "Hit_Power" : "",
			onBounceSFX = "Bounce_In",
			onBounceSFXOut = "Bounce_Out",
			pathModifiersServe = Path(2f, 5f, 4f * i),
			pathModifiersBaseline = Path(8f, 14f, 5f * i),
			pathModifiersDropshot = Path(25f, 35f, 3f),
			pathModifiersLob = Path(40f, 50f, 3f),
			pathModifiersVolley = Path(4f, 10f, 3f * i),
		}).ToList();
		// The shadow child gets its own TennisBallShadow component; the ball script only keeps a
		// reference to the object.
		Add<TennisBallShadow>(script.shadow);
		return ball;
	}

	/// <summary>
	/// Adds the trail renderer and hands the same object back, so the result can be assigned
	/// inline.
	/// </summary>
	static GameObject Trails(GameObject go)
	{
		Add<TrailRenderer_Base>(go);
		return go;
	}

	/// <summary>
	/// Setup shared by the player and the opponent: the base script, an animator, nodes for
	/// character, racket and held ball, and a return-circle prefab and charge-up prefab. Each call
	/// builds its own prefabs, so the two sides never share them.
	/// </summary>
	static GameObject PlayerBase(string name, out TennisPlayer_Base basePlayer)
	{
		GameObject player = Prefab(name);
		basePlayer = Add<TennisPlayer_Base>(player);
		basePlayer.animator = Add<Animator>(player);
		basePlayer.meshNodeCharacter = Go("Character", player);
		basePlayer.meshNodeRacket = Go("Racket", player);
		basePlayer.meshNodeBall = Go("BallNode", player);
		// The held-ball node sits 0.3 to the side of the player's origin and 2 above it, in local
		// space.
		basePlayer.meshNodeBall.transform.localPosition = new Vector3(0.3f, 2f, 0f);
		GameObject circle = Prefab("ReturnCircle");
		Add<TennisCourtReturnCircle>(circle);
		basePlayer.returnCirclePrefab = circle;
		GameObject charge = Prefab("ChargeUp");
		// Four charge-up steps at the same thresholds as the ball's effect levels (0, 0.3, 0.6,
		// 0.9), with sounds Charge_0 to Charge_3.
		Add<ChargeUpState>(charge).chargeUpData = new[] { 0f, 0.3f, 0.6f, 0.9f }.Select((c, i) => new ChargeUpData { chargePercentRequired = c, sfx = "Charge_" + i }).ToList();
		basePlayer.chargeUpDataPrefab = charge;
		return player;
	}

	/// <summary>
	/// The human player: the base setup plus TennisPlayer and input, reach values, and per-shot
	/// tuning held in ScriptableObject instances created at run time.
	/// </summary>
	static GameObject PlayerPrefab()
	{
		GameObject player = PlayerBase("Player", out TennisPlayer_Base basePlayer);
		TennisPlayer script = Add<TennisPlayer>(player);
		Add<TennisPlayerInput>(player);
		script.reach = 1.6f;
		script.reachHeight = 2.6f;
		// Curve pairs are time and value. Entering rises from 0.3 at time 0 to 1 at time 1;
		// exiting holds 1 throughout.
		script.gravityWellEnter = Curve(0f, 0.3f, 1f, 1f);
		script.gravityWellExit = Curve(0f, 1f, 1f, 1f);
		script.serveData = ScriptableObject.CreateInstance<ServeData>();
		script.serveData.failedServeAccuracyReq = 0.3f;
		script.serveData.accuracyCircleMaxRadius = 2f;
		script.serveData.launchHeight = 2.5f;
		script.returnData = ScriptableObject.CreateInstance<ReturnData>();
		script.returnData.prepTimeRequired = 0.8f;
		// Return range is from -2 to 2 relative to the baseline.
		script.returnData.minDistanceFromBaseline = -2f;
		script.returnData.maxDistanceFromBaseline = 2f;
		script.returnData.preferredBallHeight = 1f;
		script.returnData.chanceToMissAfterAccuracyCheck = 0.1f;
		script.returnData.prepAimSpeed = 1f;
		script.volleyData = ScriptableObject.CreateInstance<VolleyData>();
		script.volleyData.prepTimeRequired = 0.4f;
		script.volleyData.minDistanceFromNet = 2f;
		script.volleyData.maxDistanceFromNet = 4f;
		script.volleyData.preferredBallHeight = 1.2f;
		script.volleyData.chanceToMissAfterAccuracyCheck = 0.1f;
		script.volleyData.prepAimSpeed = 1f;
		script.lobData = ScriptableObject.CreateInstance<LobData>();
		script.lobData.prepTimeRequired = 0.6f;
		script.lobData.chanceToMissAfterAccuracyCheck = 0.1f;
		// Lob depth is 0.7 to 0.9 of the court here; the dropshot below uses 0.2 to 0.35.
		script.lobData.minDepthInCourt = 0.7f;
		script.lobData.maxDepthInCourt = 0.9f;
		script.dropShotData = ScriptableObject.CreateInstance<DropshotData>();
		script.dropShotData.prepTimeRequired = 0.6f;
		script.dropShotData.chanceToMissAfterAccuracyCheck = 0.1f;
		script.dropShotData.minDepthInCourt = 0.2f;
		script.dropShotData.maxDepthInCourt = 0.35f;
		return player;
	}

	/// <summary>
	/// The opponent reuses the base setup, but its serve and receive tuning are plain nested data
	/// objects rather than ScriptableObjects.
	/// </summary>
	static GameObject OpponentPrefab()
	{
		GameObject opponent = PlayerBase("Opponent", out TennisPlayer_Base basePlayer);
		TennisPlayerAI script = Add<TennisPlayerAI>(opponent);
		script.serveData = new TennisPlayerAI.ServeData { launchHeight = 2.5f, minSpeed = 1f, maxSpeed = 2f };
		script.serveReceiveData = new TennisPlayerAI.ServeReceiveData { prepTimeRequired = 0.3f, preferredReturnHeightMin = 0.5f, preferredReturnHeightMax = 1.5f, minReactionTime = 0.2f, maxReactionTime = 0.5f };
		return opponent;
	}

	/// <summary>
	/// One prefab per item type, named from the enum, e.g. CourtItem_CoinSmall. Each has a
	/// collection radius of 1.5 and an alive duration of 4.
	/// </summary>
	static GameObject CourtItemPrefab(CourtItem.Type type)
	{
		GameObject item = Prefab("CourtItem_" + type);
		CourtItem script = Add<CourtItem>(item);
		script.type = type;
		script.collectionRadius = 1.5f;
		script.aliveDuration = 4f;
		return item;
	}

	/// <summary>
	/// A carousel tile of 200 by 300 UI units. Prefab makes a plain object, so the RectTransform is
	/// added here.
	/// </summary>
	static GameObject CarouselItemPrefab(string name)
	{
		GameObject tile = Prefab(name);
		tile.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 300f);
		Add<CharacterSelect_CarouselItem>(tile);
		return tile;
	}
}
