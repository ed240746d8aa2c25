/*
 * Each frame of a match, touches are tracked per finger and turned into begin, end and swipe calls
 * on the TennisPlayer on the same GameObject, and the arrow keys make the same calls. When a
 * tutorial or pause blocks input, touches are still tracked and only the player calls are skipped.
 * On platforms other than iPhone and Android, pressing C during the match or its intro switches to
 * the normal camera and completes the match. ClearInput drops every tracked touch.
 */
using System.Collections.Generic;
using UnityEngine;

public class TennisPlayerInput : MonoBehaviour
{
    /// <summary>
    /// Per-finger state: startPosition is fixed when the touch begins, and position is refreshed on
    /// every later phase. The two movement flags are set once the finger leaves the dead zone on
    /// that axis and are never cleared.
    /// </summary>
    private class TouchData
    {
        public Vector2 startPosition;
        public Vector2 position;
        public bool hasMovedHorizontally;
        public bool hasMovedVertically;
        public bool leftSideOfScreen;
    }

    private TennisPlayer player;
    /// <summary>
    /// Keyed by fingerId, with at most one entry per screen half, because a new touch on a half
    /// that is already held is never added.
    /// </summary>
    private Dictionary<int, TouchData> trackedTouches;

    /// <summary>
    /// Distances are in screen pixels.
    /// </summary>
    public float deadZone = 10f;
    /// <summary>
    /// With the default of 100, a touch that starts at y 400 and moves to y 520 passes start plus
    /// 100 (500), so it fires a swipe up.
    /// </summary>
    public float minSwipeLength = 100f;

    private void Awake()
    {
        // Creating the dictionary in Awake means it exists before the first Update.
        ClearInput();
    }

    private void Start()
    {
        player = GetComponent<TennisPlayer>();
    }

    public void ClearInput()
    {
        trackedTouches = new Dictionary<int, TouchData>();
    }

    void Update()
    {

        var state = GameState.instance.state;

        // When this is false, touches are still added and removed, so bookkeeping stays in step
        // and only the calls to the player are dropped.
        var shouldPassInputToPlayer = !TutorialScreens.instance.IsInTutorial() && !TennisCourt.instance.isPaused;

        if (state == GameState.State.Match)
        {
            HandleDeviceInput(shouldPassInputToPlayer);
            HandleKeyboardInput(shouldPassInputToPlayer);
        }

        if( Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android )
		{
			if( state == GameState.State.Match || state == GameState.State.MatchIntro )
			{
				if( Input.GetKeyDown( KeyCode.C ) )
				{
                    ActionCamera.instance.SetNormalCamera();

					// Without Shift the result is a win, and holding either Shift key makes it a
					// loss.
					TennisCourt.instance.playerWins = !Input.GetKey( KeyCode.LeftShift ) && !Input.GetKey( KeyCode.RightShift );
					TennisCourt.instance.OnMatchCompleted();
				}
			}
		}
    }

    private void HandleDeviceInput(bool shouldPassInputToPlayer)
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                // A touch exactly on the centre line counts as the left half.
                bool leftSideOfScreen = touch.position.x <= Screen.width * 0.5f;
                bool touchAlreadyCapturedThisArea = false;
                foreach (var pair in trackedTouches)
                {
                    TouchData data = pair.Value;
                    if (data.leftSideOfScreen == leftSideOfScreen)
                    {
                        // Once set, the new finger is ignored for its whole life: it is never
                        // added, so its later phases fail the ContainsKey check below.
                        touchAlreadyCapturedThisArea = true;
                    }
                }

