// J4-J9: playing a match by typed input.
using System.Text.RegularExpressions;
using Xunit;

public class MatchTests
{
	[Fact]
	public void J4_AMatchPlayedByTypedInputEndsAtSixByTwoAndTheResultsFollow()
	{
		using (HostSession host = new HostSession())
		{
			string vs = host.Send(MatchPlayer.ToFirstEvent.Replace("wait 7", "wait 2"));
			Assert.Contains("[UI_Container/Canvas/VS] (On)", vs);
			Assert.Contains("opponentName = \"RONNY ROOKIE\"", vs);
			string results = MatchPlayer.PlayUntil(host, s => s.Contains("Canvas/Results]"), 6000);
			Assert.NotNull(results);
			bool won = results.Contains("[UI_Container/Canvas/Results] (Win)");
			string side = won ? "win" : "lose";
			int player = int.Parse(Regex.Match(results, side + "PlayerScore = \"(\\d+)\"").Groups[1].Value);
			int opponent = int.Parse(Regex.Match(results, side + "OpponentScore = \"(\\d+)\"").Groups[1].Value);
			Assert.True(won ? player >= 6 && player - opponent >= 2 : opponent >= 6 && opponent - player >= 2, results);
			host.End();
			string prefs = host.Run("prefs series_event_unlocked current_event");
			Assert.Equal(won ? "1" : "0", HostSession.Pref(prefs, "series_event_unlocked"));
			Assert.Equal(won ? "1" : "0", HostSession.Pref(prefs, "current_event"));
		}
	}
}
