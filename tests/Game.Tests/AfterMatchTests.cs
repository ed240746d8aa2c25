// J10-J12: the results screen, the progression screens and the follow-ups after the early wins;
// and the rules they rest on: event completion and unlocking, the top of the exp curve.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests before the in-process marker run whole player journeys through a HostSession and
/// assert on its text output. The ones after it load the game's CSV data directly and call
/// GameData, the exp curve and the level-up bar.
/// </summary>
public class AfterMatchTests
{
	/// <summary>The first match as a new user plays it: the movement and serve tutorials, then C wins it.</summary>
	const string FirstMatch = "press Play; wait 8; press OK; hold Left; wait 2; release Left; hold Right; wait 3; release Right; "
		+ "press OK; tap Up; wait 2; tap Down; wait 2; press OK; press OK; wait 1; tap C; wait 6";

	/// <summary>Plays the stage's match from its stage select, wins it with C and leaves the results as a player would.</summary>
	static string WinStage(HostSession host, string stage)
	{
		// The loop presses OK at most twice, and only while the screen still lists a
		// Canvas/Tutorials/ entry, so the same helper reaches the C tap for stages with or without
		// tutorial popups.
		string screen = host.Send("press " + stage + "; press Play; wait 8");
		for (int i = 0; i < 2 && screen.Contains("Canvas/Tutorials/"); ++i) screen = host.Send("press OK");
		screen = host.Send("tap C; wait 6");
		// ClaimPrize is pressed only when the results list it as a button, so the helper serves
		// stages with and without a prize.
		if (screen.Contains("ClaimPrize (button)")) host.Send("press ClaimPrize; wait 1");
		screen = host.Send("press Next; wait 4");
		// Continue is pressed here only when the win crossed a level; the two steps after it then
		// run the same way in both cases.
		if (screen.Contains("[UI_Container/Canvas/LevelUp]")) host.Send("press Continue");
		return host.Send("wait 5; press Continue; wait 2");
	}

