/*
 * Precomputes a shot as timed positions and plays it back, reporting bounces and the end of the
 * point to TennisCourt. GeneratePath solves a launch speed, samples a gravity arc 30 times per
 * second, records ground and net contacts as node indices, restarts a new arc after each one, and
 * then bends the arcs sideways for spin. HitBall must follow it: it puts the ball on the first
 * node, picks the effect tier from charge and sets the playback speed. Update advances scaled
 * time, interpolates between nodes and raises events as contacts are passed, while
 * InitialiseForServe pins the ball to a serve animation node until the next hit.
 */
using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;
using UnityEngine;

[System.Serializable]
public class TennisBall : MonoBehaviour
{
	/// <summary>
	/// One sample of the precomputed flight: where the ball is and how many seconds after the hit
	/// it gets there, on one timeline shared by all arcs.
	/// </summary>
	public struct PathNode
	{
		public Vector3 position;
		public float time;

		public void Set( Vector3 position, float time )
		{
			this.position = position;
			this.time = time;
		}
	}

	public GameObject meshContainer;
	public GameObject pfxContainer;
	public GameObject shadow;

	public float speedAtMinPower = 1.0f;
	public float speedAtMaxPower = 2.0f;
	public float additionalSpeedPerLaunchDeg = 0.1f;
	public float width = 1.0f;
	public float spinOffsetMultiplier = 0.1f;

	private const float GRAVITY = 9.8f;
	private float cachedLaunchAngle;

	public BallEffects currentBallEffects
	{
		get; private set;
	}

	public List<BallEffects> ballEffectsData;

	public PathNode[] nodes
	{
		get; private set;
	}

	public int nodesUsed
	{
		get; private set;
	}

	public float elapsedTime
	{
		get; private set;
	}

	public float speedMultiplier
	{
		get; private set;
	}

	public int hitNetIndex
	{
		get; private set;
	}

	/// <summary>
	/// Node indices of each ground contact, plus any net hit, in path order; entries beyond
	/// bounceCount hold -1 after GeneratePath.
	/// </summary>
	public int[] bounceIndices
	{
		get; private set;
	}

	public int bounceCount
	{
		get; private set;
	}

	public Vector3 baseHitDirection
	{
		get; private set;
	}

	public bool deadBall
	{
		get; private set;
	}

	public bool powerShot
	{
		get; private set;
	}

	private int pathIndex;
	private const int MAX_BOUNCES = 4;

	[HideInInspector] public bool debugPath = false;
	[HideInInspector] public Color debugColor = Color.yellow;
	[HideInInspector] public bool lastHitByPlayer = false;
	[HideInInspector] public bool isServe = false;

	private List<GameObject> pfx;
	private GameObject pfxInstanceContainerBall;
	private GameObject pfxInstanceContainerWorld;
	private GameObject serveAnimationNode;

	public void Awake()
	{
		nodes = new PathNode[512];
		nodesUsed = 0;
		bounceIndices = new int[MAX_BOUNCES];
		bounceCount = 0;
		pfx = new List<GameObject>();
		speedMultiplier = 1.0f;

		pfxInstanceContainerWorld = new GameObject( "tennis_ball_pfx_world" );
		pfxInstanceContainerBall = new GameObject( "tennis_ball_pfx" );
		pfxInstanceContainerBall.transform.SetParent( transform, false );

		// Each tier gets one pooled instance per effect: hit effects sit under a child of the ball
		// so they follow it, and bounce effects sit under a separate root object so they stay
		// where they were placed.
		foreach ( BallEffects effect in ballEffectsData )
		{
			effect.onHitPFXInstance = Instantiate( effect.onHitPFX ) as GameObject;
			effect.onBouncePFXInstance = Instantiate( effect.onBouncePFX ) as GameObject;
			effect.onBouncePFXOutInstance = Instantiate( effect.onBouncePFXOut ) as GameObject;
			effect.onHitPFXInstance.transform.SetParent( pfxInstanceContainerBall.transform, false );
			effect.onBouncePFXInstance.transform.SetParent( pfxInstanceContainerWorld.transform, false );
			effect.onBouncePFXOutInstance.transform.SetParent( pfxInstanceContainerWorld.transform, false );
			pfx.Add( effect.onHitPFXInstance );
			pfx.Add( effect.onBouncePFXInstance );
			pfx.Add( effect.onBouncePFXOutInstance );
		}

		// NOTE: Move ourselves out of the way until it's needed for gameplay
		transform.position = Vector3.one * 1000000.0f;
	}

