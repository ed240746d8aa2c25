/*
 * Drives the game's top-level flow. MainMenu goes through StartMatch to MatchIntro, then to Match
 * once the intro completes. Points, aces and faults hold MatchPointCompleted for 1.8 seconds
 * before the field resets. StartPostMatchSequence holds MatchOutro for 2.2 seconds before showing
 * the results in MatchCompleted. ReturnToMainMenu routes to the endless, series or stage screen.
 * The timed steps share stateTimer, which Update counts down with Time.deltaTime. Losing focus or
 * pausing the app during play pauses the match.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    public static GameState instance;

    public enum State
    {
        MainMenu,
        Match,
        MatchIntro,
        MatchPointCompleted,
        MatchOutro,
        MatchCompleted
    }

    public State state { get; private set; }
    public PanelAnnouncements announcements;
    public Results_Screen resultsScreen;
    public VS_Screen vsScreen;
    public StageInfo_Endless endlessModeScreen;

    public bool playingEndlessMode { get; private set; }

    private float stateTimer;
    public bool playingSummerSlam;
    private bool didFinishSeries;
    private bool didPlayerWin;

    public bool isTutorialVisible { get; private set; }

    public void Awake()
    {
        state = State.MainMenu;
        isTutorialVisible = false;
        instance = this;
        AudioController.MuteSound(!AudioPause.IsAudioEnabled());
    }

    private void OnApplicationFocus(bool focus) // Have to use two methods to detect everything
    {
        // Lost focus is treated as a pause, so both platform events reach the same handler.
        OnApplicationPause(!focus);
    }

    private void OnApplicationPause(bool paused)
    {
        if (state == State.Match || state == State.MatchPointCompleted)
        {
            // No pause is triggered while the player is serving or inside a tutorial.
            if (!TennisCourt.instance.player.IsServing() && !TutorialScreens.instance.IsInTutorial())
            {
                if (paused)
                {
                    TennisCourt.instance.PauseMatch(true);
                }
                else
                {
                    // Regaining focus does not unpause the match; it calls the HUD pause-button
                    // notifier.
                    HUD.instance.pauseButtonPanelNotifier.TransitionAll();
                }
			}
		}
	}

    public void StartMatch(bool endlessMode)
    {
        // Keeps the summer slam choice from the previous match.
        StartMatch(endlessMode, playingSummerSlam);
    }

    public void StartMatch(bool endlessMode, bool isSummerSlam)
    {
        playingEndlessMode = endlessMode;
        playingSummerSlam = isSummerSlam;
        didPlayerWin = false;
        didFinishSeries = false;
        TennisCourt.instance.ClearMatch();
        TennisCourt.instance.InitialiseMatch(endlessMode, isSummerSlam);
        ActionCamera.instance.SetNormalCamera();

        EOR.instance.Hide();
        vsScreen.Trigger();
        state = State.MatchIntro;
    }

    public void Update()
    {
        // The timer keeps falling in every state. It only matters after a timed state sets it.
        stateTimer -= Time.deltaTime;

        if (stateTimer < 0)
        {
            if (state == State.MatchPointCompleted)
            {
                TennisCourt.instance.ResetPlayingField();
                state = State.Match;
            }
            else if (state == State.MatchOutro)
            {
                TennisCourt.instance.OnPostMatchSequenceCompleted();
                state = State.MatchCompleted;

                resultsScreen.Show(didPlayerWin);
                HUD.instance.Hide();
                EOR.instance.Show();
            }
        }
    }

    public void OnPointCompleted(bool wasOut)
    {
        if (wasOut && announcements != null)
        {
            announcements.PanelOut();
        }

        state = State.MatchPointCompleted;
        // The point result stays on screen for 1.8 seconds before Update resets the field.
        stateTimer = 1.8f;
    }

    public void OnAce()
    {
        announcements.PanelAce();

        state = State.MatchPointCompleted;
        stateTimer = 1.8f;
    }

    public void OnFault()
    {
        announcements.PanelSecondServe();

        state = State.MatchPointCompleted;
        stateTimer = 1.8f;
    }

    public void OnIntroSequenceCompleted()
    {
        // Ignored outside MatchIntro, so a repeated call cannot re-show the HUD.
        if (state == State.MatchIntro)
        {
            HUD.instance.Show();
            state = State.Match;
        }
    }

    public void StartPostMatchSequence(bool playerWins, bool didFinishSeries)
    {
        didPlayerWin = playerWins;

        // The parameter shares the field's name, so this. is needed.
        this.didFinishSeries = didFinishSeries;
        state = State.MatchOutro;
        stateTimer = 2.2f;
    }

    public void ReturnToMainMenu()
    {
        AudioController.Play("Music_MainND");
        TennisCourt.instance.ClearMatch();
        TennisCourt.instance.InitialiseMainMenu();
        EOR.instance.Hide();
        HUD.instance.Hide();

        // Endless mode takes priority over a finished series.
        if (playingEndlessMode)
        {
            endlessModeScreen.Initialise(!didPlayerWin);
        }
        else if (didFinishSeries)
        {
            GameData.SeriesData.Event matchEvent = TennisCourt.instance.currentEvent;

            // The screen follows the current event's summer slam flag, not playingSummerSlam.
            if (matchEvent.isSummerSlam)
            {
                LevelSelect_SummerSlam.instance.ShowAndUnlockNextSeries();
            }
            else
            {
                LevelSelect.instance.ShowAndUnlockNextSeries();
            }
        }
        else
        {
            GameData.SeriesData.Event matchEvent = TennisCourt.instance.currentEvent;

            if (matchEvent.isSummerSlam)
            {
                StageSelect_SummerSlam.instance.Show();

                // Only a win marks the event completed.
                if (didPlayerWin)
                {
                    StageSelect_SummerSlam.instance.JustCompletedEvent(matchEvent.seriesNumber,
                        matchEvent.eventNumber);
                }
            }
            else
            {
                StageSelect.instance.Show();

                if (didPlayerWin)
                {
                    StageSelect.instance.JustCompletedEvent(matchEvent.seriesNumber,
                        matchEvent.eventNumber);
                }
            }
        }

        ActionCamera.instance.SetMainMenu(true);
        CoinDisplay.Show();

        if (RemoteSync.BannerAd)
        {
            AdManager.ShowBannerAd();
        }

        state = State.MainMenu;
    }

    public void StartTutorial()
    {
        isTutorialVisible = true;
    }

    public void TutorialFinished()
    {
        isTutorialVisible = false;
    }
}