	[Fact]
	public void J10_FirstWinClaimsThePrizeDetoursThroughCharacterSelectLevelsUpAndLeadsToTheNextEvent()
	{
		using (HostSession host = new HostSession())
		{
			string output = host.Run(FirstMatch + "; show; press ClaimPrize; show; prefs hat_unlocked_Sweatband; wait 1; press OK; show; press OK; wait 1; show; "
				+ "press Back; wait 4; show; press Continue; wait 5; show; prefs coins Rookie_exp; press WatchVideo; wait 3; prefs coins; press Continue; wait 2; show; "
				+ "press Stage1; press Play; wait 8; tap Shift C; wait 6; show; press Restart; wait 8; tap C; wait 6; show; press ClaimPrize; wait 1; press Next; show; press Next");
			// Splitting on the screen marker leaves the text before the first show in screens[0].
			// Each later index is the next show in the script: 1 the results, 2 after ClaimPrize,
			// 3 after the first OK, 4 character select, 5 level up, 6 after Continue, 7 stage
			// select, 8 the loss, 9 the win after Restart, 10 after Next.
			string[] screens = output.Split("--- screen");
			Assert.Contains("[UI_Container/Canvas/Results] (Win)", screens[1]);
			Assert.Contains("ClaimPrize (button)", screens[1]);
			Assert.Contains("itemText = \"Sweatband\"", screens[2]);
			Assert.Equal("1", HostSession.Pref(output, "hat_unlocked_Sweatband"));
			Assert.Contains("Tutorials/prEquipment", screens[3]);
			Assert.Contains("[UI_Container/Canvas_CharSelect/CharacterSelect] (On)", screens[4]);
			Assert.Contains("tutorialArrow", screens[4]);
			// The hat tutorial centres and wears the hat just won (the carousel counts its no-hat tile).
			Assert.Contains("nameText = \"SWEATBAND\"", screens[4]);
			Assert.DoesNotContain("Canvas/Results]", screens[4]);
			Assert.Contains("[UI_Container/Canvas/LevelUp] (On)", screens[5]);
			// The bar restarts at 0/100 with an empty fill for level 2, and after Continue it
			// shows 50/100 while Rookie_exp holds the total of 150.
			Assert.Contains("barLevelText = \"LEVEL 2\"", screens[5]);
			Assert.Contains("prText0 = \"80\"", screens[5]);
			Assert.Contains("prText1 = \"90\"", screens[5]);
			Assert.Contains("barText = \"0/100\"", screens[5]);
			Assert.Contains("barFillImage fill 0.00", screens[5]);
			// Only the part of the screen above the LevelUp entry is searched, so a Continue
			// button belonging to LevelUp itself does not fail the check.
			Assert.DoesNotContain("Continue (button)", screens[5].Substring(0, screens[5].IndexOf("Canvas/LevelUp]")));
			Assert.DoesNotContain("Canvas/LevelUp]", screens[6]);
			Assert.Contains("barText = \"50/100\"", screens[6]);
			Assert.Contains("bitboxUnlockPanelLocked", screens[6]);
			Assert.Contains("WatchVideo (button)", screens[6]);
			Assert.Equal("150", HostSession.Pref(output, "Rookie_exp"));
			// Searching from the WatchVideo press onwards skips the coins printed by the earlier
			// prefs command, so this reads the balance after the video.
			Assert.Equal("150", HostSession.Pref(output.Substring(output.IndexOf("> press WatchVideo")), "coins"));
			string stages = screens[7];
			Assert.Contains("[UI_Container/Canvas/StageSelect] (On)", stages);
			// The trailing newline pins the end of Stage1's line, so the stage must be enabled and
			// in Open_Idle with nothing after it.
			Assert.Contains("Stage1 (button) (Open_Idle)\n", stages);
			Assert.Contains("Stage2 (button, disabled)", stages);
			// The slice from Stage0 up to Stage1 limits the medal check to the first stage's
			// entry.
			Assert.Contains("medalNode", stages.Substring(stages.IndexOf("Stage0"), stages.IndexOf("Stage1") - stages.IndexOf("Stage0")));
			// A loss offers Restart and Exit, no Next; the win after the restart offers Next alone, and only once.
			Assert.Contains("[UI_Container/Canvas/Results] (Lose)", screens[8]);
			Assert.Contains("Restart (button)", screens[8]);
			Assert.DoesNotContain("Next (button)", screens[8]);
			Assert.Contains("[UI_Container/Canvas/Results] (Win)", screens[9]);
			Assert.DoesNotContain("Restart (button)", screens[9]);
			Assert.DoesNotContain("Next (button)", screens[10]);
			// The last press Next finds no button, because the one shown after the second win was
			// already used.
			Assert.Contains("no shown button named Next", output.Substring(output.LastIndexOf("> press Next")));
		}
	}

	[Fact]
	public void LoseScreenExitReturnsToStageSelectWithTheNextEventStillLocked()
	{
		using (HostSession host = new HostSession())
		{
			// As in the first test, tap Shift C produces a loss, so Exit here leaves a lost match.
			string output = host.Run("tap T; press Play; press Challenge; press Series0; press Stage0; press Play; wait 8; tap Shift C; wait 6; press Exit; wait 2; show; prefs series_event_unlocked");
			Assert.Contains("[UI_Container/Canvas/StageSelect] (On)", output);
			Assert.Contains("Stage1 (button, disabled)", output);
			Assert.DoesNotContain("Canvas/Results]", output);
			// After a loss the key must stay unset, not merely hold 0.
			Assert.Equal("(unset)", HostSession.Pref(output, "series_event_unlocked"));
		}
	}