	public void OnDestroy()
	{
		Destroy( pfxInstanceContainerWorld );
	}

	public void OnPause( bool pause )
	{
		float playbackSpeed = pause ? 0.0f : 1.0f;
		foreach ( BallEffects effect in ballEffectsData )
		{
			ParticleSystem[] particleSystems;

			particleSystems = effect.onHitPFXInstance.GetComponentsInChildren<ParticleSystem>( true /* includeInactive */ );
			foreach ( ParticleSystem ps in particleSystems )
			{
				ps.playbackSpeed = playbackSpeed;
			}

			particleSystems = effect.onBouncePFXInstance.GetComponentsInChildren<ParticleSystem>( true /* includeInactive */ );
			foreach ( ParticleSystem ps in particleSystems )
			{
				ps.playbackSpeed = playbackSpeed;
			}

			particleSystems = effect.onBouncePFXOutInstance.GetComponentsInChildren<ParticleSystem>( true /* includeInactive */ );
			foreach ( ParticleSystem ps in particleSystems )
			{
				ps.playbackSpeed = playbackSpeed;
			}
		}
	}

	public void Start()
	{
		Show( false );
	}

	public void Update()
	{
		if ( !IsVisible() )
		{
			return;
		}

		if ( serveAnimationNode != null )
		{
			transform.position = serveAnimationNode.transform.position;
			transform.rotation = serveAnimationNode.transform.rotation;
			return;
		}

		if ( nodesUsed == 0 )
		{
			return;
		}

		// Playback time is scaled by the hit's speedMultiplier, so a multiplier of 2 covers the
		// path in half its generated time.
		elapsedTime += TennisCourt.deltaTime * speedMultiplier;

		// Past the last node the point ends once; deadBall keeps later frames from reporting it
		// again.
		if ( elapsedTime >= nodes[nodesUsed - 1].time )
		{
			if ( !deadBall )
			{
				TennisCourt.instance.OnEndOfPoint( true );
			}

			deadBall = true;
		}
		else
		{
			// Steps over every node passed this frame, so a long frame still triggers each bounce
			// or net event it skips across.
			while ( elapsedTime >= nodes[pathIndex + 1].time && pathIndex < ( nodesUsed - 1 ) )
			{
				pathIndex++;

				// Only the first contact plays bounce effects and gets the in-or-out check; the
				// ball is snapped onto it first so those effects spawn at the contact.
				if ( bounceCount >= 1 && pathIndex == bounceIndices[0] )
				{
					transform.position = nodes[pathIndex].position;

					OnBounce();
				}

				// A net hit or a second contact ends the point, unless OnBounce has already ended
				// it as out.
				if ( pathIndex == hitNetIndex || ( bounceCount >= 2 && pathIndex == bounceIndices[1] ) )
				{
					if ( !deadBall )
					{
						TennisCourt.instance.OnEndOfPoint( true );
						deadBall = true;
					}
				}
			}

			// Fraction between the two surrounding nodes, e.g. nodes at 1/30 s and 2/30 s with
			// 0.05 s elapsed give t = 0.5.
			float t = ( elapsedTime - nodes[pathIndex].time ) / ( nodes[pathIndex + 1].time - nodes[pathIndex].time );
			transform.position = Vector3.Lerp( nodes[pathIndex].position, nodes[pathIndex + 1].position, t );
		}

		// Automatically disable completed PFX
		for ( int i = 0; i < pfx.Count; i++ )
		{
			if ( !pfx[i].activeSelf )
			{
				continue;
			}

			// The particle system may be on the object or on its first child; stopped ones are
			// deactivated so ShowPFX can reactivate and replay them.
			ParticleSystem ps = pfx[i].GetComponent<ParticleSystem>();
			if ( ps == null )
			{
				ps = pfx[i].transform.GetChild( 0 ).gameObject.GetComponent<ParticleSystem>();
			}

			if ( ps != null && ps.isStopped )
			{
				pfx[i].SetActive( false );
			}
		}
	}

