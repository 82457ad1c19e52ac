// Stand-in for UnityEngine's Input: keys, mouse and touches that the host sets before each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only these keys exist, with numbers unlike Unity's.
	/// </summary>
	public enum KeyCode { None, Escape, LeftArrow, RightArrow, UpArrow, DownArrow }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 position, deltaPosition;
		public float deltaTime;
	}

	public static class Input
	{
		// Host side: what is held now; NextFrame takes it as this frame's state.
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static bool[] mouseHeld = new bool[3];
		public static List<Touch> fingers = new List<Touch>();
		public static Vector3 mousePosition;

		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static bool[] buttons = new bool[3], lastButtons = new bool[3];
		static Touch[] frameTouches = new Touch[0];

		public static void NextFrame()
		{
			var k = lastKeys;
			lastKeys = keys;
			keys = k;
			keys.Clear();
			keys.UnionWith(held);
			lastButtons = buttons;
			buttons = (bool[])mouseHeld.Clone();
			frameTouches = fingers.ToArray();
			if (frameTouches.Length > 0)
			{
				// The first finger is also the left mouse button.
				mousePosition = frameTouches[0].position;
				buttons[0] |= frameTouches[0].phase != TouchPhase.Ended && frameTouches[0].phase != TouchPhase.Canceled;
			}
		}

		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }

		public static bool anyKey { get { return keys.Count > 0 || buttons[0] || buttons[1] || buttons[2]; } }

		public static bool anyKeyDown
		{
			get
			{
				foreach (var key in keys)
					if (!lastKeys.Contains(key))
						return true;
				for (int i = 0; i < 3; i++)
					if (GetMouseButtonDown(i))
						return true;
				return false;
			}
		}

		/// <summary>
		/// Only the arrow keys count here, giving -1, 0 or 1 with no smoothing, and an unknown axis
		/// gives 0; Unity eases the value and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axis)
		{
			if (axis == "Horizontal")
				return (keys.Contains(KeyCode.RightArrow) ? 1 : 0) - (keys.Contains(KeyCode.LeftArrow) ? 1 : 0);
			if (axis == "Vertical")
				return (keys.Contains(KeyCode.UpArrow) ? 1 : 0) - (keys.Contains(KeyCode.DownArrow) ? 1 : 0);
			return 0;
		}

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return frameTouches; } }
	}
}
