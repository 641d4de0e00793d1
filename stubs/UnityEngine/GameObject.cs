// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public enum PrimitiveType { Sphere, Cube }

	public sealed class GameObject : Object {
		// Every live GameObject, in the order it was made.
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		bool active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			all.Add(this);
		}

		public Transform transform { get; internal set; }
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform._parent is null || transform._parent.gameObject.activeInHierarchy);
		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();

		public void SetActive(bool value) {
			active = value;
			if (value) Wake(this);
		}

		// Awake for behaviours not yet woken by the engine, on this object and its children, once active.
		internal static void Wake(GameObject g) {
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) {
				if (c is MonoBehaviour b && !b.awoken && !b.destroyed) {
					b.awoken = true;
					EngineLoop.Call(b, "Awake");
				}
			}
			foreach (Transform child in g.transform.children.ToArray()) Wake(child.gameObject);
		}

		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			// A box collider fits itself to the mesh, as in Unity.
			if (c is BoxCollider box && GetComponent<MeshFilter>() is MeshFilter mf && mf.m is not null) {
				box.center = mf.m.bounds.center;
				box.size = mf.m.bounds.size;
			}
			if (c is MonoBehaviour b) {
				behaviours.Add(b);
				Fill(b, 0);
				if (activeInHierarchy) {
					b.awoken = true;
					EngineLoop.Call(b, "Awake");
				}
			}
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T t) return t;
			}
			return default;
		}

		public T[] GetComponentsInChildren<T>() {
			var found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) {
			if (!activeInHierarchy) return;
			foreach (Component c in components) {
				if (c is T t) found.Add(t);
			}
			foreach (Transform child in transform.children) child.gameObject.Collect(found);
		}

		public static GameObject Find(string name) {
			foreach (GameObject g in all) {
				if (g.name == name && g.activeInHierarchy) return g;
			}
			return null;
		}

		// A blank placeholder: a unit box mesh (bounds +-0.5), a renderer and a box collider.
		public static GameObject CreatePrimitive(PrimitiveType type) {
			var g = new GameObject(type.ToString());
			Mesh mesh = g.AddComponent<MeshFilter>().mesh;
			var v = new Vector3[8];
			for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - .5f, (i >> 1 & 1) - .5f, (i >> 2) - .5f);
			mesh.vertices = v;
			mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7 };
			g.AddComponent<MeshRenderer>();
			g.AddComponent<BoxCollider>();
			return g;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Renderer renderer => gameObject.GetComponent<Renderer>();
		public Collider collider => gameObject.GetComponent<Collider>();
		public AudioSource audio => gameObject.GetComponent<AudioSource>();
		public Animation animation => gameObject.GetComponent<Animation>();

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return gameObject.GetComponentsInChildren<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		// Set when the engine (not the game's own code) has called Awake / Start.
		internal bool awoken, started;

		// Runs to the first yield now; the rest resumes once a frame, after Update.
		public void StartCoroutine(IEnumerator routine) {
			if (EngineLoop.Step(routine)) EngineLoop.coroutines.Add((this, routine));
		}
	}
}