	public void GeneratePath( Vector3 launchPosition, Vector3 targetPosition, float launchAngleDeg, float spinDeg )
	{
		// Distance stays the straight-line distance to the target, while the hit direction is
		// flattened onto the ground plane.
		float distance = Vector3.Magnitude( targetPosition - launchPosition );
		baseHitDirection = Vector3.Normalize( targetPosition - launchPosition );
		baseHitDirection = Vector3.Normalize( new Vector3( baseHitDirection.x, 0.0f, baseHitDirection.z ) );
		float launchAngleRad = launchAngleDeg * Mathf.Deg2Rad;

		// Calculate the necessary launch speed to get to the target
		float launchSpeed = distance * Mathf.Tan( launchAngleRad ) + launchPosition.y;
		// With the line before and the next line, this gives v = sqrt(g·d² / (2·(d·tanθ + h))) /
		// cosθ, the speed whose arc falls to height zero at range d from height h; e.g. d = 10, θ
		// = 45°, h = 0 gives sqrt(49) / 0.707 ≈ 9.9.
		launchSpeed = Mathf.Sqrt( 0.5f * GRAVITY * distance * distance / launchSpeed );
		launchSpeed = ( 1.0f / Mathf.Cos( launchAngleRad ) ) * launchSpeed;

		nodes[0].Set( launchPosition, 0.0f );
		nodesUsed = 1;

		bounceCount = 0;
		hitNetIndex = -1;
		for ( int i = 0; i < MAX_BOUNCES; i++ )
		{
			bounceIndices[i] = -1;
		}

		GeneratePathInternal( launchPosition, baseHitDirection, launchAngleRad, launchSpeed, spinDeg );

		// Spin is applied only once the path is complete, because it bends each arc between its
		// recorded contacts.
		AddSpin( spinDeg, 0 );

		cachedLaunchAngle = launchAngleDeg;
	}

