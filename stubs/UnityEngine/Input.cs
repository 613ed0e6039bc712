// Stand-in for UnityEngine (Unity's engine): Input as the host sets it each frame (pointer, keys, typed text),
// with the one touch a phone reports while the pointer is held; Touch, TouchPhase, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 mouse, lastMouse;
		static bool held, wasHeld;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		// text typed this frame, for the focused text field
		internal static string typed = string.Empty;

		// host: pointer position (origin bottom-left) and whether the left button is down
		public static void SetMouse(float x, float y, bool held)
		{
			mouse = new Vector3(x, y, 0);
			Input.held = held;
		}
		// host: a key pressed this frame
		public static void SetKeyDown(KeyCode key) { keys.Add(key); }
		// host: text typed this frame ("\b" deletes a character)
		public static void Type(string text) { typed += text; }

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
		public static bool GetButtonDown(string name) { return name == "Fire1" && GetMouseButtonDown(0); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		// a touch from the press frame to the release frame
		public static int touchCount { get { return held || wasHeld ? 1 : 0; } }
		public static Touch[] touches
		{
			get
			{
				if (touchCount == 0)
					return new Touch[0];
				Touch t = new Touch { deltaTime = Time.deltaTime };
				t.deltaPosition = wasHeld ? (Vector2)(mouse - lastMouse) : Vector2.zero;
				t.phase = !wasHeld ? TouchPhase.Began : !held ? TouchPhase.Ended : t.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
				return new[] { t };
			}
		}

		internal static void EndFrame()
		{
			wasHeld = held;
			lastMouse = mouse;
			keys.Clear();
			typed = string.Empty;
		}

		internal static void ResetState()
		{
			mouse = lastMouse = Vector3.zero;
			held = wasHeld = false;
			keys.Clear();
			typed = string.Empty;
		}
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 deltaPosition;
		public float deltaTime;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { JoystickButton14 = 364, JoystickButton15 = 365 }
}
