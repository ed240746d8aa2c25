// J1-J3: the start, tap to play, mode select; and the exp curve the levels rest on.
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void J1_StartShowsTitleWithDataLoadedAndServicesStarted()
	{
		using (HostSession host = new HostSession())
		{
			// Preferences are printed for the listed keys and then the screen is dumped. Pip comes
			// back "1" but Duke comes back "(unset)", so the unlocks are not all set.
			string output = host.Run("prefs character_unlocked_Rookie character_unlocked_Pip character_unlocked_Duke racket_unlocked_Wooden hat_unlocked_Cap iap_Coin_800; show");
			Assert.Equal("1", HostSession.Pref(output, "character_unlocked_Pip"));
			Assert.Equal("(unset)", HostSession.Pref(output, "character_unlocked_Duke"));
			Assert.Equal("1", HostSession.Pref(output, "racket_unlocked_Wooden"));
			Assert.Equal("1", HostSession.Pref(output, "hat_unlocked_Cap"));
			Assert.Equal("0.99", HostSession.Pref(output, "iap_Coin_800"));
			// These log lines show the start-up services ran; the Google Play Games sign-in is
			// logged as returning False.
			Assert.Contains("[tenjin] Connect", output);
			Assert.Contains("Google Play Games Authenticate: False", output);
			Assert.Contains("[facebook] app activation", output);
			// Only the last screen dump is checked, so these assertions apply to what the title
			// finally shows.
			string screen = HostSession.LastScreen(output);
			Assert.Contains("[UI_Container/Canvas/MainMenu]", screen);
			Assert.Contains("\"TAP TO PLAY\"", screen);
			Assert.Contains("Music_Main", screen);
			Assert.DoesNotContain("[error]", output);
		}
	}

	[Fact]
	public void TheGameDataReadsItsDecimalsAlikeWhereTheDeviceWritesADecimalComma()
	{
		// Keep the running culture so the finally block can restore it and later tests are not
		// parsed under German rules.
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// German formatting writes decimals with a comma, so any culture-dependent parse of the
		// game data would misread or reject values such as 1.05.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			// Passes only if the data is parsed the same way under any culture: the value must
			// come out as 1.05.
			Assert.Equal(1.05f, AfterMatchTests.LoadGameData().characters["Duke"].playerNetMovementSpeedMultiplier);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void J2_FirstPlayGoesToTheFirstMatchAndLaterPlaysToModeSelect()
	{
		using (HostSession host = new HostSession())
		{
			// On the first press, play goes straight into series 0, event 0. The wait of 6 lets
			// the match load before the screen is shown, and first_play is then expected to read
			// "0".
			string first = host.Run("press Play; wait 6; show; prefs current_series current_event first_play");
			Assert.Contains("Event Started {Court=Court_BouncyStadium, Series=0, Event Number=0", first);
			string screen = HostSession.LastScreen(first);
			Assert.Contains("[UI_Container/Canvas/HUD]", screen);
			Assert.Contains("Tutorials/movementLR", screen);
			Assert.Equal("0", HostSession.Pref(first, "first_play"));

			// The same host keeps its preferences, so this second press goes to ModeSelect rather
			// than to a match.
			string later = host.Run("press Play; show");
			screen = HostSession.LastScreen(later);
			Assert.Contains("[UI_Container/Canvas/ModeSelect]", screen);
			Assert.DoesNotContain("Canvas/MainMenu]", screen);
			Assert.DoesNotContain("HUD", screen);
		}
	}

	[Fact]
	public void J3_ModeSelectShowsBadgesFromTheDataAndTheSelectedCharacter()
	{
		using (HostSession host = new HostSession())
		{
			// This first press uses up the first-play path, so the next press reaches mode select.
			host.Run("press Play");
			string output = host.Run("press Play; show; tap I; show");
			// Output is cut at the tap command, so these checks cover only the screen shown before
			// it.
			string before = output.Substring(0, output.IndexOf("> tap I"));
			Assert.Contains("endlessModeLocked", before);
			Assert.DoesNotContain("canAffordBitboxNotification", before);
			Assert.Contains("Character_Rookie(Clone)", before);
			string after = HostSession.LastScreen(output);
			// Once the tap has run, the screen shows the affordable notification and a coin text
			// of 1000.
			Assert.Contains("canAffordBitboxNotification", after);
			Assert.Contains("coinText = \"1000\"", after);
		}
	}

	[Fact]
	public void ExpCurveGivesLevelsFromExpAndCapsAtMaxExp()
	{
		// The component is created to read its expPointsRequired table, while CalculateLevel and
		// MaxExp are called statically.
		GameData_ExpCurve curve = new GameObject("curve").AddComponent<GameData_ExpCurve>();
		Assert.Equal(0, GameData_ExpCurve.CalculateLevel(0, 0));
		// With 150 exp required for level 1, 149 exp gives level 0 and 150 gives level 1.
		Assert.Equal(0, GameData_ExpCurve.CalculateLevel(curve.expPointsRequired[1] - 1, 0));
		Assert.Equal(1, GameData_ExpCurve.CalculateLevel(curve.expPointsRequired[1], 0));
		Assert.Equal(150, curve.expPointsRequired[1]);
		Assert.True(GameData_ExpCurve.MaxExp(0) < GameData_ExpCurve.MaxExp(2));
	}
}
