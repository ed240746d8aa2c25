// The start: builds the scene from the game's real classes, then reads typed commands from standard
// input (one a line, '#' starts a comment), runs frames and prints the screen. PlayerPrefs live in a
// file (default under the user's home, or --prefs FILE), saved at the end of input or on quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry point that owns the process: options, scene build, command loop and final save.
/// </summary>
public static class Program
{
	/// <summary>
	/// Returns 0 whether input ends or a quit command stops the loop; an exception that is not
	/// caught below ends the process instead.
	/// </summary>
	public static int Main(string[] args)
	{
		// Invariant culture makes parsed arguments and printed numbers use '.' on any machine, so
		// scripts and their output stay the same across locales.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Console.OutputEncoding = Encoding.UTF8;
		// The default prefs file is .tennis/prefs.json under the user's home folder.
		string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tennis", "prefs.json");
		// Options are read as pairs, so the loop stops one short of the end, and a trailing
		// --prefs or --seed with no value is ignored. A non-integer seed throws before the scene
		// exists.
		for (int i = 0; i + 1 < args.Length; ++i)
		{
			if (args[i] == "--prefs") prefs = args[i + 1];
			if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[i + 1]));
		}
		// Set before the scene is built, so any prefs read while building come from this file.
		PlayerPrefs.FilePath = prefs;
		// Debug output goes to standard output, interleaved with the echoed commands and printed
		// screens.
		Debug.sink = Console.WriteLine;

		Scene.Build();

		string line;
		// The quit flag is tested before reading, so no further line is consumed once quit is
		// requested.
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			// Each command is echoed with '> ' so the output can be matched to its input.
			Console.WriteLine("> " + line);
			try { Commands.Run(line); }
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("[host] " + e.Message);
			}
		}
		// The quit notice goes out before the save, so prefs written in OnApplicationQuit are
		// kept.
		Engine.SendToAll("OnApplicationQuit");
		PlayerPrefs.Save();
		return 0;
	}
}

