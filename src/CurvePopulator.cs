/*
 * Each frame, when updatePlacement is set, places every transform in placedObjects at a fraction
 * of the length of the CurveObject's line, and can turn it to follow the line. AddObject keeps the
 * three lists in step, so index i holds one object's transform, fraction and Euler offset.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps objects on the drawn line of the CurveObject on the same GameObject.
/// </summary>
public class CurvePopulator : MonoBehaviour {
	public List<Transform> placedObjects = new List<Transform>();
	/// <summary>
	/// Each object's fraction of the drawn line's length (held within 0 to 1 when placed).
	/// </summary>
	public List<float> objectPlacement = new List<float>();
	public List<Vector3> orientationOffsets = new List<Vector3>();

	public bool updatePlacement;
	public bool placeEvenly;
	public bool orientObjects;
	public bool useOrientationOffsets;

	CurveObject curve;

	public void AddObject(Transform placed) {
		placedObjects.Add(placed);
		objectPlacement.Add(0);
		orientationOffsets.Add(Vector3.zero);
	}

	void Update() {
		if (!updatePlacement) {
			return;
		}
		if (curve == null) {
			curve = GetComponent<CurveObject>();
		}
		for (int i = 0; i < placedObjects.Count; i++) {
			if (!placedObjects[i]) {
				continue;
			}
			float fraction = objectPlacement[i];
			if (placeEvenly) {
				// Ignores stored fractions: three objects get 0, .5 and 1, and a lone object gets
				// .5.
				fraction = placedObjects.Count > 1 ? i / (float)(placedObjects.Count - 1) : .5f;
			}
			fraction = Mathf.Clamp01(fraction);
			placedObjects[i].position = curve.GetCurveLengthDistributedLerp(0, 1, fraction);
			if (orientObjects) {
				// The direction runs from a point .01 behind to a point .01 ahead.
				Vector3 tangent = curve.GetCurveLengthDistributedLerp(0, 1, fraction + .01f)
					- curve.GetCurveLengthDistributedLerp(0, 1, fraction - .01f);
				// Turns the object so that its local x axis points along the line.
				Quaternion rotation = Quaternion.FromToRotation(Vector3.right, tangent);
				if (useOrientationOffsets) {
					// Multiplying on the right applies the offset in the object's own turned
					// frame.
					rotation = rotation * Quaternion.Euler(orientationOffsets[i]);
				}
				placedObjects[i].rotation = rotation;
			}
		}
	}
}