                if (!touchAlreadyCapturedThisArea)
                {
                    TouchData touchData = new TouchData();
                    touchData.startPosition = touch.position;
                    touchData.position = touch.position;
                    touchData.hasMovedHorizontally = false;
                    touchData.hasMovedVertically = false;
                    touchData.leftSideOfScreen = leftSideOfScreen;

                    if (shouldPassInputToPlayer)
                    {
                        player.OnTouchBegin(leftSideOfScreen, Time.time);
                    }

                    trackedTouches.Add(touch.fingerId, touchData);
                }
            }
            else if (trackedTouches.ContainsKey(touch.fingerId))
            {
                // Only fingers accepted at Began reach this branch.
                TouchData touchData = trackedTouches[touch.fingerId];
                touchData.position = touch.position;

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    if (shouldPassInputToPlayer)
                    {
                        player.OnTouchEnd(touchData.leftSideOfScreen);
                    }

                    trackedTouches.Remove(touch.fingerId);
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    // The dead zone test is strict: with deadZone 10 and a start x of 200, x 211
                    // sets the flag but x 210 does not.
                    if (touchData.position.x + deadZone < touchData.startPosition.x ||
                        touchData.position.x - deadZone > touchData.startPosition.x)
                    {
                        touchData.hasMovedHorizontally = true;
                    }

                    if (touchData.position.y + deadZone < touchData.startPosition.y ||
                        touchData.position.y - deadZone > touchData.startPosition.y)
                    {
                        touchData.hasMovedVertically = true;
                    }

                    // Vertical swipes are tested before horizontal ones, so a diagonal past the
                    // threshold on both axes counts as up or down. Each swipe also sends
                    // OnTouchEnd, so the player sees the hold released.
                    if (touchData.position.y > touchData.startPosition.y + minSwipeLength)
                    {
                        if (shouldPassInputToPlayer)
                        {
                            player.OnSwipeUp();
                            player.OnTouchEnd(touchData.leftSideOfScreen);
                        }

                        // Removing the finger makes the swipe fire at most once per touch and
                        // frees that half for a new touch.
                        trackedTouches.Remove(touch.fingerId);
                    }
                    else if (touchData.position.y < touchData.startPosition.y - minSwipeLength)
                    {
                        if (shouldPassInputToPlayer)
                        {
                            player.OnSwipeDown();
                            player.OnTouchEnd(touchData.leftSideOfScreen);
                        }

                        trackedTouches.Remove(touch.fingerId);
                    }
                    else if (touchData.position.x > touchData.startPosition.x + minSwipeLength)
                    {
                        if (shouldPassInputToPlayer)
                        {
                            player.OnSwipeRight();
                            player.OnTouchEnd(touchData.leftSideOfScreen);
                        }

                        trackedTouches.Remove(touch.fingerId);
                    }
                    else if (touchData.position.x < touchData.startPosition.x - minSwipeLength)
                    {
                        if (shouldPassInputToPlayer)
                        {
                            player.OnSwipeLeft();
                            player.OnTouchEnd(touchData.leftSideOfScreen);
                        }

                        trackedTouches.Remove(touch.fingerId);
                    }
                }
            }
        }
    }

    private void HandleKeyboardInput(bool shouldPassInputToPlayer)
    {
        // Left and Right act as holding the left or right half, with a begin on press and an end
        // on release. Up and Down send swipes without a touch end.
        if (shouldPassInputToPlayer)
		{
			if( Input.GetKeyDown( KeyCode.DownArrow ) )
			{
				player.OnSwipeDown();
			}
				
			if( Input.GetKeyDown( KeyCode.UpArrow ) )
			{
				player.OnSwipeUp();
			}

			if( Input.GetKeyDown( KeyCode.LeftArrow ) )
			{
				player.OnTouchBegin( true, Time.time );
			}

			if (Input.GetKeyDown(KeyCode.RightArrow))
			{
                player.OnTouchBegin(false, Time.time);
            }
          	
			if( Input.GetKeyUp( KeyCode.LeftArrow ) )
			{
				player.OnTouchEnd( true );
			}

			if (Input.GetKeyUp(KeyCode.RightArrow))
			{
                player.OnTouchEnd(false);
            }
        }
    }

    bool KeyActive(KeyCode code)
    {
        // True while the key is held, including the frame it is pressed.
        return Input.GetKey(code) || Input.GetKeyDown(code);
    }
}
