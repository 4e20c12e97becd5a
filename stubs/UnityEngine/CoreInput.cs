// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode (engine replacement: the host sets the device state).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only two phases exist here; Unity's TouchPhase also has Moved, Stationary and Canceled, and
	/// its Ended is 3, not 1.
	/// </summary>
	public enum TouchPhase { Began, Ended }

	public enum KeyCode { Escape = 27, Alpha1 = 49, A = 97, D = 100, S = 115, W = 119, Mouse0 = 323 }

	public struct Touch
	{
		public Vector2 position { get; set; }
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

		// No virtual buttons or axes are set up (the game asks only for joystick ones by name): false and 0.
		public static bool GetButton(string buttonName) { return false; }
		/// <summary>
		/// Unity throws an ArgumentException for a button or axis name not set up in the Input
		/// Manager; these never throw, whatever the name.
		/// </summary>
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		public static float GetAxis(string axisName) { return 0f; }

		public static string[] GetJoystickNames() { return (string[])s_Joysticks.Clone(); }

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static Vector2 mouseScrollDelta { get { return s_Scroll; } }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}
}
