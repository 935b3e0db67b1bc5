/*
 * Builds a band mesh of four segments, either curved around the origin (createArcMesh) or straight
 * along x (createMesh). The band spans from distance to distance + 4 on the -z side. The ptn
 * number picks the sequence of texture u values across the four segments, which changes how the
 * texture repeats or reverses along the band. Both builders append to the same vertex, UV and
 * index lists, which are never cleared, so a second call also includes the earlier segments. Each
 * call creates a new Mesh and assigns it to the MeshFilter if one exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseAreaPerimeterMesh : MonoBehaviour
{
	/// <summary>
	/// The most recently created Mesh. OnDestroy destroys it because meshes created in code are not
	/// freed with the GameObject.
	/// </summary>
	Mesh mesh;
	
	// メッシュ生成用の配列
	List<Vector3>	vertices = new List<Vector3>();
	List<Vector2>	uv = new List<Vector2>();
	List<int>		triangles = new List<int>();
	
	void OnDestroy()
	{
		if (mesh != null) {
			Destroy(mesh);
			mesh = null;
		}
	}
	
	/// <summary>
	/// Appends one quad of a ring between angle0 and angle1 in degrees, measured from -z toward +x.
	/// Example: angle 0 places points at (0,0,-radius), and angle 90 places them at (radius,0,0).
	/// </summary>
	void addArcVertices(float angle0, float angle1, float inRadius, float outRadius, float u0, float u1)
	{
		int vertexIndex = vertices.Count;
		triangles.Add(vertexIndex + 0);
		triangles.Add(vertexIndex + 1);
		triangles.Add(vertexIndex + 2);
		triangles.Add(vertexIndex + 1);
		triangles.Add(vertexIndex + 3);
		triangles.Add(vertexIndex + 2);
		
		float rad0 = Mathf.Deg2Rad * angle0;
		float sin0 = Mathf.Sin(rad0);
		float cos0 = Mathf.Cos(rad0);
		float rad1 = Mathf.Deg2Rad * angle1;
		float sin1 = Mathf.Sin(rad1);
		float cos1 = Mathf.Cos(rad1);
		
		float y = 0;
		vertices.Add(new Vector3(sin0 * outRadius, y, cos0 * -outRadius));
		vertices.Add(new Vector3(sin0 * inRadius,  y, cos0 * -inRadius));
		vertices.Add(new Vector3(sin1 * outRadius, y, cos1 * -outRadius));
		vertices.Add(new Vector3(sin1 * inRadius,  y, cos1 * -inRadius));
		
		// v = 0 on the outer edge and 1 on the inner edge; u runs from u0 to u1 across the
		// segment.
		uv.Add(new Vector2(u0, 0.0f));
		uv.Add(new Vector2(u0, 1.0f));
		uv.Add(new Vector2(u1, 0.0f));
		uv.Add(new Vector2(u1, 1.0f));
	}

	/// <summary>
	/// Four 7.5° segments cover angle−15° to angle+15°. For ptn 0, u goes 1→0.75→0.5→0.75→1, so
	/// both ends sample u = 1; for ptn 3, u rises linearly from 0 to 1. Any other ptn adds no
	/// segments but still builds a mesh from whatever the lists hold.
	/// </summary>
	public void createArcMesh(int ptn, float distance, float angle = 0.0f)
	{
		// Radial thickness of the band.
		const float height = 4.0f;
		
		switch (ptn) 
		{
		case 0:		// 両端に矢印
			addArcVertices(angle - 15.0f,	angle - 7.5f, distance, distance + height, 1.0f,	0.75f);
			addArcVertices(angle -  7.5f,	angle,		  distance, distance + height, 0.75f,	0.5f);
			addArcVertices(angle,			angle +  7.5f,distance, distance + height, 0.5f,	0.75f);
			addArcVertices(angle +  7.5f,	angle + 15.0f,distance, distance + height, 0.75f,	1.0f);
			break;
		case 1:		// 右矢印
			addArcVertices(angle - 15.0f,	angle - 7.5f, distance, distance + height, 1.0f,	0.75f);
			addArcVertices(angle -  7.5f,	angle,		  distance, distance + height, 0.75f,	0.5f);
			addArcVertices(angle,			angle +  7.5f,distance, distance + height, 0.5f,	0.25f);
			addArcVertices(angle +  7.5f,	angle + 15.0f,distance, distance + height, 0.25f,	0.0f);
			break;					
		case 2:		// 左矢印
			addArcVertices(angle - 15.0f,	angle - 7.5f, distance, distance + height, 0.0f,	0.25f);
			addArcVertices(angle -  7.5f,	angle,		  distance, distance + height, 0.25f,	0.5f);
			addArcVertices(angle,			angle +  7.5f,distance, distance + height, 0.5f,	0.25f);
			addArcVertices(angle +  7.5f,	angle + 15.0f,distance, distance + height, 0.25f,	0.0f);
			break;
		case 3:		// 矢印無し
			addArcVertices(angle - 15.0f,	angle - 7.5f, distance, distance + height, 0.0f,	0.25f);
			addArcVertices(angle -  7.5f,	angle,		  distance, distance + height, 0.25f,	0.5f);
			addArcVertices(angle,			angle +  7.5f,distance, distance + height, 0.5f,	0.75f);
			addArcVertices(angle +  7.5f,	angle + 15.0f,distance, distance + height, 0.75f,	1.0f);
			break;
		}
		
		mesh = new Mesh();
		mesh.name = "BaseAreaPerimeterMesh";
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter != null) {
			filter.sharedMesh = mesh;
		}
	}

	/// <summary>
	/// Straight counterpart of addArcVertices: x runs from x0 to x1, and z runs from -outRadius to
	/// -inRadius.
	/// </summary>
	void addVertices(float x0, float x1, float inRadius, float outRadius, float u0, float u1)
	{
		int vertexIndex = vertices.Count;
		triangles.Add(vertexIndex + 0);
		triangles.Add(vertexIndex + 1);
		triangles.Add(vertexIndex + 2);
		triangles.Add(vertexIndex + 1);
		triangles.Add(vertexIndex + 3);
		triangles.Add(vertexIndex + 2);
		
		float y = 0;
		vertices.Add(new Vector3(x0, y,  1.0f * -outRadius));
		vertices.Add(new Vector3(x0, y,  1.0f * -inRadius ));
		vertices.Add(new Vector3(x1, y,  1.0f * -outRadius));
		vertices.Add(new Vector3(x1, y,  1.0f * -inRadius ));
		
		uv.Add(new Vector2(u0, 0.0f));
		uv.Add(new Vector2(u0, 1.0f));
		uv.Add(new Vector2(u1, 0.0f));
		uv.Add(new Vector2(u1, 1.0f));
	}
	
	public void createMesh(int ptn, float distance, float x0, float x1)
	{
		const float height = 4.0f;

		// ４等分
		float x4 = x1;
		x1 = x0 +  ((x4 - x0) / 4.0f);
		float x2 = x1 + ((x4 - x0) / 4.0f);
		float x3 = x2 + ((x4 - x0) / 4.0f);
		
		// Same u sequences per ptn as createArcMesh.
		switch (ptn) 
		{
		case 0:		// 両端に矢印
			addVertices(x0, x1, distance, distance + height, 1.0f,	0.75f);
			addVertices(x1, x2, distance, distance + height, 0.75f,	0.5f);
			addVertices(x2, x3, distance, distance + height, 0.5f,	0.75f);
			addVertices(x3, x4, distance, distance + height, 0.75f,	1.0f);
			break;
		case 1:		// 右矢印
			addVertices(x0, x1, distance, distance + height, 1.0f,	0.75f);
			addVertices(x1, x2, distance, distance + height, 0.75f,	0.5f);
			addVertices(x2, x3, distance, distance + height, 0.5f,	0.25f);
			addVertices(x3, x4, distance, distance + height, 0.25f,	0.0f);
			break;					
		case 2:		// 左矢印
			addVertices(x0, x1, distance, distance + height, 0.0f,	0.25f);
			addVertices(x1, x2, distance, distance + height, 0.25f,	0.5f);
			addVertices(x2, x3, distance, distance + height, 0.5f,	0.25f);
			addVertices(x3, x4, distance, distance + height, 0.25f,	0.0f);
			break;
		case 3:		// 矢印無し
			addVertices(x0, x1, distance, distance + height, 0.0f,	0.25f);
			addVertices(x1, x2, distance, distance + height, 0.25f,	0.5f);
			addVertices(x2, x3, distance, distance + height, 0.5f,	0.75f);
			addVertices(x3, x4, distance, distance + height, 0.75f,	1.0f);
			break;
		}
		
		mesh = new Mesh();
		mesh.name = "BaseAreaPerimeterMesh";
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.Optimize();
		
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter != null) {
			filter.sharedMesh = mesh;
		}
	}	
}
