// Stand-in for Unity's engine API: Input, fed by the host (Input.SetMouse, SetKey, SetTouches) for the next frames.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>
	/// What the host set is read at the start of each frame: a button or key pressed since the previous frame is
	/// "down" in that frame only, one released is "up" in that frame only. Touches are as set, until set again.
	/// </summary>
	public static class Input
	{
		static readonly bool[] hostButtons = new bool[3];
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] lastButtons = new bool[3];
		static readonly HashSet<KeyCode> hostKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
		static Touch[] hostTouches = new Touch[0];
		static Touch[] frameTouches = new Touch[0];
		static Vector3 hostMouse;

		// ---- host side ----

		/// <summary>Host: the mouse position (screen pixels) and whether the button is held, from the next frame on.</summary>
		public static void SetMouse(Vector3 position, bool down, int button = 0)
		{
			hostMouse = position;
			hostButtons[button] = down;
		}

		/// <summary>Host: a key held or released, from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				hostKeys.Add(key);
			else
				hostKeys.Remove(key);
		}

		/// <summary>Host: the touches of the next frames (phases as given).</summary>
		public static void SetTouches(params Touch[] touches)
		{
			hostTouches = touches.ToArray();
		}

		internal static void BeginFrame()
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				lastButtons[i] = buttons[i];
				buttons[i] = hostButtons[i];
			}
			lastKeys = keys;
			keys = new HashSet<KeyCode>(hostKeys);
			frameTouches = hostTouches;
			mousePosition = hostMouse;
		}

		internal static void Reset()
		{
			for (int i = 0; i < buttons.Length; i++)
				hostButtons[i] = buttons[i] = lastButtons[i] = false;
			hostKeys.Clear();
			keys = new HashSet<KeyCode>();
			lastKeys = new HashSet<KeyCode>();
			hostTouches = frameTouches = new Touch[0];
			hostMouse = mousePosition = Vector3.zero;
		}

		// ---- game side ----

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && lastButtons[button]; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return frameTouches.ToArray(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
	}
}
