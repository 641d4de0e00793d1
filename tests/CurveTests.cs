/*
 * Exercises the curve components by building them in code and stepping the shared EngineLoop, so
 * every check reads state after whole frames have run. Each test first calls EngineLoop.Reset. The
 * tests cover keyframed curve animation and its JSON round trip, a collection of curves walked by
 * a follower and saved to a folder, placement of objects by length along a curve, strip meshes
 * from point lists, and the spiral offset of a drawn line.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CurveTests {
	/// <summary>
	/// Runs n frames; the timings below are counted in these frames.
	/// </summary>
	static void Frames(int n) {
		for (int i = 0; i < n; i++) {
			EngineLoop.RunFrame();
		}
	}

	[Fact]
	public void AnimatedCurvePlaysStoredKeysAndKeepsThemThroughSaveAndLoad() {
		EngineLoop.Reset();
		JSONObject shape = CurveObject.CreateCurve(new[] { Vector3.zero, Vector3.right, new Vector3(2, 0, 0) }).SaveCurve();
		AnimatedCurve a = new GameObject("Anim").AddComponent<AnimatedCurve>();
		a.LoadCurve(shape);
		a.radius = 1;
		a.SetStartKeys();
		a.StoreDataKey(1, new DataStore { str = "radius", n = 3 });
		a.StoreDataKey(1, new DataStore { str = "curvePointPos", i = 1, v3 = new Vector3(1, 4, 0) });
		// Keys now exist at time 0 (radius 1, point 1 at y 0) and time 1 (radius 3, point 1 at y
		// 4); with timeStep .25, two frames reach time .5, where both are halfway: radius 2 and y
		// 2. Point 0 got no later key, so it stays at zero.
		a.play = true;
		a.simulate = true;
		a.timeStep = .25f;
		a.endTime = 1;
		Frames(2);
		Assert.Equal(2, a.radius, 3);
		Assert.Equal(new Vector3(1, 2, 0), a.curveControlPoints[1].transform.localPosition);
		Assert.Equal(Vector3.zero, a.curveControlPoints[0].transform.localPosition);
		Frames(2);
		Assert.Equal(3, a.radius, 3);
		Assert.Equal(4, a.curveControlPoints[1].transform.localPosition.y, 3);
		// Past endTime the playback starts over.
		Frames(1);
		// Frame five would reach 1.25, past endTime 1, so playback wraps back to the first keys
		// and radius is 1 again.
		Assert.Equal(1, a.radius, 3);

		AnimatedCurve b = new GameObject("Loaded").AddComponent<AnimatedCurve>();
		// The save goes through Print and JSONObject.Create, so the keys must survive as text;
		// attribute entries keep the order they were first stored in.
		b.LoadCurve(JSONObject.Create(a.SaveCurve().Print()));
		Assert.Equal(new[] { "radius", "curvePointPos" }, b.animAttrs);
		Assert.Equal(3, b.curveControlPoints.Count);
		Assert.Equal(new[] { 1f, 3f }, b.animAttrData[0].n.keys.Select(k => k.value));
		Assert.Equal(new[] { 0f, 1f }, b.animAttrData[0].n.keys.Select(k => k.time));
		Assert.Equal(1, b.animAttrData[1].i);
		Assert.Equal(new[] { 0f, 4f }, b.animAttrData[1].y.keys.Select(k => k.value));

		// Point 0's entry sits at position 2, after radius (i 0); its later key and tube's bool play back.
		a.StoreDataKey(1, new DataStore { str = "curvePointPos", i = 0, v3 = new Vector3(0, -2, 0) });
		a.StoreDataKey(2, new DataStore { str = "curvePointPos", i = 0, v3 = new Vector3(0, -4, 0) });
		a.StoreDataKey(1, new DataStore { str = "tube", b = true });
		// At 1.5, point 0 lies halfway between its keys -2 and -4, giving -3; radius is past its
		// last key at 1 and holds 3.
		a.TimedIndexEval(1.5f);
		Assert.Equal(-3, a.curveControlPoints[0].transform.localPosition.y, 3);
		Assert.Equal(3, a.radius, 3);
		Assert.True(a.tube);
	}

	[Fact]
	public void CurveCollectionFollowerMovesAlongAndCurvesRoundTripThroughAFolder() {
		EngineLoop.Reset();
		CurveCollection c = new GameObject("Collection").AddComponent<CurveCollection>();
		CurveObject first = c.CreateCurve();
		Assert.IsType<PhysicsCurve>(c.CreatePhysicsCurve());
		// The second curve is moved to z 5, so the follower's z shows which curve it is on.
		c.curveList[1].transform.position = new Vector3(0, 0, 5);
		Frames(100);
		Vector3 early = c.follower.transform.position;
		Frames(100);
		Assert.True(c.follower.transform.position.x > early.x);
		Assert.Equal(0, c.follower.transform.position.z, 3);
		// Each of the two curves lasts 10 s; at 12 s the follower is on the second.
		Frames(400);
		Assert.Equal(5, c.follower.transform.position.z, 3);
		// From 10 s to 30 s, 15 s is halfway along the first curve.
		Assert.Equal(new Vector3(1.5f, 0, 0), c.GetCurveCollectionLerp(10, 30, 15));

		first.curveControlPoints[0].transform.localPosition = new Vector3(0, 7, 0);
		c.SetCurveSubdivision(8);
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(dir);
		// Save and load share one fresh temporary folder, removed in finally even if either
		// throws; loading leaves exactly two curves, not four.
		try {
			c.SaveAllCurves(dir);
			c.LoadFromDirectory(dir);
		} finally {
			Directory.Delete(dir, true);
		}
		Assert.Equal(2, c.curveList.Count);
		// Sorted, because the order in which the files load is not asserted.
		Assert.Equal(new[] { 0f, 7f }, c.curveList.Select(co => co.curveControlPoints[0].transform.localPosition.y).OrderBy(y => y));
		foreach (CurveObject co in c.curveList) {
			Assert.Equal(8, co.subdivisions);
			Assert.Equal(new[] { 1f, 2f, 3f }, co.curveControlPoints.Skip(1).Select(p => p.transform.localPosition.x));
		}
	}

	[Fact]
	public void PopulatorPlacesByLengthSpreadsEvenlyClampsAndSkipsDestroyed() {
		EngineLoop.Reset();
		// Uneven spacing: the middle of the length (x = 3) is not the middle of the parameter.
		CurveObject curve = CurveObject.CreateCurve(new[] { Vector3.zero, Vector3.right, new Vector3(2, 0, 0), new Vector3(6, 0, 0) });
		CurvePopulator pop = curve.gameObject.AddComponent<CurvePopulator>();
		pop.updatePlacement = true;
		Transform[] t = Enumerable.Range(0, 3).Select(i => new GameObject("Placed" + i).transform).ToArray();
		foreach (Transform p in t) {
			pop.AddObject(p);
		}
		pop.objectPlacement[0] = .5f;
		pop.objectPlacement[1] = 1.5f;
		Frames(1);
		Assert.Equal(3, t[0].position.x, 3);
		Assert.Equal(6, t[1].position.x, 3);
		Assert.Equal(0, t[2].position.x, 3);

		UnityEngine.Object.Destroy(t[0].gameObject);
		Frames(1);
		// With t[0] destroyed, placeEvenly spreads the two left at 1/2 and 2/2 of the length, x 3
		// and x 6; the destroyed one keeps its last place.
		pop.placeEvenly = true;
		Frames(1);
		Assert.Equal(3, t[1].position.x, 3);
		Assert.Equal(6, t[2].position.x, 3);
		Assert.Equal(3, t[0].position.x, 3);
	}

	[Fact]
	public void ShapeDrawJoinsEachFourPointsAndReverseFlipsTheWinding() {
		EngineLoop.Reset();
		ShapeDraw s = new GameObject("Shape").AddComponent<ShapeDraw>();
		Vector3[] pts = Enumerable.Range(0, 5).Select(i => new Vector3(i, i % 2, 0)).ToArray();
		// Points alternate y 0 and 1 along x. Each start i yields triangles (i+1, i+3, i) and
		// (i+3, i+2, i): for i 0 that is 1,3,0 and 3,2,0, for i 1 it is 2,4,1 and 4,3,1.
		s.DrawShape(pts);
		Mesh mesh = s.GetComponent<MeshFilter>().mesh;
		Assert.Equal(pts, mesh.vertices);
		Assert.Equal(30, mesh.triangles.Length);
		Assert.Equal(new[] { 1, 3, 0, 3, 2, 0, 2, 4, 1, 4, 3, 1, 0 }, mesh.triangles.Take(13));
		// Reversed, the same quads come out as (i, i+2, i+3) and (i, i+3, i+1).
		s.reverseNormals = true;
		s.DrawShape(pts);
		Assert.Equal(new[] { 0, 2, 3, 0, 3, 1, 1, 3, 4, 1, 4, 2 }, s.GetComponent<MeshFilter>().mesh.triangles.Take(12));
		// A shorter list replaces the vertices rather than adding to them.
		s.DrawShape(pts.Take(4).ToArray());
		Assert.Equal(pts.Take(4), s.GetComponent<MeshFilter>().mesh.vertices);
	}

	[Fact]
	public void SpiralMakesAStraightLineASineWaveShiftedByTheOffset() {
		EngineLoop.Reset();
		CurveObject curve = CurveObject.CreateCurve();
		curve.spiral = true;
		curve.spiralRadius = 2;
		curve.spiralTwist = 1;
		curve.subdivisions = 8;
		curve.meshDisplay = true;
		// Twist 1 over 8 subdivisions makes one full turn, so ring i sits at angle 2π(offset +
		// i/8); offset .25 shifts every ring a quarter turn.
		foreach (float offset in new[] { 0f, .25f }) {
			curve.spiralOffset = offset;
			curve.UpdateCurve();
			// With widthDivisions 2 the middle vertex of each ring sits on the drawn line.
			Vector3[] v = curve.GetComponent<MeshFilter>().mesh.vertices;
			for (int i = 0; i <= 8; i++) {
				Assert.Equal(2 * Mathf.Sin(2 * Mathf.PI * (offset + i / 8f)), v[i * 3 + 1].y, 3);
			}
		}
	}
}
