// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (engine replacement: the host sets the device state).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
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

	public sealed class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_LastFrame = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static Touch[] s_Touches = new Touch[0];
		static Vector3 s_MousePosition;
		static Vector2 s_Scroll;
		static string[] s_Joysticks = new string[0];

		static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
		{
			{ "Fire1", new[] { KeyCode.Mouse0, KeyCode.LeftControl } },
			{ "Fire2", new[] { KeyCode.Mouse1, KeyCode.LeftAlt } },
			{ "Fire3", new[] { KeyCode.Mouse2, KeyCode.LeftShift } },
			{ "Jump", new[] { KeyCode.Space } },
			{ "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter } },
			{ "Cancel", new[] { KeyCode.Escape } },
		};

		// ---- host setters (state persists until changed)
		public static void SetKey(KeyCode key, bool held) { if (held) s_Held.Add(key); else s_Held.Remove(key); }
		public static void SetMouseButton(int button, bool held) { SetKey(KeyCode.Mouse0 + button, held); }
		public static void SetMousePosition(Vector3 screenPos) { s_MousePosition = screenPos; }
		public static void SetTouches(params Touch[] touches) { s_Touches = touches != null ? (Touch[])touches.Clone() : new Touch[0]; }
		public static void SetMouseScrollDelta(Vector2 d) { s_Scroll = d; }
		public static void SetJoystickNames(params string[] names) { s_Joysticks = (string[])names.Clone(); }

		// Down/Up: true during the first frame after the held state changed.
		internal static void BeginFrame()
		{
			s_Down.Clear(); s_Up.Clear();
			foreach (KeyCode k in s_Held) if (!s_LastFrame.Contains(k)) s_Down.Add(k);
			foreach (KeyCode k in s_LastFrame) if (!s_Held.Contains(k)) s_Up.Add(k);
			s_LastFrame.Clear();
			s_LastFrame.UnionWith(s_Held);
		}

		internal static void ResetInput()
		{
			s_Held.Clear(); s_LastFrame.Clear(); s_Down.Clear(); s_Up.Clear();
			s_Touches = new Touch[0];
			s_MousePosition = Vector3.zero;
			s_Scroll = Vector2.zero;
			s_Joysticks = new string[0];
		}

		// ---- Unity getters
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { return s_Held.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }

		static bool Any(string button, HashSet<KeyCode> set)
		{
			KeyCode[] keys;
			if (button == null || !s_Buttons.TryGetValue(button, out keys)) return false;
			foreach (KeyCode k in keys) if (set.Contains(k)) return true;
			return false;
		}

		public static bool GetButton(string buttonName) { return Any(buttonName, s_Held); }
		public static bool GetButtonDown(string buttonName) { return Any(buttonName, s_Down); }
		public static bool GetButtonUp(string buttonName) { return Any(buttonName, s_Up); }

		static float Axis(KeyCode minus1, KeyCode minus2, KeyCode plus1, KeyCode plus2)
		{
			return (GetKey(plus1) || GetKey(plus2) ? 1f : 0f) - (GetKey(minus1) || GetKey(minus2) ? 1f : 0f);
		}

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Axis(KeyCode.A, KeyCode.LeftArrow, KeyCode.D, KeyCode.RightArrow);
				case "Vertical": return Axis(KeyCode.S, KeyCode.DownArrow, KeyCode.W, KeyCode.UpArrow);
				case "Mouse ScrollWheel": return s_Scroll.y;
				default: return 0f;
			}
		}

		public static string[] GetJoystickNames() { return (string[])s_Joysticks.Clone(); }

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static Vector2 mouseScrollDelta { get { return s_Scroll; } }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}
}