	private void GeneratePathInternal( Vector3 launchPosition, Vector3 launchDirection, float launchAngleRad, float launchSpeed, float spinDeg )
	{
		float time = 0.0f;
		// Each arc's times start at zero and are offset by the last committed node's time, so arcs
		// generated by recursion continue one timeline.
		float timeOffset = nodes[nodesUsed - 1].time;
		float TIME_STEP = ( 1.0f / 30.0f );

		while ( nodesUsed < nodes.Length )
		{
			Vector3 currentPosition = SolveParabola( launchPosition, launchDirection, launchSpeed, launchAngleRad, TennisBall.GRAVITY, time + TIME_STEP );
			Vector3 previousPosition = nodes[nodesUsed - 1].position;
			nodes[nodesUsed].Set( currentPosition, time + TIME_STEP + timeOffset );

			// Did we hit the net?
			if ( ( currentPosition.z <= 0.0f && previousPosition.z >= 0.0f ) || ( currentPosition.z >= 0.0f && previousPosition.z <= 0.0f ) )
			{
				// The net lies in the plane z = 0; a sign change of z between samples means the
				// step crossed it, and midT locates the crossing along the step.
				float midT = ( 0.0f - previousPosition.z ) / ( currentPosition.z - previousPosition.z );
				Vector3 middle = Vector3.Lerp( previousPosition, currentPosition, midT );

				// The crossing counts as a net hit only within the doubles width and at or below
				// the net height; otherwise flight continues.
				if ( middle.x >= ( -0.5f * TennisCourt.instance.doublesWidth ) && middle.x <= ( 0.5f * TennisCourt.instance.doublesWidth ) && ( middle.y <= TennisCourt.instance.netHeight ) )
				{
					float t = ( 0.0f - previousPosition.z ) / ( currentPosition.z - previousPosition.z );
					Vector3 hitNetPoint = Vector3.Lerp( previousPosition, currentPosition, TIME_STEP * t );

					nodes[nodesUsed].Set( hitNetPoint, time + ( TIME_STEP * t ) + timeOffset );
					// A net hit is stored both as a contact and as hitNetIndex, so it uses one of
					// the MAX_BOUNCES slots.
					bounceIndices[bounceCount] = nodesUsed;
					bounceCount++;
					hitNetIndex = nodesUsed;
					nodesUsed++;

					if ( bounceCount >= MAX_BOUNCES )
					{
						return;
					}

					// Calculate the reflection of the ball, based on the normal of the tennis net, and the direction of the ball
					Vector3 direction = currentPosition - previousPosition;
					// Reflection off the net plane: the horizontal heading's z is negated, and the
					// new arc starts flat, with speed scaled by ballHitNetSpeedMultiplier and no
					// spin.
					direction = Vector3.Normalize( new Vector3( direction.x, 0.0f, -direction.z ) );
					float ballHitNetSpeedMultiplier = TennisCourt.instance.ballHitNetSpeedMultiplier;

					GeneratePathInternal( hitNetPoint, direction, 0.0f, launchSpeed * ballHitNetSpeedMultiplier, 0.0f );
					return;
				}
			}
			else if ( currentPosition.y <= 0.0f && previousPosition.y > 0.0f )
			{
				// Did we bounce?
				Vector3 bouncedPositionDiff = currentPosition - previousPosition;

				// t is the fraction of the step at which height reaches zero; the parabola is
				// solved again at that exact time so the contact node lies on the ground.
				float t = ( 0.0f - previousPosition.y ) / ( currentPosition.y - previousPosition.y );
				float bouncedTime = time + ( TIME_STEP * t );
				currentPosition = SolveParabola( launchPosition, launchDirection, launchSpeed, launchAngleRad, TennisBall.GRAVITY, bouncedTime );

				nodes[nodesUsed].Set( currentPosition, bouncedTime + timeOffset );
				bounceIndices[bounceCount] = nodesUsed;
				bounceCount++;
				nodesUsed++;

				if ( bounceCount >= MAX_BOUNCES )
				{
					return;
				}

				launchPosition = currentPosition;
				launchPosition.y = 0.0f;
				// Acos gives the unsigned angle between the descending step and the heading, so
				// reusing it as a launch angle mirrors the descent upward, damped by
				// ballBounceFriction.
				launchAngleRad = Mathf.Acos( Vector3.Dot( Vector3.Normalize( bouncedPositionDiff ), launchDirection ) ) * TennisCourt.instance.ballBounceFriction;
				// The new speed is the last step's length per second, e.g. 0.3 units in 1/30 s
				// gives 9, then scaled by ballSpeedFriction.
				launchSpeed = ( Vector3.Magnitude( bouncedPositionDiff ) / TIME_STEP ) * TennisCourt.instance.ballSpeedFriction;
				// Spin turns the heading about the vertical axis by spinDeg at each bounce, then
				// decays for the next arc.
				launchDirection = Quaternion.AngleAxis( spinDeg, Vector3.up ) * launchDirection;
				spinDeg *= TennisCourt.instance.ballSpinFriction;

				// Restart each bounce arc
				GeneratePathInternal( launchPosition, launchDirection, launchAngleRad, launchSpeed, spinDeg );
				return;
			}

			nodesUsed++;
			time = time + TIME_STEP;
		}
	}

	public void ClearPath()
	{
		debugPath = false;
		nodesUsed = 0;
	}

	private void AddSpin( float spinDeg, int arcNumber )
	{
		// Arc n runs from contact n-1 to contact n, with arc 0 starting at the launch node.
		int arcStart = arcNumber == 0 ? 0 : bounceIndices[arcNumber - 1];
		int arcEnd = bounceIndices[arcNumber];
		float spinOffset = spinDeg * spinOffsetMultiplier;

		Vector3 arcStartPos = new Vector3( nodes[arcStart].position.x, 0.0f, nodes[arcStart].position.z );
		Vector3 arcEndPos = new Vector3( nodes[arcEnd].position.x, 0.0f, nodes[arcEnd].position.z );
		Vector3 arcMiddle = 0.5f * ( arcStartPos + arcEndPos );
		float arcWidth = Vector3.Magnitude( arcEndPos - arcStartPos ) * 0.5f;
		Vector3 normal = Vector3.Normalize( arcEndPos - arcStartPos );
		Vector3 outNormal = new Vector3( -normal.z, 0.0f, normal.x );

		for ( int j = arcStart; j <= arcEnd; j++ )
		{
			Vector3 dist = new Vector3( nodes[j].position.x, 0.0f, nodes[j].position.z );
			// Sine falloff by ground distance from the arc's midpoint: 1 at the middle, 0 at both
			// ends, about 0.71 halfway between, so the ends of each arc stay in place.
			float falloff = 1.0f - Mathf.Clamp01( Vector3.Magnitude( arcMiddle - dist ) / arcWidth );
			falloff = Mathf.Sin( Mathf.PI * falloff * 0.5f );
			nodes[j].position += outNormal * falloff * spinOffset;
		}

		if ( arcEnd == hitNetIndex )
		{
			return;
		}

		if ( arcNumber < bounceCount - 1 )
		{
			AddSpin( spinDeg * TennisCourt.instance.ballSpinFriction, arcNumber + 1 );
		}
	}

