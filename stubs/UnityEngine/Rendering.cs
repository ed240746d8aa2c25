// Stand-ins for rendering, animation and audio-visual components: they hold their values and draw
// nothing. Animator remembers triggers, floats and its state, whose time grows with the frames since
// it was entered (each clip is a 1 s placeholder). The scene gives a state the clip's work: what
// entering it (by Play or a trigger of its name) shows or hides, and the animation event its end
// calls. Camera projects with real math; particle systems report playing until their duration has
// passed. GUI.Button answers a click inside its rect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float length;
		public float normalizedTime;
		public int shortNameHash;
		public bool IsName(string name) { return name.GetHashCode() == shortNameHash; }
	}

	public class Animator : Behaviour
	{
		public const float ClipLength = 1f;

		public readonly List<string> triggers = new List<string>();
		public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public string state { get; private set; } = string.Empty;
		public readonly Dictionary<string, (Action entered, Action ended)> clips = new Dictionary<string, (Action, Action)>();
		static readonly List<Animator> running = new List<Animator>();
		float baseTime;
		float baseNormalizedTime;
		float animationSpeed = 1f;

		float NormalizedTime
		{
			get { return baseNormalizedTime + (enabled ? (Time.time - baseTime) * animationSpeed / ClipLength : 0f); }
		}

		void Fold()
		{
			baseNormalizedTime = NormalizedTime;
			baseTime = Time.time;
		}

		public float speed
		{
			get { return animationSpeed; }
			set { Fold(); animationSpeed = value; }
		}

		public override bool enabled
		{
			get { return base.enabled; }
			set { Fold(); base.enabled = value; }
		}

		public void SetTrigger(string name)
		{
			triggers.Add(name);
			if (clips.ContainsKey(name)) Play(name);
		}
		public void SetFloat(string name, float value) { floats[name] = value; }
		public bool GetBool(string name) { return triggers.Contains(name); }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			state = stateName;
			baseNormalizedTime = normalizedTime;
			baseTime = Time.time;
			running.Remove(this);
			if (!clips.TryGetValue(stateName, out (Action entered, Action ended) clip)) return;
			if (clip.ended != null) running.Add(this);
			clip.entered?.Invoke();
		}

		/// <summary>Calls the end event of each clip that has played through (after the frame's updates).</summary>
		internal static void EndClips()
		{
			foreach (Animator a in running.ToArray())
			{
				// 60 frames of float time sum to just under 1 s.
				if (!a.isActiveAndEnabled || a.NormalizedTime < 0.999f) continue;
				running.Remove(a);
				try { a.clips[a.state].ended(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { length = ClipLength, normalizedTime = NormalizedTime, shortNameHash = state.GetHashCode() };
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad) * local.z;
			float halfWidth = halfHeight * Screen.width / Screen.height;
			return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		public bool loop;
		public float playbackSpeed = 1f;
		public float startLifetime = 1f;
		bool playing;
		float startTime;

		public bool isPlaying { get { return playing && (loop || Time.time - startTime < duration); } }
		public bool isStopped { get { return !isPlaying; } }

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop() { playing = false; }
		public void Clear(bool withChildren = true) { }
	}

	public class Shader : Object { }
	public class Texture : Object { }
	public class Sprite : Object { }
	public class Font : Object { }

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			textures = new Dictionary<string, Texture>(source.textures);
			name = source.name;
		}

		public bool HasProperty(string name) { return textures.ContainsKey(name); }
		public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
		public void SetTextureOffset(string name, Vector2 offset) { offsets[name] = offset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = new Material[0];

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { materials = new[] { value }; }
		}

		public Material sharedMaterial { get { return material; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}

	public static class GUI
	{
		/// <summary>True when this frame's mouse click or touch begin is inside the rect (GUI coordinates are y-down).</summary>
		public static bool Button(Rect position, string text)
		{
			List<Vector2> points = new List<Vector2>();
			if (Input.GetMouseButtonDown(0)) points.Add(Input.mousePosition);
			foreach (Touch t in Input.touches) if (t.phase == TouchPhase.Began) points.Add(t.position);
			foreach (Vector2 p in points)
			{
				if (position.Contains(new Vector2(p.x, Screen.height - p.y))) return true;
			}
			return false;
		}
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = new Vector3(screenPoint.x - 0.5f * Screen.width, screenPoint.y - 0.5f * Screen.height, 0f);
			localPoint = rect.InverseTransformPoint(rect.parent == null ? p : rect.parent.TransformPoint(p));
			return true;
		}
	}
}
