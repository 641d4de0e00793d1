// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public struct Keyframe {
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0, 0) { }

		public Keyframe(float time, float value, float inTangent, float outTangent) {
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve {
		List<Keyframe> k = new List<Keyframe>();

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys) {
			k = keys.OrderBy(key => key.time).ToList();
		}

		// A copy, in time order.
		public Keyframe[] keys => k.ToArray();

		public int length => k.Count;

		// Cubic Hermite between the two keys around t, with their tangents; the end values outside.
		public float Evaluate(float t) {
			int n = k.Count;
			if (n == 0) return 0;
			if (t <= k[0].time) return k[0].value;
			if (t >= k[n - 1].time) return k[n - 1].value;
			int i = 1;
			while (k[i].time < t) i++;
			Keyframe a = k[i - 1], b = k[i];
			float d = b.time - a.time, s = (t - a.time) / d, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * d * a.outTangent
				+ (3 * s2 - 2 * s3) * b.value + (s3 - s2) * d * b.inTangent;
		}

		// The new key's index, or -1 when a key already sits at its time.
		public int AddKey(Keyframe key) {
			if (k.Exists(o => o.time == key.time)) return -1;
			int i = k.FindIndex(o => o.time > key.time);
			if (i < 0) i = k.Count;
			k.Insert(i, key);
			return i;
		}

		// As in Unity, a key already at the new time keeps the moved key at its old time.
		public int MoveKey(int index, Keyframe key) {
			if (k.Exists(o => o.time == key.time)) key.time = k[index].time;
			k.RemoveAt(index);
			return AddKey(key);
		}
	}
}
