// Stands in for Unity's Input and KeyCode: the host presses and holds named buttons/axes/keys instead of a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}

	public static class Input
	{
		static HashSet<string> pressed = new HashSet<string>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static Dictionary<string, float> held = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }
		public static string[] joystickNames = new string[0];

		// Host side: a button (and key, if the name is a KeyCode) that is down for the next frame only.
		public static void Press(string name)
		{
			pressed.Add(name);
			KeyCode k;
			if (name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, out k)) keysDown.Add(k);
		}

		// Host side: an axis value (also holds the button while value != 0) until Release.
		public static void Hold(string name, float value) { held[name] = value; }
		public static void Release(string name) { held.Remove(name); }

		internal static void EndFrame() { pressed.Clear(); keysDown.Clear(); }

		internal static void Reset()
		{
			EndFrame();
			held.Clear();
			mousePosition = Vector3.zero;
			joystickNames = new string[0];
		}

		public static float GetAxis(string name) { float v; return held.TryGetValue(name, out v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static bool GetButton(string name) { return pressed.Contains(name) || GetAxis(name) != 0f; }
		public static bool GetButtonDown(string name) { return pressed.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static string[] GetJoystickNames() { return joystickNames; }
	}
}