/// <summary>The typed commands (see README.md).</summary>
public static class Commands
{
	/// <summary>
	/// Splits on spaces, dropping empty words, and dispatches on the first word; Main never passes
	/// an empty line. Most input commands step one frame afterwards so the game sees the change. A
	/// missing argument throws IndexOutOfRangeException and a bad number throws FormatException,
	/// and Main reports both.
	/// </summary>
	public static void Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "frames": Frames(int.Parse(w[1])); break;
			// Converts seconds to frames with rounding; e.g. with a frame time of 1/60 s, 'wait
			// 0.5' runs 30 frames.
			case "wait": Frames((int)Math.Round(float.Parse(w[1]) / UnityEngine.Time.FrameTime)); break;
			// The key stays down through later frames until a release command.
			case "hold": UnityEngine.Input.PressKey(Key(w[1])); Frames(1); break;
			case "release": UnityEngine.Input.ReleaseKey(Key(w[1])); Frames(1); break;
			// All keys go down in one frame and come up, in reverse order, in the next. This lets
			// 'tap shift x' be seen as held together.
			case "tap":
				foreach (string k in w.Skip(1)) UnityEngine.Input.PressKey(Key(k));
				Frames(1);
				foreach (string k in w.Skip(1).Reverse()) UnityEngine.Input.ReleaseKey(Key(k));
				Frames(1);
				break;
			case "touch": Touch(w); Frames(1); break;
			case "click": UnityEngine.Input.ClickMouse(new Vector2(float.Parse(w[1]), float.Parse(w[2]))); Frames(1); break;
			case "press": Press(string.Join(" ", w.Skip(1))); break;
			case "call": Call(w[1], w.Skip(2).ToArray()); break;
			case "scroll": Scroll(w[1], float.Parse(w[2])); Frames(1); break;
			// No frame is stepped here, unlike foreground, which steps one so the game reacts on
			// resume.
			case "background":
				Engine.SendToAll("OnApplicationPause", true);
				Engine.SendToAll("OnApplicationFocus", false);
				break;
			case "foreground":
				Engine.SendToAll("OnApplicationPause", false);
				Engine.SendToAll("OnApplicationFocus", true);
				Frames(1);
				break;
			case "show": Console.Write(ScreenPrinter.Print()); break;
			// A key is read as a string first, then as an int, with int.MinValue marking an absent
			// int. A key holding neither prints as unset.
			case "prefs":
				foreach (string key in w.Skip(1))
				{
					string s = PlayerPrefs.GetString(key, null);
					int i = PlayerPrefs.GetInt(key, int.MinValue);
					Console.WriteLine("pref " + key + " = " + (s ?? (i == int.MinValue ? "(unset)" : i.ToString())));
				}
				break;
			case "quit": Application.Quit(); break;
			default: throw new ArgumentException("unknown command: " + w[0]);
		}
	}

	/// <summary>
	/// Steps up to count frames and stops as soon as quit is requested; zero or a negative count
	/// steps nothing.
	/// </summary>
	public static void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.quitRequested; ++i) Engine.Step();
	}

	/// <summary>
	/// Arrow and shift names map to fixed keys. Any other name is parsed as a KeyCode name ignoring
	/// case, e.g. 'space' or 'z', and an unknown name throws ArgumentException.
	/// </summary>
	static KeyCode Key(string name)
	{
		switch (name.ToLowerInvariant())
		{
			case "left": return KeyCode.LeftArrow;
			case "right": return KeyCode.RightArrow;
			case "up": return KeyCode.UpArrow;
			case "down": return KeyCode.DownArrow;
			case "shift": return KeyCode.LeftShift;
			default: return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}
	}

	/// <summary>
	/// The forms are 'touch down|move ID X Y' and 'touch up ID'. The id is parsed before the action
	/// is checked.
	/// </summary>
	static void Touch(string[] w)
	{
		int id = int.Parse(w[2]);
		switch (w[1])
		{
			case "down": UnityEngine.Input.TouchDown(id, new Vector2(float.Parse(w[3]), float.Parse(w[4]))); break;
			case "move": UnityEngine.Input.TouchMove(id, new Vector2(float.Parse(w[3]), float.Parse(w[4]))); break;
			case "up": UnityEngine.Input.TouchUp(id); break;
			default: throw new ArgumentException("touch down|move|up ID [X Y]");
		}
	}

	/// <summary>A tap on a shown button: in a frame's Update, as the event system does, runs what the scene wired to its OnClick.</summary>
	static void Press(string name)
	{
		// Only a button that still exists, is active in the hierarchy, and has a Button that is
		// both interactable and enabled can be pressed. If several share the name, the first one
		// found wins.
		GameObject button = Scene.Buttons.Keys.FirstOrDefault(b => b && b.name == name && b.activeInHierarchy && b.GetComponent<Button>().interactable && b.GetComponent<Button>().enabled);
		if (button == null) throw new ArgumentException("no shown button named " + name);
		// The handlers run inside one stepped frame in the order the scene listed them, then one
		// more frame is stepped.
		Engine.Step(() => { foreach (Action a in Scene.Buttons[button]) a(); });
		Frames(1);
	}

	/// <summary>
	/// Sets only the horizontal position, where ScrollRect uses 0 for the left end and 1 for the
	/// right.
	/// </summary>
	static void Scroll(string name, float position)
	{
		GameObject go = GameObject.Find(name);
		if (go == null || go.GetComponent<ScrollRect>() == null) throw new ArgumentException("no scroll view named " + name);
		go.GetComponent<ScrollRect>().horizontalNormalizedPosition = position;
	}

	/// <summary>call [path:]Type.Method args — what a Button's OnClick or an animation event does.</summary>
	static void Call(string target, string[] args)
	{
		// An optional 'path:' prefix names the object whose component should receive an instance
		// call.
		string path = null;
		int colon = target.IndexOf(':');
		if (colon >= 0)
		{
			path = target.Substring(0, colon);
			target = target.Substring(colon + 1);
		}
		// Splitting at the last dot keeps namespaced type names whole.
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		// Tries the full name in the game's assembly first, then a short-name match among the
		// engine's types.
		Type type = typeof(GameData).Assembly.GetType(typeName) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
		if (type == null) throw new ArgumentException("no type " + typeName);
		// Takes the first public method with the name whose required parameter count is at most
		// the argument count and whose total count is at least it. Overloads are not ranked, so
		// with one argument both M(int) and M(string, int = 0) match, and reflection's listing
		// order decides.
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
		if (method == null) throw new ArgumentException("no public method " + target + " taking " + args.Length + " arguments");
		object instance = null;
		if (!method.IsStatic)
		{
			GameObject go = path == null ? null : GameObject.Find(path);
			// If there is no path, or the path finds nothing, the first built object carrying the
			// type is used, preferring active over inactive. OrderBy is stable, so build order
			// breaks ties.
			instance = go != null ? go.GetComponent(type) : Scene.All().Select(g => g.GetComponent(type)).Where(c => c != null).OrderBy(c => ((Component)c).gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
			if (instance == null) throw new ArgumentException("no " + typeName + " in the scene");
		}
		ParameterInfo[] ps = method.GetParameters();
		// Trailing parameters without an argument take their declared default values.
		object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
		try { method.Invoke(instance, values); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		Frames(1);
	}

	/// <summary>
	/// Enums parse ignoring case, and objects and components are found by name. Everything else
	/// goes through ChangeType with invariant culture, so '1.5' becomes the float 1.5.
	/// </summary>
	static object Convert(string s, Type type)
	{
		if (type == typeof(string)) return s;
		if (type.IsEnum) return Enum.Parse(type, s, true);
		if (type == typeof(GameObject)) return GameObject.Find(s) ?? throw new ArgumentException("no object " + s);
		if (typeof(Component).IsAssignableFrom(type)) return (GameObject.Find(s) ?? throw new ArgumentException("no object " + s)).GetComponent(type);
		return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}
}

/// <summary>Prints the screen: the shown panels with their shown objects and texts.</summary>
public static class ScreenPrinter
{
	/// <summary>
	/// One block per panel met during the current walk; cleared at the start of each print.
	/// </summary>
	static readonly List<StringBuilder> blocks = new List<StringBuilder>();
	/// <summary>
	/// The count of AudioController.Played entries already listed, so each print shows only sounds
	/// since the previous one.
	/// </summary>
	static int soundsShown;

	public static string Print()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("--- screen " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + " at " + UnityEngine.Time.time.ToString("0.00") + " s, coins " + GameData.GetCoins());
		blocks.Clear();
		// Only active roots are walked. Each panel found becomes a block, appended in walk order
		// after the header.
		foreach (GameObject root in Scene.All().Where(g => g.transform.parent == null && g.activeInHierarchy)) Walk(root.transform, null, 0);
		foreach (StringBuilder block in blocks) sb.Append(block);
		TennisCourt court = TennisCourt.instance;
		// The court section appears only while the player object is active in the hierarchy.
		if (court != null && court.player.gameObject.activeInHierarchy)
		{
			sb.AppendLine("court: " + GameState.instance.state + (court.isPaused ? " (paused)" : "") + ", player " + Flat(court.player.transform.position) + ", opponent " + Flat(court.opponent.transform.position) + (court.opponent.IsDazed() ? " dazed" : "")
				+ ", ball " + (court.ball.IsVisible() ? court.ball.transform.position.ToString() : "hidden")
				+ (ServeGauge.instance.meshNode.activeSelf ? ServeGauge.IsSpawning() ? ", serve gauge spawning" : ", serve gauge ready" : ""));
			// A return circle is listed only while its first child is active.
			foreach (TennisCourtReturnCircle circle in court.player.basePlayer.returnCircles.Where(c => c.transform.GetChild(0).gameObject.activeSelf))
			{
				sb.AppendLine("return circle at " + Flat(circle.transform.position));
			}
			foreach (CourtItem item in CourtItemSpawner.instance.spawnedItems.Where(i => i != null && i.state == CourtItem.State.Alive))
			{
				sb.AppendLine("court item " + item.type + " at " + Flat(item.transform.position));
			}
		}
		// New sounds are grouped with counts; e.g. Hit_0, Hit_0, Bounce_In prints as 'Hit_0 x2,
		// Bounce_In'.
		sb.AppendLine("sounds: " + string.Join(", ", AudioController.Played.Skip(soundsShown).GroupBy(s => s).Select(g => g.Count() > 1 ? g.Key + " x" + g.Count() : g.Key)));
		soundsShown = AudioController.Played.Count;
		Light key = KeylightColourPicker.instance.targetLight;
		sb.AppendLine("light: key " + string.Format("({0:0.00}, {1:0.00}, {2:0.00}) x{3:0.00}", key.color.r, key.color.g, key.color.b, key.intensity) + ", fog " + (RenderSettings.fog ? RenderSettings.fogStartDistance + "-" + RenderSettings.fogEndDistance : "off"));
		sb.AppendLine("music: " + string.Join(", ", AudioController.Playing.Where(s => s.StartsWith("Music_")).OrderBy(s => s)) + (AudioController.IsMuted ? " (muted)" : ""));
		return sb.ToString();
	}

	/// <summary>
	/// Court position as (x, z) to one decimal, dropping height.
	/// </summary>
	static string Flat(Vector3 p)
	{
		return "(" + p.x.ToString("0.0") + ", " + p.z.ToString("0.0") + ")";
	}

	/// <summary>
	/// Outside any panel, sb is null and the walk only looks for panels. A panel starts a fresh
	/// block with its children at depth 1, so a nested panel gets its own block instead of being
	/// indented inside its parent's. An inactive object hides its whole subtree.
	/// </summary>
	static void Walk(Transform t, StringBuilder sb, int depth)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf) return;
		if (go.GetComponent<Panel>() != null)
		{
			Animator a = go.GetComponent<Animator>();
			// The animator's current state is shown if it has one; otherwise its last trigger is
			// shown.
			string anim = a == null ? "" : a.state != "" ? " (" + a.state + ")" : a.triggers.Count > 0 ? " (" + a.triggers.Last() + ")" : "";
			sb = new StringBuilder();
			blocks.Add(sb);
			sb.AppendLine("[" + Path(t) + "]" + anim);
			foreach (Transform child in t) Walk(child, sb, 1);
			return;
		}
		StringBuilder inner = new StringBuilder();
		// Children write into inner first, so this object's line can depend on whether any child
		// printed something.
		foreach (Transform child in t) Walk(child, sb == null ? null : inner, depth + 1);
		if (sb == null) return;
		Text text = go.GetComponent<Text>();
		Button button = go.GetComponent<Button>();
		Image image = go.GetComponent<Image>();
		Animator animator = go.GetComponent<Animator>();
		// An object with only its Transform and no children counts as a plain leaf and is printed
		// by name.
		bool plainLeaf = t.childCount == 0 && go.GetComponents<Component>().Length == 1;
		if (text != null || button != null || image != null || inner.Length > 0 || plainLeaf)
		{
			string line = new string(' ', 2 * depth) + go.name;
			if (text != null) line += " = \"" + text.text + "\"";
			if (button != null) line += button.interactable && button.enabled ? " (button)" : " (button, disabled)";
			if (image != null && image.fillAmount < 1f) line += " fill " + image.fillAmount.ToString("0.00");
			if (animator != null && animator.state != "") line += " (" + animator.state + ")";
			if (go.GetComponent<ScrollRect>() != null) line += " scrolled to " + go.GetComponent<ScrollRect>().normalizedPosition;
			sb.AppendLine(line);
		}
		// Child lines follow their parent's line, one indent step deeper.
		sb.Append(inner);
	}

	/// <summary>
	/// Slash-joined path from the root, e.g. UI_Container/Canvas/HUD.
	/// </summary>
	static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}
}
