// The rules the match rests on, run in this process on the host's scene: the ball's path over the
// net, a failed serve's target, the return circle of a short ball and the charge gauge.
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test reads the one court that BuildOnce makes. Whatever a test leaves behind (the player's
/// serve state, the ball's last path, the charge gauge) is where the next test starts.
/// </summary>
public class BallPathTests
{
	/// <summary>
	/// This runs once, when the class is first used. BuildOnce hands back the court as object, so
	/// each test casts it back to TennisCourt.
	/// </summary>
	static readonly object scene = BuildOnce();

	static object BuildOnce()
	{
		// Swaps in a log sink that drops every message, so building the scene prints nothing into
		// the test run.
		UnityEngine.Debug.sink = s => { };
		// A new file name for each run keeps this process's preferences apart from earlier runs.
		// It also keeps them apart from the tennis-test- files used by the host processes that
		// HostSession starts.
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "tennis-inprocess-" + System.Guid.NewGuid().ToString("N") + ".json");
		Scene.Build();
		// The route is split on "; " and each command is run in turn. This brings the in-process
		// scene into the first match the same way the host route does.
		foreach (string command in MatchPlayer.ToFirstEvent.Split("; ")) Commands.Run(command);
		return TennisCourt.instance;
	}

	[Fact]
	public void ANetHitAfterABounceKeepsThePathTimeGoingForward()
	{
		TennisBall ball = ((TennisCourt)scene).ball;
		ball.GeneratePath(new Vector3(0f, 0.5f, 11f), new Vector3(0f, 0f, 4f), 5f, 0f);
		// The first bounce must come after the first node, and the net hit must come after that
		// bounce. Otherwise the case named by the test never happened.
		Assert.True(ball.hitNetIndex > ball.bounceIndices[0] && ball.bounceIndices[0] > 0);
		// Only the nodes in use are checked. Equal times pass; only a node timed earlier than the
		// node before it fails, and the message names that node.
		for (int i = 1; i < ball.nodesUsed; ++i) Assert.True(ball.nodes[i].time >= ball.nodes[i - 1].time, "node " + i);
	}

	[Fact]
	public void AFailedServeThatIsNoFaultGoesAroundTheServiceBox()
	{
		TennisPlayer player = ((TennisCourt)scene).player;
		player.SetState(TennisPlayer.State.Serve);
		// serve is a private field, so it is reached by reflection. Its own fields and methods are
		// then found through its runtime type.
		object serve = typeof(TennisPlayer).GetField("serve", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
		// A quality of 0.25 gives the failed serve under test. The seed set on the next line makes
		// its random target the same on every run.
		serve.GetType().GetField("serveQuality", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(serve, 0.25f);
		UnityEngine.Random.InitState(0);
		// GetMethod with only a name finds public methods alone, so PerformServe must be public.
		serve.GetType().GetMethod("PerformServe").Invoke(serve, null);
		TennisBall ball = ((TennisCourt)scene).ball;
		Assert.Equal(-1, ball.hitNetIndex);
		Assert.InRange(ball.nodes[ball.bounceIndices[0]].position.z, -7.5f, -3f);
	}

	[Fact]
	public void ABallBouncingPastTheReturnBandPutsTheReturnCircleWhereTheBallIsNearestTheHittingHeight()
	{
		TennisCourt court = (TennisCourt)scene;
		TennisBall ball = court.ball;
		ball.GeneratePath(new Vector3(0f, 1f, -12f), new Vector3(0f, 0f, 15f), 30f, 0f);
		Assert.True(ball.hitNetIndex == -1 && ball.bounceCount >= 2 && ball.nodes[ball.bounceIndices[0]].position.z > court.baseLine + 2f);
		TennisCourtReturnCircle circle = court.player.basePlayer.returnCircles[1];
		circle.CalculateLocation(court.baseLine - 2f, court.baseLine + 2f, 1f, false);
		int best = ball.bounceIndices[0];
		for (int i = best; i < ball.bounceIndices[1]; ++i)
		{
			// The comparison is a strict <, so a tie keeps the earlier node. For example, heights
			// 0.9 and 1.1 are equally near 1, and the first of them stays best.
			if (Mathf.Abs(ball.nodes[i].position.y - 1f) < Mathf.Abs(ball.nodes[best].position.y - 1f)) best = i;
		}
		// The expected z comes from the loop above, not from the circle's code. It is compared to
		// 3 decimal places.
		Assert.Equal(ball.nodes[best].position.z, circle.transform.position.z, 3);
	}

	[Fact]
	public void AChargeStartedWhileTheLastGaugeBreaksKeepsItsGauge()
	{
		GameObject player = ((TennisCourt)scene).player.gameObject;
		ChargeGauge.Show(player, 0.3f);
		// Hide(true) starts the break the test name speaks of. The second Show comes 0.5 s into
		// it, and the wait of 1 s after it lets that break run out before the check.
		ChargeGauge.Hide(true);
		Commands.Run("wait 0.5");
		ChargeGauge.Show(player, 0.3f);
		Commands.Run("wait 1");
		Assert.True(ChargeGauge.instance.meshNode.activeSelf);
		// Hides without breaking, so the shared scene holds no gauge for whichever test runs next.
		ChargeGauge.Hide(false);
	}
}
