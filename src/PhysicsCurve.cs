/*
 * Gives PhysicsCurve its own CreateCurve, building the default four-point curve with a
 * PhysicsCurve component.
 */
using UnityEngine;

public class PhysicsCurve : CurveObject {
	public static new CurveObject CreateCurve() {
		return CreateCurve<PhysicsCurve>(defaultPoints);
	}
}
