/*
 * Keeps a list of control-point spheres as children and turns their local positions into a sampled
 * world-space line, optionally wound round the path, then into a ribbon or tube mesh. CreateCurve
 * makes the object and its points. BuildLine fills the cached line that BuildMesh and both lerp
 * queries read, and CheckLine rebuilds it when it is missing or subdivisions changed. Update
 * rebuilds every frame only while updateCurve is set. SaveCurve and LoadCurve carry the points and
 * every setting through a JSONObject, and loading rebuilds at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A smooth curve (Catmull-Rom) through its control points, drawn as a line of subdivisions + 1
/// world-space samples, optionally wound into a spiral and dressed with a ribbon or tube mesh.
/// </summary>
public class CurveObject : MonoBehaviour {
	public bool spiral;
	public bool reverseSpiral;
	public bool tube;
	public bool meshDisplay;
	public bool updateCurve;

	/// <summary>
	/// Each sample is moved round the path on a circle of spiralRadius × (1 − spiralTaper × t), so
	/// spiralTaper 1 shrinks the circle to nothing at the end.
	/// </summary>
	public float spiralRadius;
	public float spiralOffset;
	public float spiralTaper;
	public float spiralTwist;
	/// <summary>
	/// Used only when tube is on and the value is above 0, which adds an inward-facing second layer
	/// of this radius.
	/// </summary>
	public float innerRadius;
	/// <summary>
	/// Half the ribbon's width, or the tube's radius.
	/// </summary>
	public float radius = .5f;
	public float edgeOffset;
	/// <summary>
	/// Degrees the mesh cross-section rolls about the tangent by the end of the curve, growing
	/// linearly from 0.
	/// </summary>
	public float twist;
	/// <summary>
	/// The mesh radius at the end of the curve as a fraction of radius (1: no taper).
	/// </summary>
	public float taper = 1;
	/// <summary>
	/// Repeat and squish multiply the same texture coordinate, u along the curve and v across it,
	/// before the offsets are added.
	/// </summary>
	public float uRepeat = 1;
	public float vRepeat = 1;
	public float uSquish = 1;
	public float vSquish = 1;
	public float uOffset;
	public float vOffset;

	/// <summary>
	/// The line has subdivisions + 1 samples, and t is i / subdivisions, so at least 1 is needed.
	/// </summary>
	public int subdivisions = 20;
	/// <summary>
	/// With tube on, a ring's first and last vertex coincide (angles 0 and −2π), giving the texture
	/// a seam.
	/// </summary>
	public int widthDivisions = 2;

	/// <summary>
	/// Ignored while it has no keys; otherwise its value at t also scales the radius.
	/// </summary>
	public AnimationCurve taperCurve = new AnimationCurve();
	/// <summary>
	/// CurvePoint needs at least two points: with one, the segment index becomes −1.
	/// </summary>
	public List<GameObject> curveControlPoints = new List<GameObject>();

	public bool DisplayControlPointConnections { get; set; }

	/// <summary>
	/// Four points one unit apart along x, a straight line from 0 to 3.
	/// </summary>
	protected static readonly Vector3[] defaultPoints = {
		new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0)
	};

	// The drawn line, world space.
	Vector3[] line;

	public static CurveObject CreateCurve() {
		return CreateCurve<CurveObject>(defaultPoints);
	}

	public static CurveObject CreateCurve(Vector3[] points) {
		return CreateCurve<CurveObject>(points);
	}

	/// <summary>
	/// Generic so that a subclass such as PhysicsCurve gets its own component type with the same
	/// point set-up.
	/// </summary>
	protected static T CreateCurve<T>(Vector3[] points) where T : CurveObject, new() {
		T curve = new GameObject("Curve").AddComponent<T>();
		curve.SetControlPoints(points);
		return curve;
	}

	/// <summary>
	/// Old spheres go at once rather than at frame end. Clearing line makes the next CheckLine
	/// rebuild it, but the mesh waits for UpdateCurve.
	/// </summary>
	void SetControlPoints(Vector3[] points) {
		foreach (GameObject point in curveControlPoints) {
			DestroyImmediate(point);
		}
		curveControlPoints.Clear();
		for (int i = 0; i < points.Length; i++) {
			GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			point.name = "Point" + i;
			point.transform.parent = transform;
			point.transform.localPosition = points[i];
			point.transform.localScale = Vector3.one * .1f;
			curveControlPoints.Add(point);
		}
		line = null;
	}

	public virtual void Update() {
		if (updateCurve) {
			UpdateCurve();
		}
	}

	/// <summary>
	/// The line comes first because BuildMesh reads it.
	/// </summary>
	public void UpdateCurve() {
		BuildLine();
		if (meshDisplay) {
			BuildMesh();
		}
	}

	public void ToggleControlPointVisibility(bool visible) {
		foreach (GameObject point in curveControlPoints) {
			point.renderer.enabled = visible;
		}
	}

	/// <summary>
	/// Maps current linearly onto t, e.g. start 0, end 10, current 5 gives 0.5; CurvePoint holds
	/// values outside at the ends. Equal steps move unevenly where points are spaced unevenly, and
	/// the spiral is not included.
	/// </summary>
	public Vector3 GetCurveLerp(float start, float end, float current) {
		CheckLine();
		return CurvePoint((current - start) / (end - start));
	}

	/// <summary>
	/// Walks the sampled line by distance. With segment lengths 1 and 3 at fraction 0.5, left is 2;
	/// it passes the first segment leaving 1 and lands a third of the way along the second.
	/// Zero-length segments are skipped, rounding overshoot returns the last sample, and spiral
	/// offsets count because they are in line.
	/// </summary>
	public Vector3 GetCurveLengthDistributedLerp(float start, float end, float current) {
		CheckLine();
		float total = 0;
		for (int i = 1; i < line.Length; i++) {
			total += Vector3.Distance(line[i - 1], line[i]);
		}
		float left = Mathf.Clamp01((current - start) / (end - start)) * total;
		for (int i = 1; i < line.Length; i++) {
			float d = Vector3.Distance(line[i - 1], line[i]);
			if (d > 0 && left <= d) {
				return Vector3.Lerp(line[i - 1], line[i], left / d);
			}
			left -= d;
		}
		return line[line.Length - 1];
	}

	/// <summary>
	/// Only a missing line or a changed subdivisions triggers a rebuild here; after moving points
	/// or changing spiral settings, call UpdateCurve.
	/// </summary>
	void CheckLine() {
		if (line == null || line.Length != subdivisions + 1) {
			BuildLine();
		}
	}

	// The smooth curve at t (0..1, held within), world space.
	Vector3 CurvePoint(float t) {
		// With 4 points, t 0.5 gives f 1.5, segment 1 and u 0.5, between points 1 and 2; capping
		// seg at last − 1 lets t 1 land on the final point with u 1. End neighbours repeat the end
		// points, and the formula gives p1 at u 0 and p2 at u 1, so the curve passes through every
		// point.
		int last = curveControlPoints.Count - 1;
		float f = Mathf.Clamp01(t) * last;
		int seg = Math.Min(Mathf.FloorToInt(f), last - 1);
		float u = f - seg;
		Vector3 p0 = curveControlPoints[Math.Max(seg - 1, 0)].transform.localPosition;
		Vector3 p1 = curveControlPoints[seg].transform.localPosition;
		Vector3 p2 = curveControlPoints[seg + 1].transform.localPosition;
		Vector3 p3 = curveControlPoints[Math.Min(seg + 2, last)].transform.localPosition;
		Vector3 local = .5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u)
			+ (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
		return transform.TransformPoint(local);
	}

	// Vector3.up made perpendicular to the tangent.
	static Vector3 Normal(Vector3 tangent) {
		// The projection holds only for a unit tangent, which every caller normalizes first; a
		// vertical tangent leaves nothing, and normalizing that gives the zero vector, collapsing
		// spiral and width there.
		return (Vector3.up - Vector3.Dot(Vector3.up, tangent) * tangent).normalized;
	}

	void BuildLine() {
		line = new Vector3[subdivisions + 1];
		for (int i = 0; i <= subdivisions; i++) {
			float t = i / (float)subdivisions;
			line[i] = CurvePoint(t);
			if (spiral) {
				// A central difference at t ± 0.01; CurvePoint clamps t, so at the ends it is
				// one-sided.
				Vector3 tangent = (CurvePoint(t + .01f) - CurvePoint(t - .01f)).normalized;
				Vector3 normal = Normal(tangent);
				// a grows by 2π per turn: spiralOffset 0.25 starts a quarter turn round,
				// spiralTwist 3 winds three turns over the curve, and reverseSpiral winds the
				// other way.
				float a = 2 * Mathf.PI * (spiralOffset + spiralTwist * t);
				if (reverseSpiral) {
					a = -a;
				}
				// Sine and cosine over the normal and tangent × normal place the point on a circle
				// across the path.
				line[i] += spiralRadius * (1 - spiralTaper * t)
					* (Mathf.Sin(a) * normal + Mathf.Cos(a) * Vector3.Cross(tangent, normal));
			}
		}
	}

	// Rings of widthDivisions + 1 vertices across each line sample; with tube and an innerRadius a
	// second, inward-facing ring layer.
	void BuildMesh() {
		// The filter and renderer are added on first use.
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null) {
			mf = gameObject.AddComponent<MeshFilter>();
		}
		if (GetComponent<MeshRenderer>() == null) {
			gameObject.AddComponent<MeshRenderer>();
		}
		// With subdivisions 20 and widthDivisions 2, each layer has 21 rings of 3 vertices, 63 in
		// all, and 20 × 2 quads of 6 indices, 240.
		int w = widthDivisions + 1;
		int layers = tube && innerRadius > 0 ? 2 : 1;
		Vector3[] vertices = new Vector3[layers * line.Length * w];
		Vector2[] uv = new Vector2[vertices.Length];
		int[] triangles = new int[layers * subdivisions * widthDivisions * 6];
		int tri = 0;
		for (int l = 0; l < layers; l++) {
			for (int i = 0; i < line.Length; i++) {
				float t = i / (float)subdivisions;
				// Neighbour samples give the tangent, one-sided at the ends.
				Vector3 tangent = (line[Math.Min(i + 1, subdivisions)] - line[Math.Max(i - 1, 0)]).normalized;
				Vector3 normal = Normal(tangent);
				Vector3 center = line[i] + normal * edgeOffset;
				Quaternion turn = Quaternion.AngleAxis(twist * t, tangent);
				Vector3 binormal = turn * Vector3.Cross(tangent, normal);
				normal = turn * normal;
				// Radius 1 with taper 0.5 gives 1 at the start and 0.5 at the end; a keyed
				// taperCurve multiplies on top.
				float r = (l == 0 ? radius : innerRadius) * Mathf.Lerp(1, taper, t);
				if (taperCurve.length > 0) {
					r *= taperCurve.Evaluate(t);
				}
				for (int j = 0; j < w; j++) {
					float v = j / (float)widthDivisions;
					// The ring runs from the binormal away from the normal, so it faces outward with
					// the same winding that makes the ribbon face up.
					float a = -2 * Mathf.PI * v;
					// A ribbon spreads v from −r to r along the binormal.
					Vector3 offset = tube ? r * (Mathf.Cos(a) * binormal + Mathf.Sin(a) * normal) : Mathf.Lerp(-r, r, v) * binormal;
					// Vertices run layer by layer, ring by ring, then round the ring.
					int k = (l * line.Length + i) * w + j;
					// The line is in world space while the mesh is drawn through this transform,
					// so each vertex is turned back into local space.
					vertices[k] = transform.InverseTransformPoint(center + offset);
					uv[k] = new Vector2(t * uRepeat * uSquish + uOffset, v * vRepeat * vSquish + vOffset);
					// A quad needs a previous ring and a previous vertex in this one.
					if (i > 0 && j > 0) {
						// k - w - 1, k - w: previous ring; k - 1, k: this ring. The inner layer turns
						// the winding round.
						int p = l == 0 ? k - w : k - 1;
						int q = l == 0 ? k - 1 : k - w;
						triangles[tri++] = k - w - 1;
						triangles[tri++] = p;
						triangles[tri++] = q;
						triangles[tri++] = k;
						triangles[tri++] = q;
						triangles[tri++] = p;
					}
				}
			}
		}
		Mesh mesh = mf.mesh;
		// Vertices go in before the triangles that index them.
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Booleans are written as 1 or 0, and points in local space, the form LoadCurve reads back.
	/// </summary>
	public virtual JSONObject SaveCurve() {
		JSONObject json = JSONObject.Create();
		JSONObject points = JSONObject.arr;
		foreach (GameObject point in curveControlPoints) {
			Vector3 p = point.transform.localPosition;
			JSONObject pointJSON = JSONObject.Create();
			pointJSON.AddField("x", p.x);
			pointJSON.AddField("y", p.y);
			pointJSON.AddField("z", p.z);
			points.Add(pointJSON);
		}
		json.AddField("points", points);
		json.AddField("spiral", spiral ? 1 : 0);
		json.AddField("reverseSpiral", reverseSpiral ? 1 : 0);
		json.AddField("tube", tube ? 1 : 0);
		json.AddField("meshDisplay", meshDisplay ? 1 : 0);
		json.AddField("updateCurve", updateCurve ? 1 : 0);
		json.AddField("spiralRadius", spiralRadius);
		json.AddField("spiralOffset", spiralOffset);
		json.AddField("spiralTaper", spiralTaper);
		json.AddField("spiralTwist", spiralTwist);
		json.AddField("innerRadius", innerRadius);
		json.AddField("radius", radius);
		json.AddField("edgeOffset", edgeOffset);
		json.AddField("twist", twist);
		json.AddField("taper", taper);
		json.AddField("uRepeat", uRepeat);
		json.AddField("vRepeat", vRepeat);
		json.AddField("uSquish", uSquish);
		json.AddField("vSquish", vSquish);
		json.AddField("uOffset", uOffset);
		json.AddField("vOffset", vOffset);
		json.AddField("subdivisions", subdivisions);
		json.AddField("widthDivisions", widthDivisions);
		json.AddField("taperCurve", JSONTemplates.FromAnimationCurve(taperCurve));
		return json;
	}

	public virtual void LoadCurve(JSONObject json) {
		// Expects the keys SaveCurve writes. Points are set before the settings, and UpdateCurve
		// at the end rebuilds the line, plus the mesh when meshDisplay is on.
		List<JSONObject> pointList = json.GetField("points").list;
		Vector3[] points = new Vector3[pointList.Count];
		for (int i = 0; i < points.Length; i++) {
			points[i] = new Vector3(N(pointList[i], "x"), N(pointList[i], "y"), N(pointList[i], "z"));
		}
		SetControlPoints(points);
		spiral = N(json, "spiral") != 0;
		reverseSpiral = N(json, "reverseSpiral") != 0;
		tube = N(json, "tube") != 0;
		meshDisplay = N(json, "meshDisplay") != 0;
		updateCurve = N(json, "updateCurve") != 0;
		spiralRadius = N(json, "spiralRadius");
		spiralOffset = N(json, "spiralOffset");
		spiralTaper = N(json, "spiralTaper");
		spiralTwist = N(json, "spiralTwist");
		innerRadius = N(json, "innerRadius");
		radius = N(json, "radius");
		edgeOffset = N(json, "edgeOffset");
		twist = N(json, "twist");
		taper = N(json, "taper");
		uRepeat = N(json, "uRepeat");
		vRepeat = N(json, "vRepeat");
		uSquish = N(json, "uSquish");
		vSquish = N(json, "vSquish");
		uOffset = N(json, "uOffset");
		vOffset = N(json, "vOffset");
		// Stored as numbers, the counts are truncated back to int.
		subdivisions = (int)N(json, "subdivisions");
		widthDivisions = (int)N(json, "widthDivisions");
		taperCurve = JSONTemplates.ToAnimationCurve(json.GetField("taperCurve"));
		UpdateCurve();
	}

	static float N(JSONObject json, string key) {
		return json.GetField(key).n;
	}

	public void SaveToFile(string path) {
		// File.WriteAllText creates the file or replaces what it held.
		File.WriteAllText(path, SaveCurve().Print());
	}
}