	[Fact]
	public void J11_LevelStageAndStageInfoLeadToTheMatchAndSummerSlamNeedsPR300AndKeepsItsOwnPrefs()
	{
		using (HostSession host = new HostSession())
		{
			string output = host.Run("tap T; press Play; press SummerSlam; show; press OK; press Challenge; show; press Series0; show; press Stage1; press Stage0; show; "
				+ "press Back; show; press Stage0; press Play; wait 8; show");
			// Screens here: 1 after SummerSlam (the low-PR popup), 2 after Challenge, 3 after
			// Series0, 4 after the refused Stage1 and the accepted Stage0, 5 after Back, 6 in the
			// match.
			string[] screens = output.Split("--- screen");
			Assert.Contains("[UI_Container/Canvas/Popup_LowPRSS] (On)", screens[1]);
			Assert.DoesNotContain("LevelSelect_SummerSlam", screens[1]);
			Assert.Contains("nameText = \"ROOKIE CUP\"", screens[2]);
			Assert.Contains("progressBar fill 0.00", screens[2]);
			Assert.Contains("Stage0 (button) (Open_Idle)\n", screens[3]);
			Assert.Contains("Stage1 (button, disabled)", screens[3]);
			// Stage1 is disabled, so its press is reported as missing, and the following Stage0
			// press opens StageInfo.
			Assert.Contains("no shown button named Stage1", output);
			Assert.Contains("titleText = \"MATCH 1\"", screens[4]);
			Assert.Contains("opponentName = \"RONNY ROOKIE\"", screens[4]);
			Assert.Contains("opponentPR = \"30\"", screens[4]);
			Assert.Contains("playerPR = \"60\"", screens[4]);
			Assert.Contains("rewardCoins = \"50 Coins\"", screens[4]);
			Assert.Contains("rewardItem = \"100%\"", screens[4]);
			Assert.Contains("[UI_Container/Canvas/StageSelect] (On)", screens[5]);
			Assert.DoesNotContain("Canvas/StageInfo]", screens[5]);
			Assert.Contains("Event Started {Court=Court_BouncyStadium, Series=0, Event Number=0", output);
			Assert.Contains("[UI_Container/Canvas/HUD]", screens[6]);

			// PR 360 from the best character, racket and hat bought with cheat coins.
			string buy = "press Shop; scroll UI_Container/Canvas_CharSelect/CharacterSelect/Carousel 1; wait 1; press Buy; press RacketsTab; scroll UI_Container/Canvas_CharSelect/CharacterSelect/Carousel 0.99; wait 1; press Buy; "
				+ "press HatsTab; scroll UI_Container/Canvas_CharSelect/CharacterSelect/Carousel 0.98; wait 1; press Buy; press Back; wait 1";
			output = host.Run("press Play; " + string.Concat(System.Linq.Enumerable.Repeat("tap I; ", 13)) + buy + "; press SummerSlam; show; press Series0; show; press Stage0; show; press Play; wait 8; "
				+ "tap C; wait 6; press Next; wait 4; press Continue; wait 5; press Continue; wait 2; show; prefs Wimbledon_series_event_unlocked Wimbledon_current_event series_event_unlocked current_event");
			// Screens in this second run: 1 SummerSlam's level select, 2 its stage select, 3
			// StageInfo with the bought PR, 4 the stage select after the win.
			screens = output.Split("--- screen");
			Assert.Contains("[UI_Container/Canvas/LevelSelect_SummerSlam] (On)", screens[1]);
			Assert.Contains("[UI_Container/Canvas/StageSelect_SummerSlam] (On)", screens[2]);
			Assert.Contains("Stage1 (button, disabled)", screens[2]);
			Assert.Contains("playerPR = \"360\"", screens[3]);
			Assert.Contains("expText = \"400 XP\"", screens[3]);
			Assert.Contains("[UI_Container/Canvas/StageSelect_SummerSlam] (On)", screens[4]);
			Assert.Contains("Stage1 (button) (Open_Idle)\n", screens[4]);
			Assert.Equal("1", HostSession.Pref(output, "Wimbledon_series_event_unlocked"));
			Assert.Equal("1", HostSession.Pref(output, "Wimbledon_current_event"));
			// The SummerSlam win writes only the Wimbledon_-prefixed keys; the Challenge key stays
			// unset.
			Assert.Equal("(unset)", HostSession.Pref(output, "series_event_unlocked"));
		}
	}

	[Fact]
	public void WinningTheLastEventOfASeriesPlaysTheNextSeriesUnlockIntoItsOpenState()
	{
		using (HostSession host = new HostSession())
		{
			// Seeds the session's prefs file with event 4 of series 0 unlocked and current; the
			// in-process test shows that completing event 4 is what opens series 1.
			File.WriteAllText(host.PrefsFile, "{\"series_event_unlocked\":4,\"current_event\":4}");
			string output = host.Run("tap T; press Play; press Challenge; press Series0; press Stage4; press Play; wait 8; tap C; wait 6; "
				+ "press Next; wait 4; press Continue; wait 5; press Continue; wait 0.5; show; wait 2; show");
			string[] screens = output.Split("--- screen");
			// The first show, 0.5 s after leaving, catches Series1 still in its Unlock state; 2 s
			// later it rests in Open_Idle.
			Assert.Contains("Series1 (button) (Unlock)", screens[1]);
			Assert.Contains("Series1 (button) (Open_Idle)", screens[2]);
		}
	}

