// Stand-in for Unity's runtime services: Time (follows the stand-in frame loop), Application,
// Screen, Debug and Gizmos (log sink; gizmo drawing is a renderer and draws nothing), PlayerPrefs (a
// real key/value store kept in a file), Resources (missing art loads as a blank placeholder),
// TextAsset and RenderSettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameTime = 1f / 60f;

		public static float deltaTime { get; private set; } = FrameTime;
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		/// <summary>
		/// Unity's deltaTime is the measured time of the last frame, but this stub advances by a
		/// fixed 1/60 s times timeScale on each call, so timeScale 0 freezes time and timeScale 2
		/// moves it 1/30 s per frame.
		/// </summary>
		internal static void Advance()
		{
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
		}
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage
	{
		Arabic = 1, Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22,
		Korean = 23, Russian = 30, Spanish = 34, Thai = 36, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// This always returns false, even where Unity would report true in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>The machine's language, from its culture.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				switch (c.TwoLetterISOLanguageName)
				{
					case "ar": return SystemLanguage.Arabic;
					case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					case "fr": return SystemLanguage.French;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "ja": return SystemLanguage.Japanese;
					case "ko": return SystemLanguage.Korean;
					case "ru": return SystemLanguage.Russian;
					case "es": return SystemLanguage.Spanish;
					case "th": return SystemLanguage.Thai;
					case "en": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// Unity hands the URL to the operating system; this stub only records it in OpenedURLs and
		/// logs it, so a test can look for the logged line.
		/// </summary>
		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Debug.Log("[Application] OpenURL " + url);
		}

		public static void Quit()
		{
			Debug.Log("[Application] Quit");
			Engine.quitRequested = true;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 440f;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		/// <summary>
		/// The fullscreen flag and preferred refresh rate are ignored, and currentResolution keeps
		/// reporting 60 Hz.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Debug
	{
		/// <summary>Where log lines go; the host points it at its output.</summary>
		public static Action<string> sink = Console.WriteLine;
		/// <summary>The host runs as a development build; a test may run it as a shipped one.</summary>
		public static bool isDebugBuild { get; set; } = true;

		public static void Log(object message) { sink("[log] " + message); }
		public static void LogWarning(object message) { sink("[warning] " + message); }
		public static void LogError(object message) { sink("[error] " + message); }
		public static void LogException(Exception exception) { sink("[exception] " + exception); }
		/// <summary>
		/// This draws nothing, unlike Unity, which shows the line in the scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string path;

		/// <summary>The file the store lives in, as on a device; setting it loads what it holds.</summary>
		public static string FilePath
		{
			get { return path; }
			set
			{
				path = value;
				values = new Dictionary<string, object>();
				if (path == null || !File.Exists(path)) return;
				foreach (KeyValuePair<string, JsonElement> kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
				{
					values[kv.Key] = kv.Value.ValueKind == JsonValueKind.String ? kv.Value.GetString()
						: kv.Value.TryGetInt32(out int i) ? (object)i : (float)kv.Value.GetDouble();
				}
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = value; }

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetString(string key, string value) { values[key] = value; }

		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			// Without a FilePath, Save keeps the values only in memory.
			if (path == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllText(path, JsonSerializer.Serialize(values));
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

		/// <summary>Art is not on this machine: each path loads as a blank placeholder named after it.</summary>
		public static Object Load(string path)
		{
			if (!loaded.TryGetValue(path, out GameObject asset) || asset == null)
			{
				asset = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				asset.transform.SetParent(Engine.AssetRoot, false);
				loaded[path] = asset;
			}
			return asset;
		}
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static float fogDensity;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
	}
}
