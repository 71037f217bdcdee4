// Stand-in for the Unity engine: Input, the mouse and keys as EngineLoop applied them this frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly bool[] s_ButtonHeld = new bool[3];
		internal static readonly bool[] s_ButtonDown = new bool[3];
		internal static readonly bool[] s_ButtonUp = new bool[3];
		internal static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
		internal static Vector3 s_MousePosition;
		internal static float s_ScrollWheel;
		internal static string s_InputString = string.Empty;

		/// <summary>Mouse position in screen pixels, origin bottom left.</summary>
		public static Vector3 mousePosition => s_MousePosition;

		public static string inputString => s_InputString;

		public static bool anyKey => s_KeysHeld.Count > 0 || Array.IndexOf(s_ButtonHeld, true) >= 0;

		public static bool GetMouseButton(int button) => ButtonState(s_ButtonHeld, button);
		public static bool GetMouseButtonDown(int button) => ButtonState(s_ButtonDown, button);
		public static bool GetMouseButtonUp(int button) => ButtonState(s_ButtonUp, button);

		private static bool ButtonState(bool[] states, int button)
		{
			if (button < 0 || button > 6) throw new ArgumentException("Invalid mouse button index.");
			return button < states.Length && states[button];
		}

		// KeyCode.Mouse0..Mouse6 are the mouse buttons, as in Unity.
		public static bool GetKey(KeyCode key) => key >= KeyCode.Mouse0 ? GetMouseButton(key - KeyCode.Mouse0) : s_KeysHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => key >= KeyCode.Mouse0 ? GetMouseButtonDown(key - KeyCode.Mouse0) : s_KeysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => key >= KeyCode.Mouse0 ? GetMouseButtonUp(key - KeyCode.Mouse0) : s_KeysUp.Contains(key);

		/// <summary>Only the axis the game reads is set up: "Mouse ScrollWheel".</summary>
		public static float GetAxis(string axisName)
		{
			if (axisName == "Mouse ScrollWheel") return s_ScrollWheel;
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}
	}
}
