/*
 * Builds a mesh on this GameObject from a sequence of points, adding a MeshFilter and MeshRenderer
 * when they are missing. Each point becomes a vertex, and each run of four consecutive points adds
 * two triangles, whose winding reverseNormals flips.
 */
using UnityEngine;

public class ShapeDraw : MonoBehaviour {

	public Vector3[] shapeVertices = new Vector3[0];
	
	public Vector2[] shapeUV = new Vector2[0];
	
	public int[] shapeTriangles = new int[0];
	
	private Mesh shapeMesh;
	private GameObject shapeGO;
		
	public Material shapeMaterial;
		
	public bool reverseNormals = false;
	public Material shapeMat;
	
	private MeshFilter mf;
	private MeshRenderer mr;
	
	public void DrawShape(Vector3[] points)
	{	
		int v = points.Length;
		// Six indices are reserved per point, more than the loop fills: with 5 points t is 30 and
		// the loop writes 12, for i = 0 and 1; the rest keep their values, 0 on a fresh array.
		int t = (v) * 3 * 2;
		
		//create the arrays
		if(shapeVertices.Length != v) {
			shapeVertices = new Vector3[v];
		}
		
		// UVs are only resized here, never filled.
		if(shapeUV.Length != v) {
			shapeUV = new Vector2[v];
		}
		
		if(shapeTriangles.Length != t) {
			shapeTriangles = new int[t];
		}
		
		int currentTri = 0; //indexer for the current triangle
		
		for(int i = 0; i < v; i++) {
			shapeVertices[i] = points[i];
		}
		for(int i = 0; i < shapeVertices.Length - 3; i++) {
			int point1  = i;
			int point2  = i + 1;
			int point3  = i + 2;
			int point4  = i + 3;
			
			
			// For i = 0 the triangles are (0, 2, 3) and (0, 3, 1) here, and (1, 3, 0) and (3, 2,
			// 0) below: opposite windings, so the recalculated normals point the other way.
			if (reverseNormals)
			{
				shapeTriangles[currentTri] = point1;
				currentTri++;
				shapeTriangles[currentTri] = point3;
				currentTri++;
				shapeTriangles[currentTri] = point4;
				currentTri++;
				
				shapeTriangles[currentTri] = point1;
				currentTri++;
				shapeTriangles[currentTri] = point4;
				currentTri++;
				shapeTriangles[currentTri] = point2;
				currentTri++;
			}
			else
			{
				shapeTriangles[currentTri] = point2;
				currentTri++;
				shapeTriangles[currentTri] = point4;
				currentTri++;
				shapeTriangles[currentTri] = point1;
				currentTri++;
				
				shapeTriangles[currentTri] = point4;
				currentTri++;
				shapeTriangles[currentTri] = point3;
				currentTri++;
				shapeTriangles[currentTri] = point1;
				currentTri++;
			}
		}
		if(mf == null) {
			mf = gameObject.GetComponent<MeshFilter>();
		}
		if(mf == null) {
			mf = gameObject.AddComponent<MeshFilter>();
		}
		shapeMesh = mf.mesh;//so we can draw from this thing :/ ;;
		// Cleared first, so the old triangles do not refuse fewer vertices.
		shapeMesh.Clear();
		shapeMesh.vertices = shapeVertices;
		shapeMesh.triangles = shapeTriangles;
		shapeMesh.uv = shapeUV;
		
		if(mr == null) {
			mr = gameObject.GetComponent<MeshRenderer>();
		}
		if(mr == null) {
			mr = gameObject.AddComponent<MeshRenderer>();
		}
		mr.material = shapeMat;
		
		shapeMesh.RecalculateNormals();
		shapeMesh.RecalculateBounds();
	}
}
