// J19-J21: language, settings and quit, and the services (analytics, Tenjin, ads, court light).
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test launches hosts on its own prefs file. The environment and the file's contents set up
/// the case being tested.
/// </summary>
public class SettingsServicesTests
{
	[Fact]
	public void J19_FirstRunFollowsTheSystemLanguageSettingsCyclesItAndItIsKept()
	{
		using (HostSession host = new HostSession())
		{
			// The current values are saved so that finally can restore them. Hosts started later
			// by this process inherit its environment.
			string lang = Environment.GetEnvironmentVariable("LANG"), all = Environment.GetEnvironmentVariable("LC_ALL");
			string first;
			try
			{
				Environment.SetEnvironmentVariable("LANG", "fr_FR.UTF-8");
				Environment.SetEnvironmentVariable("LC_ALL", "fr_FR.UTF-8");
				// The host starts while LANG and LC_ALL are French, so its first run follows that
				// language.
				first = host.Run("show; press SettingsButton; press Language; show; prefs CurrentLanguage");
			}
			finally
			{
				// The values are put back even if Run fails, so later hosts do not start in
				// French.
				Environment.SetEnvironmentVariable("LANG", lang);
				Environment.SetEnvironmentVariable("LC_ALL", all);
			}
			// The title screen from the first show, before settings are opened.
			string french = first.Substring(0, first.IndexOf("> press SettingsButton"));
			Assert.Contains("Label = \"TOUCHER POUR JOUER\"", french);
			string italian = HostSession.LastScreen(first);
			Assert.Contains("Label = \"TOCCA PER GIOCARE\"", italian);
			Assert.Contains("LanguageLabel = \"LINGUA\"", italian);
			Assert.Contains("LanguageValue = \"Italiano\"", italian);
			// After one press of Language, which moved from French to Italian, the saved value is
			// 2.
			Assert.Equal("2", HostSession.Pref(first, "CurrentLanguage"));

			// A second launch with no override still shows Italian, so the saved choice wins over
			// the system language.
			Assert.Contains("Label = \"TOCCA PER GIOCARE\"", HostSession.LastScreen(host.Run("show")));
		}
	}

	[Fact]
	public void J20_PrivacyOpensItsAddressSavedSoundOffMutesAndQuitPopupQuits()
	{
		using (HostSession host = new HostSession())
		{
			// Sound is off in the file before the host starts, which is what puts (muted) on the
			// screen.
			File.WriteAllText(host.PrefsFile, "{\"audio_enabled\":0}");
			string output = host.Run("press SettingsButton; press Privacy; press Back; press Quit; show; press Yes; show");
			Assert.Contains("[Application] OpenURL https://www.veltenorstudios.com/privacy-policy", output);
			string screen = HostSession.LastScreen(output);
			Assert.Contains("[UI_Container/Canvas_CharSelect/Popup_Quit] (On)", screen);
			Assert.Contains("(muted)", screen);
			Assert.Contains("[Application] Quit", output);
			// Only one screen is printed in all, so the show after Yes printed nothing.
			Assert.Single(Regex.Matches(output, "--- screen"));
		}
	}

	[Fact]
	public void J21_ServicesRecordEventsMilestonesCooldownAndVenueLight()
	{
		using (HostSession host = new HostSession())
		{
			// Starting at 9 deaths, one loss makes 10, which triggers the Death_10 event below.
			File.WriteAllText(host.PrefsFile, "{\"af_dies\":9}");
			const string match = "press Stage0; press Play; wait 8; ";
			string output = host.Run("background; foreground; tap T; press Play; press Challenge; press Series0; " + match + "show; tap Shift C; wait 3; show; prefs af_dies; "
				+ "press Restart; wait 7; press PauseButton; press Exit; wait 1; " + match + "press PauseButton; press Exit; wait 1; press CoinButton; press Pack0");
			// There are exactly two connects over the whole run, which begins with a background
			// and foreground round trip.
			Assert.Equal(2, Regex.Matches(output, "\\[tenjin\\] Connect").Count);
			Assert.Contains("Set DPI: ", output);
			Assert.Contains("[analytics] Event Started {Court=Court_BouncyStadium, Series=0, Event Number=0, Opponent=Ronny Rookie}", output);
			Assert.Contains("[analytics] GameCompleted {Court=Court_BouncyStadium, Series=0, Event Number=0, Opponent=Ronny Rookie, Did Player Win=False, Was Endless=False}", output);
			Assert.Contains("[analytics] Shots {Volleys=0, Baseline Shots=0}", output);
			Assert.Contains("[analytics] CoinStore {Button Pressed=IAP - Index:0}", output);
			Assert.Contains("[tenjin] SendEvent Death_10", output);
			Assert.Equal("10", HostSession.Pref(output, "af_dies"));
			// Only one interstitial is shown across the loss, the restart and the two exits. The
			// cooldown reset is printed with 90.
			Assert.Single(Regex.Matches(output, "\\[ads\\] interstitial shown"));
			Assert.Contains("Reseting Cooldown: 90", output);
			string[] screens = output.Split("--- screen");
			// screens[1] is printed in the first match and screens[2] after the forced loss. The
			// light line differs between the two.
			Assert.Contains("light: key (1.00, 1.00, 0.80) x0.80, fog 40-120", screens[1]);
			Assert.Contains("light: key (1.00, 1.00, 1.00) x1.00, fog off", screens[2]);
		}
	}
}
