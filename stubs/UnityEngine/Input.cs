// Stand-in for the Unity engine (UnityEngine): Input (set by the driver), Screen, Time, PlayerPrefs, Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Only these nine key codes exist in this stub, with Unity's values; Unity's KeyCode defines
	/// many more, so other names fail to parse in GameScene.Run.
	/// </summary>
	public enum KeyCode { Backspace = 8, Space = 32, Less = 60, Greater = 62, A = 97, D = 100, T = 116, RightArrow = 275, LeftArrow = 276 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static bool[] mouse = new bool[5], lastMouse = new bool[5];
		static Vector2[] fingers = new Vector2[0], lastFingers = new Vector2[0];

		/// <summary>
		/// Settable here so the driver can place the pointer; Unity's Input.mousePosition is
		/// read-only and follows the device.
		/// </summary>
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; private set; } = new Touch[0];
		public static int touchCount => touches.Length;

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
		public static bool GetMouseButton(int button) => mouse[button];
		public static bool GetMouseButtonDown(int button) => mouse[button] && !lastMouse[button];
		public static bool GetMouseButtonUp(int button) => !mouse[button] && lastMouse[button];

		// Driver side: held input, read by the frames that follow.
		public static void SetKey(KeyCode key, bool held) {
			if (held) keys.Add(key);
			else keys.Remove(key);
		}

		public static void SetMouseButton(int button, bool held) {
			mouse[button] = held;
		}

		// Finger id = index. A finger that is gone reports Ended for one frame.
		public static void SetTouches(params Vector2[] positions) {
			fingers = (Vector2[])positions.Clone();
		}

		internal static void BeginFrame() {
			var t = new Touch[Math.Max(fingers.Length, lastFingers.Length)];
			for (int i = 0; i < t.Length; i++) {
				if (i >= fingers.Length) {
					t[i] = new Touch { fingerId = i, position = lastFingers[i], phase = TouchPhase.Ended };
				} else {
					bool still = i < lastFingers.Length && fingers[i].x == lastFingers[i].x && fingers[i].y == lastFingers[i].y;
					t[i] = new Touch { fingerId = i, position = fingers[i], phase = i >= lastFingers.Length ? TouchPhase.Began : still ? TouchPhase.Stationary : TouchPhase.Moved };
				}
			}
			touches = t;
		}

		internal static void EndFrame() {
			lastKeys = new HashSet<KeyCode>(keys);
			lastMouse = (bool[])mouse.Clone();
			lastFingers = fingers;
		}

		internal static void Reset() {
			keys.Clear();
			lastKeys.Clear();
			mouse = new bool[5];
			lastMouse = new bool[5];
			fingers = lastFingers = new Vector2[0];
			touches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen {
		public static int width { get; set; } = 800;
		public static int height { get; set; } = 600;
		public static int sleepTimeout { get; set; } = -2;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	// An in-memory store.
	public static class PlayerPrefs {
		static Dictionary<string, string> store = new Dictionary<string, string>();
		public static bool HasKey(string key) => store.ContainsKey(key);
		public static string GetString(string key) => store.TryGetValue(key, out string s) ? s : "";
		public static void SetString(string key, string value) => store[key] = value;
		public static void DeleteAll() => store.Clear();
	}

	// Writes to standard error. There is no renderer, so rays are not drawn.
	public static class Debug {
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		/// <summary>
		/// The context argument is ignored here, whereas Unity uses it to link the console message
		/// to that object.
		/// </summary>
		public static void LogError(object message, Object context) => LogError(message);
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}
}
