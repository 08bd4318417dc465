// Stand-in for the game engine's API: only what this project calls, headless. The host feeds
// keys, mouse buttons and the mouse position between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>(), fed = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float> { { "Mouse ScrollWheel", 0f } };
		static Vector3 lastMouse;
		static Vector3 mouseDelta;
		static int resetFrame = -1;

		// The host's table of button names; it may add its own.
		public static readonly Dictionary<string, KeyCode> buttons = new Dictionary<string, KeyCode>
		{
			{ "Fire1", KeyCode.Mouse0 }, { "Fire2", KeyCode.Mouse1 }, { "Fire3", KeyCode.Mouse2 }, { "Jump", KeyCode.Space }
		};

		public static Vector3 mousePosition;

		// Stand-in only: the host presses and releases keys and sets axes such as "Mouse ScrollWheel".
		public static void SetKey(KeyCode key, bool down) { if (down) fed.Add(key); else fed.Remove(key); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void ReleaseAll()
		{
			fed.Clear();
			foreach (string name in new List<string>(axes.Keys)) axes[name] = 0f;
		}

		internal static void BeginFrame()
		{
			before.Clear();
			before.UnionWith(held);
			held.Clear();
			held.UnionWith(fed);
			mouseDelta = mousePosition - lastMouse;
			lastMouse = mousePosition;
		}

		static bool Blocked { get { return resetFrame == Player.frameCount; } }

		public static bool GetKey(KeyCode key) { return !Blocked && held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return !Blocked && held.Contains(key) && !before.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !Blocked && !held.Contains(key) && before.Contains(key); }

		public static bool anyKey { get { return !Blocked && held.Count > 0; } }

		public static bool anyKeyDown
		{
			get
			{
				if (Blocked) return false;
				foreach (KeyCode k in held) if (!before.Contains(k)) return true;
				return false;
			}
		}

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		static KeyCode Button(string name)
		{
			KeyCode key;
			if (!buttons.TryGetValue(name, out key)) throw new ArgumentException("Input Button " + name + " is not setup.");
			return key;
		}

		public static bool GetButtonDown(string name) { return GetKeyDown(Button(name)); }
		public static bool GetButtonUp(string name) { return GetKeyUp(Button(name)); }

		public static float GetAxisRaw(string name)
		{
			if (Blocked) return 0f;
			switch (name)
			{
				// Only the arrow keys count here; Unity's default axes also read A and D, and W
				// and S for Vertical.
				case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse X": return mouseDelta.x * 0.1f;
				case "Mouse Y": return mouseDelta.y * 0.1f;
			}
			float value;
			if (axes.TryGetValue(name, out value)) return value;
			throw new ArgumentException("Input Axis " + name + " is not setup.");
		}

		/// <summary>
		/// This returns the raw value with no smoothing; Unity's GetAxis eases toward key input
		/// over a few frames.
		/// </summary>
		public static float GetAxis(string name) { return GetAxisRaw(name); }

		// Input reads as released for the rest of this frame.
		public static void ResetInputAxes() { resetFrame = Player.frameCount; }
	}
}