	public void HitBall( bool hitByPlayer, bool serve, float chargePercent, float power )
	{
		serveAnimationNode = null;

		pfxContainer.SetActive( true );
		transform.position = nodes[0].position;
		ClearBallEffects();
		SetChargeLevel( chargePercent );
		AudioController.Play( currentBallEffects.onHitSFX );
		if ( hitByPlayer )
		{
			AudioController.Play( currentBallEffects.onHitSFX_Extra );
		}
		ShowPFX( currentBallEffects.onHitPFXInstance );
		pathIndex = 0;
		elapsedTime = 0.0f;
		// Speed blends from speedAtMinPower to speedAtMaxPower by power × chargePercent / 100,
		// then gains speed per launch degree; e.g. values 1 and 2 with power 1 and charge 50 give
		// 1.5, and a 10° launch at 0.1 per degree adds 1, giving 2.5.
		speedMultiplier = MathUtil.Lerp( speedAtMinPower, speedAtMaxPower, power * chargePercent / 100.0f );
		speedMultiplier += cachedLaunchAngle * additionalSpeedPerLaunchDeg;
		lastHitByPlayer = hitByPlayer;
		isServe = serve;
		deadBall = false;
		TennisCourt.instance.OnBallHit( hitByPlayer, serve );
		CameraController.instance.OnBallHit( hitByPlayer, serve, power );
		CourtItemSpawner.OnBallHit( hitByPlayer );
		Show( true );
	}

	public void SetChargeLevel( float chargePercent )
	{
		ClearBallEffects();
		currentBallEffects = null;
		// The last entry whose threshold the charge meets wins, so list order decides which tier
		// is chosen.
		for ( int i = 0; i < ballEffectsData.Count; i++ )
		{
			if ( chargePercent >= ballEffectsData[i].chargePercentRequired )
			{
				currentBallEffects = ballEffectsData[i];
			}
		}

		if ( currentBallEffects != null )
		{
			currentBallEffects.mesh.SetActive( true );
			currentBallEffects.trails.gameObject.SetActive( true );

			TrailRenderer_Base[] trails = currentBallEffects.trails.GetComponents<TrailRenderer_Base>();
			foreach ( TrailRenderer_Base trail in trails )
			{
				trail.ClearSystem( true );
			}

			powerShot = currentBallEffects.isPowerShot;
		}
	}

	public void InitialiseForServe( GameObject serveAnimationParent )
	{
		Show( true );
		serveAnimationNode = serveAnimationParent;
		SetChargeLevel( 0.0f );
		ClearPath();

		// Disable pfx
		foreach ( Transform child in pfxContainer.transform )
		{
			child.gameObject.SetActive( false );
		}
	}

	public void ClearBallEffects( bool clearPFX = false )
	{
		// Disable pfx
		if ( clearPFX )
		{
			foreach ( GameObject pfxInstance in pfx )
			{
				pfxInstance.SetActive( false );
			}
		}

		foreach ( BallEffects effects in ballEffectsData )
		{
			effects.trails.gameObject.SetActive( false );
			effects.mesh.SetActive( false );
		}
	}

	Vector3 SolveParabola( Vector3 p0, Vector3 dir, float v0, float angle, float g, float t )
	{
		// Horizontal travel is v·cosθ·t along dir, and height is y0 + v·sinθ·t − ½·g·t²; e.g. v =
		// 9.9, θ = 45°, t = 1 from y0 = 0 gives 7 across and 2.1 up.
		float sx = v0 * Mathf.Cos( angle ) * t;
		float sy = p0.y - 0.5f * g * t * t + v0 * Mathf.Sin( angle ) * t;
		Vector3 position = p0 + dir * sx;
		position.y = sy;

		return position;
	}