	[Fact]
	public void StageSelectShowsPRLockedEventsAndStageInfoRefusesThemWithoutEnoughPR()
	{
		using (HostSession host = new HostSession())
		{
			string output = host.Run("tap T; press Play; tap A; press Challenge; press Series2; show; press Stage0; press Play; show");
			string[] screens = output.Split("--- screen");
			// The slice from Stage0 up to Stage1 limits the PR-lock check to the first stage's
			// entry of Series2.
			Assert.Contains("lockedNodePR", screens[1].Substring(screens[1].IndexOf("Stage0"), screens[1].IndexOf("Stage1") - screens[1].IndexOf("Stage0")));
			Assert.Contains("headerText = \"Not Enough PR\"", screens[2]);
			Assert.Contains("[UI_Container/Canvas/StageInfo] (On)", screens[2]);
			// A refused stage must not start a match, so no start event may appear anywhere in the
			// output.
			Assert.DoesNotContain("Event Started", output);
		}
	}

	[Fact]
	public void J12_EarlySeries0WinsStartTheOfferThenOpenTheStorePageThenLeadToEndless()
	{
		using (HostSession host = new HostSession())
		{
			// Replays the first test's journey to get back to the stage select with Stage1 open;
			// each WinStage then wins the next stage and returns the screen that follows.
			host.Send(FirstMatch + "; press ClaimPrize; wait 1; press OK; press OK; wait 1; press Back; wait 4; press Continue; wait 5; press Continue; wait 2");
			string screen = WinStage(host, "Stage1");
			Assert.Contains("[UI_Container/Canvas/PopUp_FPP] (On)", screen);
			Assert.Contains("[UI_Container/Canvas/StageSelect] (On)", screen);
			host.Send("press Exit");
			screen = WinStage(host, "Stage2");
			Assert.Contains("Tutorials/rateUs] (On)", screen);
			screen = host.Send("press Rate");
			Assert.Contains("[Application] OpenURL market://details?id=", screen);
			Assert.DoesNotContain("rateUs", screen);
			screen = WinStage(host, "Stage3");
			Assert.Contains("Tutorials/endlessOpponent] (On)", screen);
			screen = host.Send("press OK");
			Assert.Contains("Tutorials/endlessButton] (On)", screen);
			screen = host.Send("press OK; wait 1");
			Assert.Contains("[UI_Container/Canvas/StageInfo_Endless] (On)", screen);
			Assert.DoesNotContain("Canvas/StageSelect]", screen);
			host.End();
			string prefs = host.Run("prefs fpp_active show_tutorial_popup show_tutorial_endless series_event_unlocked");
			Assert.Equal("1", HostSession.Pref(prefs, "fpp_active"));
			Assert.Equal("0", HostSession.Pref(prefs, "show_tutorial_popup"));
			Assert.Equal("0", HostSession.Pref(prefs, "show_tutorial_endless"));
			// Stages 0 to 3 have been won, so the unlocked index is 4, one past the last win.
			Assert.Equal("4", HostSession.Pref(prefs, "series_event_unlocked"));
		}
	}

	// ------------------------------------------------------------------ in-process: the game's own rules

	internal static GameData LoadGameData()
	{
		// PlayerPrefs is static, so clearing it makes each in-process test start as a new player
		// whatever test ran before.
		PlayerPrefs.DeleteAll();
		GameObject go = new GameObject("GameData");
		// In Unity, Awake runs inside AddComponent on an active object; keeping the object
		// inactive until the CSV fields are set and the exp curve is added lets startup see all of
		// them.
		go.SetActive(false);
		GameData data = go.AddComponent<GameData>();
		data.gameDataCSV = Data("GameData.csv");
		data.sfxCSV = Data("SFX.csv");
		data.challengeModeCSV = Data("Challenge.csv");
		data.summerSlamCSV = Data("SummerSlam.csv");
		go.AddComponent<GameData_ExpCurve>();
		go.SetActive(true);
		return data;
	}

