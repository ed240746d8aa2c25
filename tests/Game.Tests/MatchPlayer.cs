// Plays a match by typed input as a person would from the printed screen: serves with the gauge,
// then holds the arrow key that leads to the shown return circle (holding inside it charges).
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public static class MatchPlayer
{
	static readonly Regex Item = new Regex(@"court item (\w+) at \(([-\d.]+), ([-\d.]+)\)");

	/// <summary>Walks to the first court item shown whose type name contains kind.</summary>
	public static Vector2? ItemOf(string screen, string kind)
	{
		foreach (Match m in Item.Matches(screen))
		{
			if (m.Groups[1].Value.Contains(kind)) return new Vector2(F(m.Groups[2]), F(m.Groups[3]));
		}
		return null;
	}

	public const string ToFirstEvent = "tap T; press Play; press Challenge; press Series0; press Stage0; press Play; wait 8";

	static readonly Regex CourtLine = new Regex(@"court: (\w+)[^,]*, player \(([-\d.]+), ([-\d.]+)\), opponent \([^)]*\), ball (?:hidden|\(([-\d.]+), ([-\d.]+), ([-\d.]+)\))");
	static readonly Regex Circle = new Regex(@"return circle at \(([-\d.]+), ([-\d.]+)\)");

	static float F(Group g) { return float.Parse(g.Value, CultureInfo.InvariantCulture); }

	/// <summary>Plays in steps of 0.1 s until done(screen) holds; returns that screen (null if it never did).</summary>
	public static string PlayUntil(HostSession host, Func<string, bool> done, int maxSteps, Func<string, Vector2?> goal = null)
	{
		string held = null;
		for (int step = 0; step < maxSteps; ++step)
		{
			string screen = host.Send("frames 6");
			if (done(screen))
			{
				if (held != null) host.Send("release " + held);
				return screen;
			}
			Match m = CourtLine.Match(screen);
			if (!m.Success || m.Groups[1].Value != "Match") continue;
			float px = F(m.Groups[2]), pz = F(m.Groups[3]);
			Match circle = Circle.Match(screen);
			bool serving = m.Groups[4].Success && !circle.Success && Math.Abs(F(m.Groups[6]) - pz) < 0.5f && Math.Abs(F(m.Groups[5]) - 2f) < 0.6f && Math.Abs(F(m.Groups[4]) - px) < 1f;
			if (serving)
			{
				if (held != null) host.Send("release " + held);
				held = null;
				host.Send("hold Left; wait 0.9; release Left");
				continue;
			}
			Vector2? target = goal != null ? goal(screen) : null;
			float? x = target?.x;
			if (target != null && Math.Abs(target.Value.y - pz) > 1.5f) host.Send(target.Value.y < pz ? "tap Up" : "tap Down");
			if (x == null && circle.Success) x = F(circle.Groups[1]);
			string want = x == null ? null : x > px ? "Left" : "Right";
			if (want != held)
			{
				if (held != null) host.Send("release " + held);
				if (want != null) host.Send("hold " + want);
				held = want;
			}
		}
		return null;
	}
}
