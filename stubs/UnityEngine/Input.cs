// Stand-in for UnityEngine.Input: keys, touches and the mouse, set by the host between frames;
// per-frame states (key down/up, touch began/moved/ended) last one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Space = 32, A = 97, C = 99, I = 105, R = 114, T = 116,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, RightShift = 303, LeftShift = 304
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly List<Touch> touchList = new List<Touch>();
		static bool mouseDown;

		/// <summary>
		/// The flag is only stored here and never limits the touch list, whereas Unity with
		/// multi-touch off reports a single touch.
		/// </summary>
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get; set; }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		/// <summary>
		/// Only button 0 can read true in this stub; Unity also reports the secondary (1) and
		/// middle (2) mouse buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		// ---- set by the host
		public static void PressKey(KeyCode key) { if (held.Add(key)) down.Add(key); }
		public static void ReleaseKey(KeyCode key) { if (held.Remove(key)) up.Add(key); }

		public static void ClickMouse(Vector2 position)
		{
			mousePosition = position;
			mouseDown = true;
		}

		public static void TouchDown(int fingerId, Vector2 position)
		{
			touchList.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
		}

		public static void TouchMove(int fingerId, Vector2 position)
		{
			Set(fingerId, position, TouchPhase.Moved);
		}

		public static void TouchUp(int fingerId)
		{
			int i = touchList.FindIndex(t => t.fingerId == fingerId);
			if (i >= 0) Set(fingerId, touchList[i].position, TouchPhase.Ended);
		}

		static void Set(int fingerId, Vector2 position, TouchPhase phase)
		{
			int i = touchList.FindIndex(t => t.fingerId == fingerId);
			if (i >= 0) touchList[i] = new Touch { fingerId = fingerId, position = position, phase = phase };
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			mouseDown = false;
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; ++i)
			{
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				touchList[i] = t;
			}
		}
	}
}