	static TextAsset Data(string file)
	{
		// The CSVs are read from a Data folder next to the test assembly.
		return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file)));
	}

	[Fact]
	public void CompletingTheUnlockedEventOpensTheNextAndTheLastEventOpensTheNextSeries()
	{
		LoadGameData();
		Assert.True(GameData.IsEventUnlocked(0, 0));
		Assert.False(GameData.IsEventUnlocked(0, 1));
		// CompleteEvent returns true only when the completion opens a new series: event 0 opens
		// event 1 but returns false.
		Assert.False(GameData.CompleteEvent(GameData.GetEvent(0, 0)));
		Assert.True(GameData.IsEventCompleted(0, 0));
		Assert.True(GameData.IsEventUnlocked(0, 1));
		// Completing event 0 again returns false and does not move the unlock past event 1.
		Assert.False(GameData.CompleteEvent(GameData.GetEvent(0, 0)));
		Assert.False(GameData.IsEventUnlocked(0, 2));
		for (int i = 1; i < 4; ++i) GameData.CompleteEvent(GameData.GetEvent(0, i));
		Assert.False(GameData.IsEventUnlocked(1, 0));
		// Event 4 is the last of series 0, so completing it opens series 1 at event 0 and makes
		// that the current event.
		Assert.True(GameData.CompleteEvent(GameData.GetEvent(0, 4)));
		Assert.True(GameData.IsEventCompleted(0, 4));
		Assert.True(GameData.IsEventUnlocked(1, 0));
		Assert.False(GameData.IsEventUnlocked(1, 1));
		Assert.Equal(1, GameData.GetCurrentEvent().seriesNumber);
		Assert.Equal(0, GameData.GetCurrentEvent().eventNumber);
		Assert.False(GameData.CompleteEvent(GameData.GetEvent(0, 4)));
		Assert.Equal(1, PlayerPrefs.GetInt("series_unlocked"));
		// Completing Challenge events leaves the Wimbledon_-prefixed SummerSlam key at its
		// default.
		Assert.Equal(0, PlayerPrefs.GetInt("Wimbledon_series_event_unlocked"));
	}

	[Fact]
	public void ExpCurveTopsOutAtTheLastLevelAndExpStopsAtMaxExp()
	{
		GameData data = LoadGameData();
		for (int quality = 0; quality < 3; ++quality)
		{
			int max = GameData_ExpCurve.MaxExp(quality);
			// Levels count from 0: MaxExp and anything above it give the top level, MaxLevel - 1,
			// while one point less falls one level lower.
			Assert.Equal(GameData_ExpCurve.MaxLevel(quality) - 1, GameData_ExpCurve.CalculateLevel(max, quality));
			Assert.Equal(GameData_ExpCurve.MaxLevel(quality) - 1, GameData_ExpCurve.CalculateLevel(max + 1000, quality));
			Assert.Equal(GameData_ExpCurve.MaxLevel(quality) - 2, GameData_ExpCurve.CalculateLevel(max - 1, quality));
		}
		GameData.CharacterData rookie = data.characters["Rookie"];
		// Adding far more than the curve allows caps Rookie's total at MaxExp(0), the curve this
		// assertion expects for Rookie.
		GameData.AddExpPoints(rookie, 100000);
		Assert.Equal(GameData_ExpCurve.MaxExp(0), GameData.GetExpPoints(rookie));
	}

	[Fact]
	public void ExpBarReachingMaxExpAtItsEndCompletesOnce()
	{
		LoadGameData();
		GameObject go = new GameObject("ExpBar");
		LevelUp_ProgressBar bar = go.AddComponent<LevelUp_ProgressBar>();
		bar.fillImage = go.AddComponent<Image>();
		bar.barText = new GameObject("barText").AddComponent<Text>();
		bar.lvlText = new GameObject("lvlText").AddComponent<Text>();
		int completed = 0;
		int max = GameData_ExpCurve.MaxExp(0);
		// The bar animates from 150 below the maximum up to it, and the callback must fire exactly
		// once even though the bar ends at the top.
		bar.Trigger(() => ++completed, max - 150, max, 0);
		// 300 steps give the bar about 5 s at the stub's 1/60 s per frame.
		for (int i = 0; i < 300; ++i) Engine.Step();
		Assert.Equal(1, completed);
		// At the maximum the bar shows MAX instead of a count.
		Assert.Equal("MAX", bar.barText.text);
	}
}
