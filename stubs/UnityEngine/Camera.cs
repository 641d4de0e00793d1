// Stand-in for the Unity engine (UnityEngine): Camera projection, Physics.RaycastAll and colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	// Looks along its transform's forward; a screen point's z is the distance along forward.
	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;

		public static Camera main {
			get {
				foreach (GameObject g in GameObject.all) {
					if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
				}
				return null;
			}
		}

		// Half the view's width and height at distance d.
		Vector2 Half(float d) {
			float h = orthographic ? orthographicSize : d * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(h * Screen.width / Screen.height, h);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector2 h = Half(position.z);
			var local = new Vector3((position.x / Screen.width * 2 - 1) * h.x, (position.y / Screen.height * 2 - 1) * h.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 h = Half(local.z);
			return new Vector3((local.x / h.x + 1) / 2 * Screen.width, (local.y / h.y + 1) / 2 * Screen.height, local.z);
		}

		// From the point on the near plane: away from the camera, or along forward when orthographic.
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
	}

	public static class Physics {
		// Every enabled collider on an active object of a layer in the mask whose world bounds the ray enters.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
			var hits = new List<RaycastHit>();
			foreach (GameObject g in GameObject.all) {
				if (!g.activeInHierarchy || (layerMask & 1 << g.layer) == 0) continue;
				foreach (Component c in g.components) {
					if (c is Collider col && col.enabled && Enter(ray, col.bounds, out float t) && t <= maxDistance) {
						hits.Add(new RaycastHit { collider = col, point = ray.origin + ray.direction * t });
					}
				}
			}
			return hits.ToArray();
		}

		// Slab test; a ray that starts inside the box does not hit it, as in Unity.
		static bool Enter(Ray r, Bounds b, out float t) {
			float t1 = float.PositiveInfinity;
			t = float.NegativeInfinity;
			Vector3 mn = b.min, mx = b.max;
			return Slab(r.origin.x, r.direction.x, mn.x, mx.x, ref t, ref t1) && Slab(r.origin.y, r.direction.y, mn.y, mx.y, ref t, ref t1)
				&& Slab(r.origin.z, r.direction.z, mn.z, mx.z, ref t, ref t1) && t >= 0;
		}

		static bool Slab(float o, float d, float mn, float mx, ref float t0, ref float t1) {
			if (d == 0) return o >= mn && o <= mx;
			float a = (mn - o) / d, b = (mx - o) / d;
			t0 = MathF.Max(t0, MathF.Min(a, b));
			t1 = MathF.Min(t1, MathF.Max(a, b));
			return t0 <= t1;
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public Bounds bounds => Bounds.World(transform, Local);
		internal virtual Bounds Local => new Bounds(Vector3.zero, Vector3.zero);
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal override Bounds Local => new Bounds(center, size);
	}
}
