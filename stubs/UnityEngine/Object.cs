// Stand-in for the Unity engine (UnityEngine): Object, its lifetime, Instantiate and the serializer's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public class Object {
		internal bool destroyed;
		// Behaviours in the order they were added: the frame calls them in this order.
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		// Objects handed to Destroy, removed at the end of the frame.
		internal static List<Object> pending = new List<Object>();
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public virtual string name { get; set; }

		// A destroyed object equals null and converts to false, as in Unity.
		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return !(o is null || o.destroyed);
		}

		public static void Destroy(Object o) {
			pending.Add(o);
		}

		/// <summary>
		/// Behaviours removed this way get no OnDisable or OnDestroy call here, whereas Unity runs
		/// those callbacks before the object goes.
		/// </summary>
		public static void DestroyImmediate(Object o) {
			if (o is GameObject g) {
				Kill(g);
			} else {
				var c = (Component)o;
				c.gameObject.components.Remove(c);
				Mark(c);
			}
		}

		static void Kill(GameObject g) {
			if (g.destroyed) return;
			foreach (Transform child in g.transform.children.ToArray()) Kill(child.gameObject);
			g.transform._parent?.children.Remove(g.transform);
			foreach (Component c in g.components) Mark(c);
			g.destroyed = true;
			GameObject.all.Remove(g);
		}

		static void Mark(Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour b) behaviours.Remove(b);
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			var found = new List<T>();
			foreach (GameObject g in GameObject.all) {
				if (!g.activeInHierarchy) continue;
				if (g is T t) found.Add(t);
				foreach (Component c in g.components) {
					if (c is T tc) found.Add(tc);
				}
			}
			return found.ToArray();
		}

		// Copies the object with its children and components. References into the copied hierarchy
		// are pointed at the copy; serialized arrays and Lists and the mesh are the copy's own.
		public static Object Instantiate(Object original) {
			// Only a GameObject is accepted here; a component throws InvalidCastException, whereas
			// Unity copies the component's GameObject and returns the matching component of the
			// copy.
			var src = (GameObject)original;
			var map = new Dictionary<Object, Object>();
			var made = new List<Component>();
			GameObject root = Copy(src, null, map, made);
			foreach (Component c in made) Remap(c, map);
			root.transform.lp = src.transform.position;
			root.transform.lr = src.transform.rotation;
			root.name = src.name + "(Clone)";
			GameObject.Wake(root);
			return root;
		}

		static GameObject Copy(GameObject s, Transform parent, Dictionary<Object, Object> map, List<Component> made) {
			var g = (GameObject)s.MemberwiseClone();
			g.components = new List<Component>();
			map[s] = g;
			GameObject.all.Add(g);
			foreach (Component c in s.components) {
				var k = (Component)c.MemberwiseClone();
				k.gameObject = g;
				g.components.Add(k);
				map[c] = k;
				made.Add(k);
				if (k is MonoBehaviour b) {
					b.awoken = b.started = false;
					behaviours.Add(b);
				}
			}
			g.transform = (Transform)map[s.transform];
			g.transform.children = new List<Transform>();
			g.transform._parent = parent;
			parent?.children.Add(g.transform);
			foreach (Transform child in s.transform.children) Copy(child.gameObject, g.transform, map, made);
			return g;
		}

		static void Remap(Component k, Dictionary<Object, Object> map) {
			if (k is Transform) return;
			if (k is MeshFilter mf && mf.m is not null) mf.m = (Mesh)mf.m.MemberwiseClone();
			for (Type t = k.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(Fields)) {
					object v = f.GetValue(k);
					if (v is Object o && map.TryGetValue(o, out Object copy)) {
						f.SetValue(k, copy);
					} else if (v is IList && (v is Array || f.FieldType.IsGenericType) && Serialized(f)) {
						IList l = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
						for (int i = 0; i < l.Count; i++) {
							if (l[i] is Object e && map.TryGetValue(e, out Object ec)) l[i] = ec;
						}
						f.SetValue(k, l);
					}
				}
			}
		}

		static bool Serialized(FieldInfo f) {
			return !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
		}

		// As Unity's serializer does: null serialized fields of the types it knows get empty values.
		internal static void Fill(object o, int depth) {
			for (Type t = o.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(Fields)) {
					if (!Serialized(f) || f.GetValue(o) != null) continue;
					object v = Empty(f.FieldType);
					if (v == null) continue;
					f.SetValue(o, v);
					if (depth < 7 && !(v is string) && !(v is IList)) Fill(v, depth + 1);
				}
			}
		}

		static object Empty(Type t) {
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(t) : null;
			bool serializable = t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t);
			return serializable && t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;
		}
	}
}
