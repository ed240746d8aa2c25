using UnityEngine;

public class TennisPlayer_Base : MonoBehaviour {
	public PlayerAnims anims { get; private set; }
	public PlayerStats stats { get; private set; }
	public ChargeUpState chargeUpState { get; private set; }

	// Game objects that should be childed to the player, defined in the inspector
	public Animator animator;
	public GameObject meshNodeCharacter;
    public GameObject meshNodeRacket; 
	public GameObject meshNodeBall;
	public GameObject meshInstanceCharacter;
	public GameObject meshInstanceRacket;
	public GameObject chargeUpDataPrefab;
    public GameObject returnCirclePrefab;
    public TennisCourtReturnCircle[] returnCircles { get; private set; }

	// Details for the character/racket currently shown on the player
	public GameData.CharacterData characterData { get; private set; }
	public GameData.RacketData racketData { get; private set; }
	public GameData.HatData hatData { get; private set; }

    // Prevent initialise from being called multiple times
    private bool initialised;

	// Set in inspector - Controls how long the ball takes to move up and down in a serve
	public float serveBallRiseTime = 1f;
	public float serveBallFallTime = 1f;
	public float serveBallHoldTime = 1f;

	private float racketMovementSpeed = 4.0f;

	private float racketPosition = 0.5f;
    private float racketTarget = 0.5f;

    public void Awake() {
		anims = new PlayerAnims(animator);

		returnCircles = new TennisCourtReturnCircle[2];

		returnCircles[0] = Instantiate(returnCirclePrefab).GetComponent<TennisCourtReturnCircle>();
		returnCircles[1] = Instantiate(returnCirclePrefab).GetComponent<TennisCourtReturnCircle>();

		chargeUpState = Instantiate(chargeUpDataPrefab).GetComponent<ChargeUpState>();
		chargeUpState.Initialise(this);
		chargeUpState.transform.SetParent(transform, false);
    }

    public void OnDestroy() {
		
    }

    public void Initialise(GameData.CharacterData characterData, GameData.RacketData racketData, GameData.HatData hatData, int expLevel, bool isAIPlayer) {
		stats = new PlayerStats(characterData, racketData, hatData, expLevel, isAIPlayer);

		this.characterData = characterData;
		this.racketData = racketData;
		this.hatData = hatData;

		// Clear current mesh instances if we have any
		Destroy(meshInstanceCharacter);
		Destroy(meshInstanceRacket);

		// Instantiate prefabs for the character & racket, under the specified meshNodes
		meshInstanceCharacter = Instantiate(characterData.prefab);
		meshInstanceCharacter.transform.SetParent(meshNodeCharacter.transform, false);

		meshInstanceRacket = Instantiate(racketData.prefab);
		meshInstanceRacket.transform.SetParent(meshNodeRacket.gameObject.transform, false);

		// if we are using a hat/headband
		if(hatData != null) {
			// get the transformation name of the required head gear
			string transformName = hatData.isHeadband ? "Headband_Transform" : "Hat_Transform";
			// and find that transformation from the newly created character
			GameObject hatPosition = UnityUtil.FindChild(meshInstanceCharacter.transform, transformName);
			// once we have found a transform
			if(hatPosition != null) {
				// create the item that goes on the character 
				GameObject meshInstanceHat = Instantiate(hatData.prefab);
				// and add it to the character at the correct place
				meshInstanceHat.transform.SetParent(hatPosition.transform, false);

			} else {
				// report if we couldn't find the transform
				Debug.Log("could not find transform: " + transformName + " in character: " + characterData.identifier);

			}
		}

		// Position the player at the base of our scene heirarchy
		transform.position = Vector3.zero;
		transform.localRotation = Quaternion.identity;

        initialised = true;
	}

    public void Update() {
        if (initialised) {
            UpdateRacketPosition();
        }
    }

    public void Pause(bool pause) {
		animator.enabled = !pause;
		chargeUpState.OnPause(pause);
    }

	public void SetRacketPosition(bool left) {
		racketTarget = left ? 1.0f : 0.0f;
	}
    
	public void CentreRacketPosition() {
		racketTarget = 0.5f;
	}

    private void UpdateRacketPosition() {
		float maxDif = TennisCourt.deltaTime * racketMovementSpeed;
        
		if(racketTarget <= racketPosition) {
			racketPosition = Mathf.Max(racketTarget, racketPosition - maxDif);
		} else {
			racketPosition = Mathf.Min(racketTarget, racketPosition + maxDif);
		}

        anims.SetRacketPosition(racketPosition);
    }

	public void PlaySelectionSFX() {
		AudioUtil.Play(characterData.sfxSelected);
	}

	public void PlayHitBallSFX() {
		AudioUtil.Play(characterData.sfxHitBall);
		AudioUtil.Play(racketData.sfxHitBall);
	}
    public void PlayServeBallSFX()
    {
        AudioUtil.Play(characterData.sfxServeBall);
        AudioUtil.Play(racketData.sfxServeBall);
    }

    public void OnDrawGizmos() {
		Vector3 cubeSize = Vector3.one * 0.25f;

		Gizmos.color = Color.red;
		Gizmos.DrawCube(meshNodeCharacter.transform.position, cubeSize);

		Gizmos.color = Color.green;
		Gizmos.DrawCube(meshNodeRacket.transform.position, cubeSize);

		Gizmos.color = Color.blue;
		Gizmos.DrawCube(meshNodeBall.transform.position, cubeSize);
    }
}