	public Vector3 CalculatePosition()
	{
		return transform.position;
	}

	public Vector3 CalculateGroundPosition()
	{
		Vector3 position = CalculatePosition();
		position.y = 0.0f;

		return position;
	}

	public bool HasBounced()
	{
		return pathIndex >= bounceIndices[0];
	}

	public void OnBounce()
	{
		TennisCourt court = TennisCourt.instance;

		AudioController.Play( "Bounce" );
		// Serves and rallies use different in-play rules from the court; an out bounce ends the
		// point at once and marks the ball dead.
		if ( ( isServe && court.IsServeInPlay() ) || ( !isServe && court.IsBallInPlay() ) )
		{
			AudioController.Play( currentBallEffects.onBounceSFX );
			ShowPFX( currentBallEffects.onBouncePFXInstance );
			court.OnBallBounced();
		}
		else
		{
			AudioController.Play( currentBallEffects.onBounceSFXOut );
			ShowPFX( currentBallEffects.onBouncePFXOutInstance );

			AudioController.Play( "Out" );
			TennisCourt.instance.OnEndOfPoint( false );
			deadBall = true;
		}
	}

	public void ShowPFX( GameObject pfxInstance )
	{
		if ( pfxInstance == null )
		{
			return;
		}

		pfxInstance.SetActive( true );
		// World-parented bounce effects are moved to the ball's current position, while
		// ball-parented hit effects already follow it.
		if ( pfxInstance.transform.parent == pfxInstanceContainerWorld.transform )
		{
			pfxInstance.transform.position = transform.position;
		}

		ParticleSystem ps = pfxInstance.GetComponent<ParticleSystem>();
		if ( ps == null )
		{
			ps = pfxInstance.transform.GetChild( 0 ).GetComponent<ParticleSystem>();
		}

		if ( ps != null )
		{
			ps.Clear();
			ps.Play();
		}
	}

	public void OnDrawGizmos()
	{
		if ( nodes != null && nodesUsed > 0 )
		{
			for ( int i = 1; i < nodesUsed; i++ )
			{
				Gizmos.color = deadBall ? Color.red : Color.green;
				Gizmos.DrawLine( nodes[i - 1].position, nodes[i].position );

				for ( int j = 0; j < bounceCount; j++ )
				{
					if ( bounceIndices[j] == i )
					{
						Gizmos.color = Color.white;
						Gizmos.DrawLine( nodes[i].position - Vector3.up, nodes[i].position + Vector3.up );
					}
				}
			}
		}

		if ( IsVisible() )
		{
			Vector3 widthVector = new Vector3( width * 0.5f, width * 0.5f, width * 0.5f );
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube( transform.position, widthVector );
		}
	}

	public void DebugStopBallMovement()
	{
		speedMultiplier = 0.0f;
	}

	public void Show( bool show )
	{
		meshContainer.SetActive( show );
		pfxContainer.SetActive( show );
		shadow.SetActive( show );
	}

	public bool IsVisible()
	{
		return meshContainer.activeSelf;
	}

	public float ConvertChargePercentToEffectsLevel( float chargePercent )
	{
		// Returns a fractional tier: the highest-indexed tier whose threshold is met, plus
		// progress toward the next threshold, with 1.0 as the top tier's ceiling; e.g. thresholds
		// 0, 0.5 and 0.8 with a charge of 0.65 give 1 + 0.15 / 0.3 = 1.5, and a charge below every
		// threshold gives 0.
		for ( int i = ( ballEffectsData.Count - 1 ); i >= 0; i-- )
		{
			float min = ballEffectsData[i].chargePercentRequired;
			float max = ( i == ( ballEffectsData.Count - 1 ) ) ? 1.0f : ballEffectsData[i + 1].chargePercentRequired;

			if ( chargePercent >= ballEffectsData[i].chargePercentRequired )
			{
				return i + Mathf.Clamp01( ( chargePercent - min ) / ( max - min ) );
			}
		}

		return 0.0f;
	}
}
