// J4-J9: playing a match by typed input.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Most tests drive a live host through Send, which stays up between calls, and through
/// MatchPlayer.PlayUntil. AShippedBuildIgnoresTheCheatKeys works in this process instead.
/// </summary>
public class MatchTests
{
	[Fact]
	public void J4_AMatchPlayedByTypedInputEndsAtSixByTwoAndTheResultsFollow()
	{
		using (HostSession host = new HostSession())
		{
			// The last wait is cut from 8 s to 3 s, so the printed screen is still the VS screen.
			string vs = host.Send(MatchPlayer.ToFirstEvent.Replace("wait 8", "wait 3"));
			Assert.Contains("[UI_Container/Canvas/VS] (On)", vs);
			Assert.Contains("opponentName = \"RONNY ROOKIE\"", vs);
			// Up to 6000 steps of 0.1 s with no goal. The player only moves toward the return
			// circles shown on screen.
			string results = MatchPlayer.PlayUntil(host, s => s.Contains("Canvas/Results]"), 6000);
			Assert.NotNull(results);
			// The scores are read from the win or the lose fields, whichever matches the result.
			bool won = results.Contains("[UI_Container/Canvas/Results] (Win)");
			string side = won ? "win" : "lose";
			int player = int.Parse(Regex.Match(results, side + "PlayerScore = \"(\\d+)\"").Groups[1].Value);
			int opponent = int.Parse(Regex.Match(results, side + "OpponentScore = \"(\\d+)\"").Groups[1].Value);
			// The winner needs at least 6 and a lead of at least 2. A 6-4 result passes; a 6-5
			// result fails.
			Assert.True(won ? player >= 6 && player - opponent >= 2 : opponent >= 6 && opponent - player >= 2, results);
			// End closes input so the prefs are saved. The Run that follows is a later launch on
			// the same file.
			host.End();
			string prefs = host.Run("prefs series_event_unlocked current_event");
			// Both prefs read (unset) or 0 after a loss, so the next event opens only on a win.
			Assert.Equal(won ? "1" : "(unset)", HostSession.Pref(prefs, "series_event_unlocked"));
			Assert.Equal(won ? "1" : "0", HostSession.Pref(prefs, "current_event"));
		}
	}

	[Fact]
	public void MovingToTheNetGoesAtTheCharactersSpeed()
	{
		using (HostSession host = new HostSession())
		{
			// With no tap T, this route gets the first-match tutorials, as J7 shows. The presses
			// and holds clear the side-to-side steps before the move to the net.
			host.Send("press Play; wait 6.5; press OK; hold Left; wait 2; release Left; hold Right; wait 3; release Right");
			float before = PlayerZ(host.Send("press OK"));
			// Over one second, the fall in z is the speed in m/s. The assertion below allows 0.5
			// either side of 6.
			float after = PlayerZ(host.Send("tap Up; wait 1"));
			// Ronny Rookie runs 5.9 m/s (power 6 between 5 and 20 m/s), his net multiplier is 1.
			Assert.InRange(before - after, 5.5f, 6.5f);
		}
	}

