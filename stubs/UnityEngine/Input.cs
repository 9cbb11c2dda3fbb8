// Part of the engine stand-in: Input (keys, mouse, axes, touches) whose state the host sets frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input as scripts read it. The host drives it: PressKey/ClickMouse act on the next frame (down that frame,
	/// up the frame after); SetKey/SetMouseButton hold or release; SetMousePosition, SetAxis, TypeText.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<Action> nextFrame = new List<Action>(), afterNextFrame = new List<Action>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static string typed = "", typedNext = "";
		static Vector3 mouse;

		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get { return typed; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		/// <summary>
		/// Touches are always empty in this stub, whereas Unity reports active touches on touch
		/// devices.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }
		public static int touchCount { get { return 0; } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		/// <summary>
		/// Only host-set values come back, with no smoothing, and an unknown axis name gives 0,
		/// whereas Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }

		/// <summary>
		/// Unknown or empty key names map to None and so read as not pressed, whereas Unity throws
		/// for a key name it does not know.
		/// </summary>
		static KeyCode KeyFromName(string name)
		{
			if (string.IsNullOrEmpty(name)) return KeyCode.None;
			if (name.Length == 1 && char.IsLetter(name[0])) return (KeyCode)char.ToLowerInvariant(name[0]);
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			string n = name.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) if (string.Equals(k.ToString(), n, StringComparison.OrdinalIgnoreCase)) return k;
			return KeyCode.None;
		}

		// ---- host side
		/// <summary>Key goes down on the next frame and up on the frame after.</summary>
		public static void PressKey(KeyCode key)
		{
			nextFrame.Add(() => { held.Add(key); down.Add(key); });
			afterNextFrame.Add(() => { held.Remove(key); up.Add(key); });
		}
		/// <summary>Holds (true) or releases (false) a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			nextFrame.Add(() => { if (pressed && held.Add(key)) down.Add(key); else if (!pressed && held.Remove(key)) up.Add(key); });
		}
		public static void ClickMouse(int button) { PressKey(KeyCode.Mouse0 + button); }
		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }
		public static void SetMousePosition(Vector3 position) { mouse = position; }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		/// <summary>Text that arrives in inputString on the next frame.</summary>
		public static void TypeText(string text) { typedNext += text; }

		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			typed = typedNext; typedNext = "";
			List<Action> now = nextFrame.ToList();
			nextFrame.Clear();
			nextFrame.AddRange(afterNextFrame);
			afterNextFrame.Clear();
			foreach (Action a in now) a();
		}
		internal static void EndFrame() { }
		/// <summary>The keyboard keys and mouse buttons that went down (true) or up (false) this frame, for the OnGUI key and mouse events.</summary>
		internal static List<KeyCode> KeysChanged(bool wentDown) { return (wentDown ? down : up).Where(k => k <= KeyCode.Mouse6).ToList(); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312,
		AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
		JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
		JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344,
		JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349
	}
}
