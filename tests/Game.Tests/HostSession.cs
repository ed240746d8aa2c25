// Runs the start (host/) as a new user would: a fresh process fed typed commands, with its own
// PlayerPrefs file, so each test starts a fresh scene; a second run on the same file is a later launch.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class HostSession : IDisposable
{
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "tennis-test-" + Guid.NewGuid().ToString("N") + ".json");

	Process live;

	Process Start()
	{
		string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + host + "\" --seed 1 --prefs \"" + PrefsFile + "\"")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
			WorkingDirectory = AppContext.BaseDirectory,
		};
		return Process.Start(info);
	}

	/// <summary>Plays interactively: sends the commands and a 'show', returns what they printed.</summary>
	public string Send(string commands)
	{
		if (live == null) live = Start();
		live.StandardInput.Write(commands.Replace("; ", "\n") + "\nshow\n");
		live.StandardInput.Flush();
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		string line;
		while ((line = live.StandardOutput.ReadLine()) != null)
		{
			sb.AppendLine(line);
			if (line.StartsWith("music:")) break;
		}
		Assert.DoesNotContain("[exception]", sb.ToString());
		return sb.ToString();
	}

	/// <summary>Ends an interactive session as the end of input does (PlayerPrefs saved).</summary>
	public string End()
	{
		live.StandardInput.Close();
		string rest = live.StandardOutput.ReadToEnd();
		live.WaitForExit();
		live = null;
		return rest;
	}

	public string Run(string commands)
	{
		using (Process p = Start())
		{
			p.StandardInput.Write(commands.Replace("; ", "\n"));
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(120000), "the host did not exit");
			Assert.DoesNotContain("[exception]", output);
			return output;
		}
	}

	/// <summary>The value a 'prefs KEY' command printed.</summary>
	public static string Pref(string output, string key)
	{
		Match m = Regex.Match(output, "pref " + Regex.Escape(key) + " = (.*)");
		Assert.True(m.Success, "no pref " + key + " in output");
		return m.Groups[1].Value.Trim();
	}

	/// <summary>The last screen printed by 'show'.</summary>
	public static string LastScreen(string output)
	{
		int i = output.LastIndexOf("--- screen", StringComparison.Ordinal);
		Assert.True(i >= 0, "no screen printed");
		int end = output.IndexOf("\n> ", i, StringComparison.Ordinal);
		return end < 0 ? output.Substring(i) : output.Substring(i, end - i);
	}

	public void Dispose()
	{
		if (live != null && !live.HasExited) live.Kill();
		File.Delete(PrefsFile);
	}
}
