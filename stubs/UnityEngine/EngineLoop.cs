// Stand-in for the Unity engine (UnityEngine): the driver that runs frames (not Unity's API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class EngineLoop {
		internal static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// One frame: time, touches, Start, FixedUpdate, Update, coroutines, destroys, then input for Down/Up.
		public static void RunFrame() {
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			// Coroutines started during this frame first resume in the next one.
			int running = coroutines.Count;
			MonoBehaviour[] all = Object.behaviours.ToArray();
			foreach (MonoBehaviour b in all) {
				if (Live(b) && !b.started) {
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in all) {
				if (Live(b) && b.started) Call(b, "FixedUpdate");
			}
			foreach (MonoBehaviour b in all) {
				if (Live(b) && b.started) Call(b, "Update");
			}
			var kept = new List<(MonoBehaviour, IEnumerator)>();
			foreach (var c in coroutines.GetRange(0, running)) {
				if (c.owner && c.owner.gameObject.activeInHierarchy && Step(c.routine)) kept.Add(c);
			}
			kept.AddRange(coroutines.GetRange(running, coroutines.Count - running));
			coroutines = kept;
			Object[] dying = Object.pending.ToArray();
			Object.pending.Clear();
			foreach (Object o in dying) Object.DestroyImmediate(o);
			Input.EndFrame();
		}

		// Destroys every object and resets Time, Input, Screen, PlayerPrefs (and the Random seed).
		public static void Reset() {
			foreach (GameObject g in GameObject.all.ToArray()) Object.DestroyImmediate(g);
			Object.behaviours.Clear();
			Object.pending.Clear();
			coroutines.Clear();
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			Input.Reset();
			Screen.width = 800;
			Screen.height = 600;
			Screen.sleepTimeout = -2;
			PlayerPrefs.DeleteAll();
			Random.rng = new System.Random(0);
		}

		static bool Live(MonoBehaviour b) {
			return b && b.enabled && b.gameObject.activeInHierarchy;
		}

		// Calls the most derived method of that name with no parameters, private or public, if any.
		// An exception is logged and the frame goes on, as in Unity.
		internal static void Call(MonoBehaviour b, string name) {
			Type type = b.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo m)) {
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[(type, name)] = m;
			}
			try {
				m?.Invoke(b, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}

		internal static bool Step(IEnumerator routine) {
			try {
				return routine.MoveNext();
			} catch (Exception e) {
				Debug.LogError(e);
				return false;
			}
		}
	}
}
