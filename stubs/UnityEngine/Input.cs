// Stand-in for Unity's Input, fed by the host: SetKey/SetMouseButton/SetAxis and mousePosition.
// A press or release made between frames shows in GetKeyDown/GetKeyUp (GetMouseButtonDown/Up) for
// the one frame that follows.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held_ = new HashSet<KeyCode>();
		static HashSet<KeyCode> pendingDown_ = new HashSet<KeyCode>();
		static HashSet<KeyCode> pendingUp_ = new HashSet<KeyCode>();
		static HashSet<KeyCode> down_ = new HashSet<KeyCode>();
		static HashSet<KeyCode> up_ = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes_ = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }
		/// <summary>
		/// BeginFrame does not clear this, so a value the host sets stays until it is set again,
		/// whereas Unity's mouseScrollDelta holds only the current frame's scroll.
		/// </summary>
		public static Vector2 mouseScrollDelta { get; set; }
		public static string inputString { get; set; } = "";

		// ---- host feed ---------------------------------------------------------------------------

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held_.Add(key))
			{
				pendingDown_.Add(key);
			}
			else if (!pressed && held_.Remove(key))
			{
				pendingUp_.Add(key);
			}
		}

		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

		public static void SetAxis(string axisName, float value) { axes_[axisName] = value; }

		internal static void BeginFrame()
		{
			down_ = pendingDown_;
			up_ = pendingUp_;
			pendingDown_ = new HashSet<KeyCode>();
			pendingUp_ = new HashSet<KeyCode>();
		}

		internal static void Reset()
		{
			held_.Clear();
			pendingDown_.Clear();
			pendingUp_.Clear();
			down_.Clear();
			up_.Clear();
			axes_.Clear();
			mousePosition = Vector3.zero;
			mouseScrollDelta = Vector2.zero;
			inputString = "";
		}

		// ---- queries -----------------------------------------------------------------------------

		public static bool GetKey(KeyCode key) { return held_.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down_.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up_.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		/// A set axis value, or for the standard axes the keys that drive them.
		public static float GetAxis(string axisName)
		{
			float v;
			if (axes_.TryGetValue(axisName, out v) && v != 0f)
			{
				return v;
			}
			switch (axisName)
			{
				case "Horizontal":
					// The key-driven axes jump straight to -1, 0 or 1 here, whereas Unity's
					// Horizontal and Vertical ramp toward those values by sensitivity and gravity,
					// as only GetAxisRaw does not.
					return Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow);
				case "Vertical":
					return Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow);
				case "Jump":
					return Keys(KeyCode.Space, KeyCode.Space);
				case "Mouse ScrollWheel":
					return mouseScrollDelta.y;
			}
			// An axis name that was never set and is not listed above gives 0 in this stub,
			// whereas Unity throws an ArgumentException for an axis that is not set up.
			return 0f;
		}

		static float Keys(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
	}

	/// Unity's key codes (names and values as Unity has them; KeyCode.ToString() is shown to players).
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Exclaim = 33,
		DoubleQuote = 34,
		Hash = 35,
		Dollar = 36,
		Percent = 37,
		Ampersand = 38,
		Quote = 39,
		LeftParen = 40,
		RightParen = 41,
		Asterisk = 42,
		Plus = 43,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58,
		Semicolon = 59,
		Less = 60,
		Equals = 61,
		Greater = 62,
		Question = 63,
		At = 64,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		Caret = 94,
		Underscore = 95,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftCurlyBracket = 123,
		Pipe = 124,
		RightCurlyBracket = 125,
		Tilde = 126,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		KeypadEnter = 271,
		KeypadEquals = 272,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300,
		CapsLock = 301,
		ScrollLock = 302,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		RightCommand = 309,
		LeftCommand = 310,
		LeftWindows = 311,
		RightWindows = 312,
		AltGr = 313,
		Help = 315,
		Print = 316,
		SysReq = 317,
		Break = 318,
		Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}
}
