// A small replacement for the game's JSON library (JSONTemplates): AnimationCurve to and from JSONObject.
using UnityEngine;

public static class JSONTemplates {
	/// <summary>
	/// An ARRAY with one OBJECT a key: time, value, inTangent, outTangent.
	/// </summary>
	public static JSONObject FromAnimationCurve(AnimationCurve curve) {
		JSONObject result = JSONObject.arr;
		foreach (Keyframe k in curve.keys) {
			JSONObject key = JSONObject.Create();
			key.AddField("time", k.time);
			key.AddField("value", k.value);
			key.AddField("inTangent", k.inTangent);
			key.AddField("outTangent", k.outTangent);
			result.Add(key);
		}
		return result;
	}

	public static AnimationCurve ToAnimationCurve(JSONObject obj) {
		Keyframe[] keys = new Keyframe[obj.list.Count];
		for (int i = 0; i < keys.Length; i++) {
			JSONObject key = obj.list[i];
			keys[i] = new Keyframe(key.GetField("time").n, key.GetField("value").n, key.GetField("inTangent").n, key.GetField("outTangent").n);
		}
		return new AnimationCurve(keys);
	}
}
