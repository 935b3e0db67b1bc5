/*
 * Draws a 0.3-wide line through this object's direct children in hierarchy order, rebuilding the
 * vertex list every frame in play mode. Outside play mode the editor draws the same chain as green
 * gizmo lines, using world positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinePathDrawable : MonoBehaviour 
{	
	public LineRenderer line;
	
	public List<GameObject> objects = new List<GameObject>();
	
	public	List<Vector3> positions = new List<Vector3>();
	
	public	Color startColour = Color.grey;
	public	Color endColour = Color.white;
	
	private Material lineMaterial;
	
	void Update()
	{
		//--パスを引く要素を得る.
		if (line == null) { line = gameObject.AddComponent<LineRenderer>(); }
		if (line == null) { return; }
		
		//各要素のpositionに線を引いてく.
		objects.Clear();
		positions.Clear();
		// Only direct children are enumerated, so grandchildren are not part of the path.
		foreach (Transform t in transform)
		{
			objects.Add(t.gameObject);
			positions.Add(t.localPosition);
		}
		
		//--ライン描画部分.
		line.SetVertexCount(positions.Count);
		line.gameObject.layer = LayerMask.NameToLayer ("3D");
		// The material is created once and reused on later frames.
		if (lineMaterial == null) { lineMaterial = new Material(Shader.Find("Particles/Additive")); }
		line.material = lineMaterial;
		// Local-space vertices match the localPosition values collected above, so the line moves
		// with this transform.
		line.useWorldSpace = false;
		line.SetColors(startColour, endColour);
		line.SetWidth(0.3f, 0.3f);
		
		// Each pass writes points i-1 and i, so inner points are set twice with the same value;
		// with a single child no position is written.
		for (int i = 0; i < positions.Count; i ++)
		{	
			if (i <= 0) { continue; }
			
			Vector3 p0 = positions[i -1];
			Vector3 p1 = positions[i];
			line.SetPosition(i-1, p0);
			line.SetPosition(i,   p1);
		}
	}

	void OnDestroy()
	{
		// Frees the material created in Update, because materials made with new Material are not
		// destroyed with their renderer.
		if (lineMaterial != null) { Destroy(lineMaterial); }
	}

	void OnDrawGizmos()
	{
		if (Application.isPlaying == false)
		{
			Gizmos.color = Color.green;
			objects.Clear();
			positions.Clear();
			
			foreach (Transform t in transform)
			{
				objects.Add(t.gameObject);
				positions.Add(t.position);
				
			}
			
			for (int i = 0; i < positions.Count; i ++){
				if (i <= 0){ continue; }
				Vector3 p0 = positions[i -1];
				Vector3 p1 = positions[i];
				Gizmos.DrawLine (p0, p1);
			}
		}
	}
}
