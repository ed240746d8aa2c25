/*
 * Switches between the menu, gameplay and animated action cameras and plays camera moves on two
 * animators. Every switch goes through SetState, which sets each camera's active flag and clears
 * the intro and restore flags, so callers that need those flags set them afterward. Menu moves
 * fire triggers on the menu animator, while the intro and end pans play states on the action
 * animator. On a skip input, or once a pan's time runs out, Update returns to the gameplay camera
 * and runs the stored callback.
 */
using UnityEngine;

public class ActionCamera : MonoBehaviour
{
	public delegate void OnCameraSequenceComplete();
	public static int LOGO_CAMERA_LAYER = 8;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, giving other scripts one shared reference to the live
	/// component.
	/// </summary>
	public static ActionCamera instance;

	public GameObject actionCamera;
	public GameObject normalCamera;
	public GameObject logoCamera;
	public GameObject menuCamera;
    public GameObject uiCamera;
    public GameObject uiCameraCharSelect;

	public Animator actionCameraAnimator;
	public Animator actionCameraAnimatorMenu;

	public GameObject servePositionLeft;
	public GameObject servePositionRight;
	public GameObject eorPosition;

	private bool introSequence = false;
	private bool willRestoreCamera = false;
	private float restoreCameraCountdown = 0.0f;
	private OnCameraSequenceComplete onCameraSequenceComplete;

	private bool titleOutToQuickMatch = false;

	public bool summerSlam = false;

	public void Awake()
	{
		instance = this;
	}

	public void Start()
	{
		SetMainMenu();
	}

	public void OnDestroy()
	{
		instance = null;
	}

	public void Update()
	{
		if ( introSequence )
		{
			// Space or the start of a first touch skips the pan; SetNormalCamera clears
			// introSequence and willRestoreCamera, so the callback fires once.
			if ( Input.GetKeyDown( KeyCode.Space ) || ( Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began ) )
			{
				SetNormalCamera();
				onCameraSequenceComplete();
			}
		}

		if ( willRestoreCamera )
		{
			restoreCameraCountdown -= Time.deltaTime;
			// When the pan's length has run out, the same handback as a skip runs.
			if ( restoreCameraCountdown <= 0.0f && onCameraSequenceComplete != null )
			{
				SetNormalCamera();
				onCameraSequenceComplete();
			}
		}
	}

	public void SetMainMenu( bool showLogo = true )
	{
		SetState( false, false, true );
		logoCamera.SetActive( showLogo );
	}

	public void ResetMainMenuCamera()
	{
		actionCameraAnimatorMenu.Play( "Title_Idle", 0, 0.0f );
	}

	public void SetNormalCamera()
	{
		SetState( true, false, false );
	}

	private void SetState( bool normal, bool action, bool menu )
	{
        actionCamera.SetActive( action );
		normalCamera.SetActive( normal );
		menuCamera.SetActive( menu );
		logoCamera.SetActive( menu );
        uiCamera.SetActive( menu || normal );
		introSequence = false;
		willRestoreCamera = false;

		// Runs after every state change, so the UI camera object and its Camera component are
		// switched off and on again each time.
		UploadVirusToAlienMothership();
	}

	public void UploadVirusToAlienMothership()
	{
		uiCamera.SetActive( false );
		uiCamera.SetActive( true );
		uiCamera.GetComponent<Camera>().enabled = false;
		uiCamera.GetComponent<Camera>().enabled = true;
	}

	public void PlayIntroSequence( OnCameraSequenceComplete callback )
	{
		PlayAnimation( callback, true, "IntroCameraPan" );
		// Set after PlayAnimation because the SetState call inside it resets introSequence to
		// false.
		introSequence = true;
	}

	public void PlayEndSequence()
	{
		PlayAnimation( null, false, "EORCameraPan" );
	}
		
	public void PlayTitleToStore()
	{
		PlayMenuAnimation( "Title_to_Store" );
	}

	public void PlayStoreToTitle()
	{
		PlayMenuAnimation( "Store_to_Title" );
	}

	public void PlayTitleToCharacterSelect()
	{
		PlayMenuAnimation( "Title_to_CharSelect" );
	}

	public void PlayCharacterSelectToTitle()
	{
		PlayMenuAnimation( "CharSelect_to_Title" );
	}

	public void PlayTitleToSettings()
	{
		PlayMenuAnimation( "Title_to_Settings" );
	}

	public void PlaySettingstoTitle()
	{
		PlayMenuAnimation( "Settings_to_Title" );
	}

	public void PlayTitleToChallenges()
	{
		PlayMenuAnimation( "Title_to_Challenges" );
	}

	public void PlayChallengestoTitle()
	{
		PlayMenuAnimation( "Challenges_to_Title" );
	}

	public void PlayTitletoGame()
	{
		PlayMenuAnimation( "Title_to_Game" );
	}

	public void PlayTitleOut( bool quickMatch, bool summerSlam )
	{
		titleOutToQuickMatch = quickMatch;
		actionCameraAnimatorMenu.Play( "Title_Out", 0, 0.0f );
	}

	/// <summary>
	/// Picks the transition by priority: quick match first, then the summerSlam field, otherwise a
	/// challenge match.
	/// </summary>
	public void OnTitleOut()
	{
		if ( titleOutToQuickMatch )
		{
			FlashTransition.instance.OnQuickPlayPressed();
		}
		else if ( summerSlam )
		{
			FlashTransition.instance.OnSummerSlamPressed();
		}
		else
		{
			FlashTransition.instance.OnChallengeMatchPressed();
		}
	}

	private void PlayAnimation( OnCameraSequenceComplete callback, bool restoreCamera, string name )
	{
		// Passing restoreCamera as the menu flag keeps the menu and logo cameras on during a
		// restorable pan.
		SetState( false, true, restoreCamera );
		actionCameraAnimator.Play( name, 0, 0.0f );
		// Assigned after SetState, which clears it; the countdown is read from the length of the
		// animator's current layer-0 state.
		willRestoreCamera = restoreCamera;
		if ( willRestoreCamera )
		{
			restoreCameraCountdown = actionCameraAnimator.GetCurrentAnimatorStateInfo( 0 ).length;
			onCameraSequenceComplete = callback;
		}
	}

	private void PlayMenuAnimation( string name )
	{
		SetState( false, false, true );
		actionCameraAnimatorMenu.SetTrigger( name );
	}

	/// <summary>
	/// These toggles act on one object and skip SetState, so the intro and restore flags stay as
	/// they were.
	/// </summary>
	public void ToggleMainGameCamera( bool on )
	{
		normalCamera.gameObject.SetActive( on );
	}

    public void ToggleCharSelectCamera( bool on )
    {
        uiCameraCharSelect.gameObject.SetActive( on );
    }

    public void ToggleAnimatedGameCamera( bool on )
	{
		actionCamera.gameObject.SetActive( on );
	}
}
