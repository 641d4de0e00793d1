// Stand-in for the Unity engine (UnityEngine): Transform, local values composed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = Quaternion.Norm(value); }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position {
			get => _parent is null ? lp : _parent.TransformPoint(lp);
			set => lp = _parent is null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation {
			get => _parent is null ? lr : _parent.rotation * lr;
			set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		/// <summary>
		/// lossyScale here is the componentwise product of the local scales up the parent chain,
		/// ignoring rotation; Unity derives it from the world matrix, so the two differ under a
		/// rotated parent with uneven scale.
		/// </summary>
		public Vector3 lossyScale => _parent is null ? ls : Vector3.Mul(_parent.lossyScale, ls);
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward => rotation * Vector3.forward;

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent {
			get => _parent;
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				ls = value is null ? s : Vector3.Div(s, value.lossyScale);
				GameObject.Wake(gameObject);
			}
		}

		public Vector3 TransformPoint(Vector3 p) {
			p = lp + lr * Vector3.Mul(ls, p);
			return _parent is null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			if (_parent is not null) p = _parent.InverseTransformPoint(p);
			return Vector3.Div(Quaternion.Inverse(lr) * (p - lp), ls);
		}

		public IEnumerator GetEnumerator() {
			return children.ToArray().GetEnumerator();
		}
	}
}