	/// <summary>
	/// Reads the z of the first "player (x, z)" on the screen. float.Parse throws if no such line
	/// is printed.
	/// </summary>
	static float PlayerZ(string screen)
	{
		return float.Parse(Regex.Match(screen, @"player \([-\d.]+, ([-\d.]+)\)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void J5_CourtItemsSpawnAndAreCollectedByWalkingOverThem()
	{
		using (HostSession host = new HostSession())
		{
			host.Send(MatchPlayer.ToFirstEvent);
			// The goal steers toward the first coin shown. The run stops once the coin count
			// starts with a digit from 1 to 9.
			string coin = MatchPlayer.PlayUntil(host, s => Regex.IsMatch(s, "coins [1-9]"), 8000, s => MatchPlayer.ItemOf(s, "Coin"));
			Assert.NotNull(coin);
			Assert.Matches("text = \"\\+(10|20)\"", coin);
			// The clear sound plays once as the collected coin fades out, not every frame of the fade.
			Assert.Contains("Pickup_Clear", coin);
			// The next 30 frames are searched as well, so a repeat anywhere in the fade fails the
			// test.
			Assert.DoesNotContain("Pickup_Clear x", coin + host.Send("frames 30"));
			// The two leading spaces match the indented effect lines that the screen lists while a
			// power-up is active.
			string powerUp = MatchPlayer.PlayUntil(host, s => s.Contains("  chargeSpeed") || s.Contains("  movementSpeed"), 8000, s => MatchPlayer.ItemOf(s, "Multiplier"));
			Assert.NotNull(powerUp);
			// Within 300 steps (30 s of play), both effects have to wear off.
			Assert.NotNull(MatchPlayer.PlayUntil(host, s => !s.Contains("  chargeSpeed") && !s.Contains("  movementSpeed"), 300));
		}
	}

	[Fact]
	public void J6_FivePowerShotsInARowStartHyperMode()
	{
		using (HostSession host = new HostSession())
		{
			host.Send(MatchPlayer.ToFirstEvent);
			// There is no goal here, so the player charges only inside the return circles it is
			// led to.
			string hyper = MatchPlayer.PlayUntil(host, s => s.Contains("  hyperMode"), 8000);
			Assert.NotNull(hyper);
			Assert.Contains("Pickup_Charge_Start", hyper);
		}
	}

	[Fact]
	public void J7_FirstMatchTutorialsPauseTheMatchUntilOkay()
	{
		using (HostSession host = new HostSession())
		{
			Assert.Contains("Tutorials/movementLR] (On)", host.Send("press Play; wait 6.5"));
			// After the player holds Left, the next prompt asks for a move to the right and shows
			// only the right arrow.
			string right = host.Send("press OK; hold Left; wait 2; release Left");
			Assert.Contains("Text = \"Move Right\"", right);
			Assert.Contains("  rightArrow", right);
			Assert.DoesNotContain("  leftArrow", right);
			Assert.Contains("Tutorials/movementUD] (On)", host.Send("hold Right; wait 3; release Right"));
			Assert.Contains("Text = \"Move Down\"", host.Send("press OK; tap Up; wait 2"));
			Assert.Contains("Tutorials/servingTapAndHold] (On)", host.Send("tap Down; wait 2"));
			Assert.Contains("Tutorials/servingPowerServe] (On)", host.Send("press OK"));
			// The hold of 0.9 s is the same serve that MatchPlayer uses when it sees the ball held
			// over the player.
			host.Send("press OK; wait 1.2; hold Left; wait 0.9; release Left");
			string popup = MatchPlayer.PlayUntil(host, s => s.Contains("Tutorials/chargingTapAndHold] (On)"), 3000);
			Assert.NotNull(popup);
			Assert.Contains("(paused)", popup);
			// Two seconds of waiting do not lift the pause; only OK does.
			Assert.Contains("(paused)", host.Send("wait 2"));
			Assert.DoesNotContain("(paused)", host.Send("press OK; wait 1"));
		}
	}

	[Fact]
	public void APowerUpTutorialUnpausesTheMatchWhenDismissed()
	{
		using (HostSession host = new HostSession())
		{
			// These prefs clear first play and the first two challenge tutorials, so the power-up
			// tutorial can be the next one shown.
			System.IO.File.WriteAllText(host.PrefsFile, "{\"first_play\":0,\"show_tutorial_challenge_match_1\":0,\"show_tutorial_challenge_match_2\":0}");
			// The route drops the opening tap T.
			host.Send(MatchPlayer.ToFirstEvent.Replace("tap T; ", ""));
			string tutorial = MatchPlayer.PlayUntil(host, s => s.Contains("Tutorials/powerup"), 8000, s => MatchPlayer.ItemOf(s, "Multiplier"));
			Assert.NotNull(tutorial);
			Assert.Contains("(paused)", tutorial);
			Assert.DoesNotContain("(paused)", host.Send("press OK; wait 1"));
		}
	}

	[Fact]
	public void J8_PauseFreezesTheMatchAndItsButtonsLeadOn()
	{
		using (HostSession host = new HostSession())
		{
			host.Send(MatchPlayer.ToFirstEvent);
			string paused = host.Send("press PauseButton");
			Assert.Contains("[UI_Container/Canvas/PauseMenu]", paused);
			Assert.Contains("(paused)", paused);
			// Input while paused changes nothing; the screen still shows (paused).
			Assert.Contains("(paused)", host.Send("hold Left; wait 2; release Left"));
			string resumed = host.Send("press Resume");
			Assert.DoesNotContain("PauseMenu", resumed);
			Assert.DoesNotContain("(paused)", resumed);
			// A serve, 3 s of play, then Restart: this leads back to the VS screen without the
			// pause.
			string restarted = host.Send("hold Left; wait 0.9; release Left; wait 3; press PauseButton; press Restart");
			Assert.Contains("[UI_Container/Canvas/VS] (On)", restarted);
			Assert.DoesNotContain("(paused)", restarted);
			host.Send("wait 7; hold Left; wait 0.9; release Left; wait 0.7");
			// Sending the app to the background pauses the match. Coming back shows the pause menu
			// rather than resuming.
			Assert.Contains("(paused)", host.Send("background"));
			Assert.Contains("[UI_Container/Canvas/PauseMenu]", host.Send("foreground"));
			string exited = host.Send("press Exit; wait 1");
			Assert.Contains("[UI_Container/Canvas/StageSelect]", exited);
			// No court line is printed, so the match is gone.
			Assert.DoesNotContain("court:", exited);
		}
	}

	[Fact]
	public void LeavingAMatchMidwayDoesNotCountTheLastWin()
	{
		using (HostSession host = new HostSession())
		{
			// The first stage is won with tap C, and Results_Screen.ExitPressed is called directly
			// instead of through a button.
			host.Send(MatchPlayer.ToFirstEvent + "; tap C; wait 5; call Results_Screen.ExitPressed; wait 1");
			// A second stage is left through the pause menu. The stage select must not show
			// PopUp_FPP.
			string exited = host.Send("press Stage1; press Play; wait 8; press PauseButton; press Exit; wait 1");
			Assert.Contains("[UI_Container/Canvas/StageSelect]", exited);
			Assert.DoesNotContain("PopUp_FPP", exited);
		}
	}

	[Fact]
	public void J9_CheatKeysAndTheDeviceDebugMenu()
	{
		using (HostSession host = new HostSession())
		{
			// Each Run is a new launch on the same prefs file, so unlocks carry from one Run to
			// the next.
			string won = host.Run(MatchPlayer.ToFirstEvent + "; tap C; wait 3; show; prefs series_event_unlocked");
			Assert.Contains("[UI_Container/Canvas/Results] (Win)", won);
			Assert.Equal("1", HostSession.Pref(won, "series_event_unlocked"));
			string keys = host.Run("tap I; prefs coins; tap Shift I; prefs coins; tap A; prefs character_unlocked_Blaze series_unlocked; tap R; prefs character_unlocked_Blaze coins first_play");
			Assert.Matches("pref coins = 1000[\\s\\S]*pref coins = 0", keys);
			Assert.Matches("pref character_unlocked_Blaze = 1\\s+pref series_unlocked = 10000", keys);
			// After R, all three keys read (unset), first_play included.
			Assert.Matches("pref character_unlocked_Blaze = \\(unset\\)\\s+pref coins = \\(unset\\)\\s+pref first_play = \\(unset\\)", keys);
			// The route begins with tap T again, because R cleared first_play.
			string lost = host.Run("tap T; press Play; press Challenge; press Series0; press Stage0; press Play; wait 8; tap Shift C; wait 3; show");
			Assert.Contains("[UI_Container/Canvas/Results] (Lose)", lost);
			// The debug menu opens with a tap of the top-centre strip; its first button adds 1000 coins.
			string menu = host.Run("click 523 585; click 100 559; prefs coins");
			Assert.Equal("1000", HostSession.Pref(menu, "coins"));
		}
	}

	[Fact]
	public void AShippedBuildIgnoresTheCheatKeys()
	{
		// This test runs in this process, on the game data that AfterMatchTests loads.
		AfterMatchTests.LoadGameData();
		PlayerPrefs.SetInt("coins", 5);
		// isDebugBuild is restored in finally, so the cheat keys stay live for every other test in
		// this process.
		UnityEngine.Debug.isDebugBuild = false;
		try
		{
			foreach (KeyCode key in new[] { KeyCode.A, KeyCode.R })
			{
				// Each press and each release gets its own engine step, so the game sees the key
				// go down and come up.
				Engine.Step(() => Input.PressKey(key));
				Engine.Step(() => Input.ReleaseKey(key));
			}
		}
		finally
		{
			UnityEngine.Debug.isDebugBuild = true;
		}
		// GetInt gives 0 for an unset key. The check therefore holds whether A set nothing or the
		// key was never written.
		Assert.Equal(0, PlayerPrefs.GetInt("series_unlocked"));
		// Coins stay at 5, so R cleared nothing.
		Assert.Equal(5, PlayerPrefs.GetInt("coins"));
	}

	[Fact]
	public void AHeldScreenHalfServesAndAnUpwardSwipeGoesToTheNet()
	{
		using (HostSession host = new HostSession())
		{
			host.Send(MatchPlayer.ToFirstEvent);
			// A touch held for 0.9 s serves, the same length as the Left hold used elsewhere.
			string served = host.Send("touch down 1 200 200; wait 0.9; touch up 1; wait 0.7");
			Assert.Contains("Char_Rookie_Serve", served);
			float before = PlayerZ(served);
			// A swipe from y 200 to 350 has to move the player more than 4 m toward the net within
			// 1 s.
			float after = PlayerZ(host.Send("touch down 2 200 200; touch move 2 200 350; touch up 2; wait 1"));
			Assert.True(before - after > 4f, before + " -> " + after);
		}
	}
}
