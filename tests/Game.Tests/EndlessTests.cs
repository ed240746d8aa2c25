// J18: the endless ladder; and the retry rules it rests on (coin cost, video limit).
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each test runs a fresh host on its own prefs file until input ends. It then slices the printed
/// output at the "&gt; command" echoes and the "--- screen" headers.
/// </summary>
public class EndlessTests
{
	const string Open = "tap T; press Play; press Endless; ";
	/// <summary>
	/// Shift C ends the match as a loss, as J9 shows. The rest of the script waits and continues on
	/// to the retry choice.
	/// </summary>
	const string Lose = "wait 8; tap Shift C; wait 3; press ContinueEndless; wait 2; ";

	[Fact]
	public void J18_LadderOpensAWinAdvancesItAndCharacterChangeComesBack()
	{
		using (HostSession host = new HostSession())
		{
			string output = host.Run(Open + "show; prefs endless_mode; press Play; wait 8; tap C; wait 6; press Next; wait 6; press Continue; wait 2; show; prefs endless_mode af_dies; "
				+ "press ChangeCharacter; scroll UI_Container/Canvas_CharSelect/CharacterSelect/Carousel 0.125; frames 30; press Back; show");
			// This is everything before the first prefs echo, which is the ladder screen from the
			// first show.
			string ladder = output.Substring(0, output.IndexOf("> prefs endless_mode"));
			Assert.Equal(5, Regex.Matches(ladder, "LadderEntry").Count);
			Assert.Contains("Ladder scrolled to (0.0, 0.0)", ladder);
			Assert.Contains("prNumber = \"100\"", ladder);
			Assert.Contains("rewardHolder_CoinText = \"100\"", ladder);
			Assert.Contains("Play (button)", ladder);
			// Pref returns the first match in the text it is given. On the whole output, that is
			// the value printed before the win.
			Assert.Equal("0", HostSession.Pref(output, "endless_mode"));

			string after = output.Substring(output.IndexOf("> press Continue"));
			Assert.Contains("Endless Mode {Advanced=2}", after);
			Assert.Equal("1", HostSession.Pref(after, "endless_mode"));
			Assert.Equal("(unset)", HostSession.Pref(after, "af_dies"));
			// This is the ladder shown after the win, cut off before its own prefs line.
			string won = after.Substring(0, after.IndexOf("> prefs"));
			Assert.Equal(6, Regex.Matches(won, "LadderEntry").Count);
			Assert.Contains("Ladder scrolled to (0.0, 0.2)", won);
			// The new sixth stage draws from its own rarity range (rare only), not stage 1's.
			Assert.Matches("^(Cora Comet|Finn Frost)$", Regex.Match(won, "characterName = \"([^\"]*)\"").Groups[1].Value);

			string back = HostSession.LastScreen(output);
			Assert.Contains("[UI_Container/Canvas/StageInfo_Endless]", back);
			Assert.Contains("\n  characterName = \"Sunny Sands\"", back);
		}
	}

	[Fact]
	public void CoinRetryTakesTheCostShownDoublesItAndOpensTheCoinStoreWhenShort()
	{
		using (HostSession host = new HostSession())
		{
			// The file is written before the host starts. The first retry at 100 is then
			// affordable and leaves exactly 0.
			File.WriteAllText(host.PrefsFile, "{\"coins\":100}");
			string output = host.Run(Open + "press Play; " + Lose + "show; press Retry; prefs coins; " + Lose + "show; press Retry; show; tap I; press Retry; prefs coins");
			// screens[0] is the output before the first show. Each later piece runs from one show
			// to the next, so it also holds the prefs printed after its screen.
			string[] screens = output.Split("--- screen");
			Assert.Contains("Cost = \"100\"", screens[1]);
			Assert.Contains("Retry (button)", screens[1]);
			Assert.Contains("Exit (button)", screens[1]);
			Assert.DoesNotContain("Play (button)", screens[1]);
			Assert.Equal("0", HostSession.Pref(screens[1], "coins"));
			Assert.Contains("Cost = \"200\"", screens[2]);
			Assert.Contains("[UI_Container/Canvas_CharSelect/CoinStore] (On)", screens[3]);
			Assert.Equal("800", HostSession.Pref(screens[3], "coins"));
		}
	}

	[Fact]
	public void VideoRetryIsOfferedTwicePerRunAndExitEndsTheRun()
	{
		using (HostSession host = new HostSession())
		{
			string output = host.Run(Open + "press Play; " + Lose + "show; press WatchVideo; " + Lose + "press WatchVideo; " + Lose + "show; press Exit; prefs endless_mode; show");
			Assert.Equal(2, Regex.Matches(output, "rewarded video shown to its end").Count);
			string first = output.Substring(0, output.IndexOf("> press WatchVideo"));
			Assert.Contains("WatchVideo (button)", first);
			string third = output.Substring(output.LastIndexOf("> press WatchVideo"));
			// Keeps the span from the screen after the last WatchVideo up to the Exit echo, which
			// is the retry choice after the third loss.
			third = third.Substring(third.IndexOf("--- screen"), third.IndexOf("> press Exit") - third.IndexOf("--- screen"));
			Assert.Contains("Retry (button)", third);
			// After two videos in this run, the third loss offers only the coin retry.
			Assert.DoesNotContain("WatchVideo", third);
			// After Exit the value is -1. In J18 it was 0 before any win and 1 after one.
			Assert.Equal("-1", HostSession.Pref(output, "endless_mode"));
			Assert.Contains("[UI_Container/Canvas/ModeSelect] (On)", HostSession.LastScreen(output));
		}
	}
}
