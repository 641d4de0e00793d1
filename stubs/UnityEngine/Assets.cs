// Stand-in for the Unity engine (UnityEngine): meshes, renderers, materials, text, audio and animation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Mesh : Object {
		// Arrays are copied in and out, as Unity does.
		Vector3[] v = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		public Bounds bounds;

		// As in Unity, vertices fewer than the triangles use are refused and the old ones kept.
		public Vector3[] vertices {
			get => (Vector3[])v.Clone();
			set {
				if (System.Array.Exists(tris, t => t >= value.Length)) {
					Debug.LogError("Mesh: the triangles use more vertices than given");
					return;
				}
				v = (Vector3[])value.Clone();
			}
		}
		public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }

		// Setting triangles recalculates the bounds, as in Unity.
		public int[] triangles {
			get => (int[])tris.Clone();
			set {
				tris = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		public void Clear() {
			v = new Vector3[0];
			uvs = new Vector2[0];
			tris = new int[0];
		}

		// Normals are not kept: nothing reads them.
		public void RecalculateNormals() { }

		public void RecalculateBounds() {
			if (v.Length == 0) {
				bounds = new Bounds();
				return;
			}
			Vector3 mn = v[0], mx = v[0];
			foreach (Vector3 p in v) {
				mn = Vector3.Min(mn, p);
				mx = Vector3.Max(mx, p);
			}
			bounds = new Bounds((mn + mx) / 2, mx - mn);
		}
	}

	public class MeshFilter : Component {
		internal Mesh m;
		// Reading mesh with none assigned makes a new one, as in Unity.
		public Mesh mesh { get => m ??= new Mesh(); set => m = value; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;

		// World box of the MeshFilter's mesh bounds; a zero-size box at the position without one.
		public Bounds bounds {
			get {
				MeshFilter mf = gameObject.GetComponent<MeshFilter>();
				return mf is null ? new Bounds(transform.position, Vector3.zero) : Bounds.World(transform, mf.mesh.bounds);
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object { }

	public class Texture2D : Object {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		public int width { get; }
		public int height { get; }
	}

	public class TextAsset : Object { }

	public class TextMesh : Component {
		public string text;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour {
		public AudioClip clip;
	}

	public class AnimationClip : Object { }

	public class AnimationState {
		public AnimationClip clip;
		public string name;
	}

	public class Animation : Behaviour, IEnumerable {
		List<AnimationState> states = new List<AnimationState>();

		public int GetClipCount() {
			return states.Count;
		}

		public void AddClip(AnimationClip clip, string newName) {
			states.Add(new AnimationState { clip = clip, name = newName });
		}

		public IEnumerator GetEnumerator() {
			return states.ToArray().GetEnumerator();
		}
	}
}
