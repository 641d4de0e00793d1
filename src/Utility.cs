using UnityEngine;

public static class Utility {
	/// <summary>
	/// The world bounds of every renderer at and under the transform together, or a zero-size box at
	/// the transform's position when there is none.
	/// </summary>
	public static Bounds MetaBounds(Transform trans) {
		Renderer[] renderers = trans.GetComponentsInChildren<Renderer>();
		if (renderers.Length == 0) {
			return new Bounds(trans.position, Vector3.zero);
		}
		Bounds bounds = renderers[0].bounds;
		for (int i = 1; i < renderers.Length; i++) {
			bounds.Encapsulate(renderers[i].bounds);
		}
		return bounds;
	}

	public static void OmniDestroy(GameObject go) {
		Object.DestroyImmediate(go);
	}

	/// <summary>
	/// Puts the object and all its descendants on the layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer) {
		go.layer = layer;
		foreach (Transform child in go.transform) {
			SetLayerRecursively(child.gameObject, layer);
		}
	}
}
