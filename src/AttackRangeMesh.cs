/*
 * Builds a flat ring mesh in the XZ plane for an attack range and grows it from zero to full
 * scale. Start makes an outer band from outRadius-2 to outRadius and an inner band from inRadius
 * to inRadius+2. Each band has 48 segments, and the mesh is assigned to a MeshFilter, which is
 * added if missing. Update scales the object up, and OnDestroy detaches and frees the mesh.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
///	Meshを利用するテスト.
/// </summary>
public class AttackRangeMesh: MonoBehaviour
{
	Mesh		mesh_;
	public float outRadius			= 5f;
	public float inRadius			= 2.5f;
	const float	RADIAN_MAX			= Mathf.PI * 2f;

	private float scale = 0;

	//------------------------------------------------------
	// MonoBehaviour event

	// ゲームの始まり.
	void Start() {
		var positions = new List<Vector3>();
		var uv = new List<Vector2>();
		var triangles = new List<int>();
		// U advances angle/step per segment, so it runs from 0 to 8 over the full circle.
		var angle					= 8f;
		// 48 segments give 7.5 degrees each.
		var step					= 48;		
		// 外側の円を作成
		var u						= 0f;
		// A band is skipped when its radius is not positive.
		if(0f < outRadius) {
			u = 0f;
			for(int i = 0; i < step; ++i) {
				// Each segment adds 4 vertices of its own and two triangles, (start, start+1,
				// start+2) and (start+3, start+2, start+1). With both bands, that is 384 vertices
				// and 576 indices.
				var start	= positions.Count;
				triangles.Add(start);
				triangles.Add(start + 1);
				triangles.Add(start + 2);
				
				triangles.Add(start + 3);
				triangles.Add(start + 2);
				triangles.Add(start + 1);

				var r0		= outRadius;
				// The band is always 2 wide, so the default outRadius of 5 gives a band from 3 to
				// 5.
				var r0_in	= outRadius - 2;
				var t0		= RADIAN_MAX * (i / (float)step);
				var sin0	= Mathf.Sin(t0);
				var cos0	= Mathf.Cos(t0);
				var r1		= outRadius;
				var r1_in	= outRadius - 2;
				var t1		= RADIAN_MAX * ((i + 1) / (float)step);
				var sin1	= Mathf.Sin(t1);
				var cos1	= Mathf.Cos(t1);

				positions.Add(new Vector3(sin0 * r0, 0, cos0 * r0));
				positions.Add(new Vector3(sin1 * r1, 0, cos1 * r1));
				positions.Add(new Vector3(sin0 * r0_in, 0, cos0 * r0_in));
				positions.Add(new Vector3(sin1 * r1_in, 0, cos1 * r1_in));

				var uv0	= u;
				var uv1	= u + angle / step;

				// V is 1 on the band's outer edge and 0 on its inner edge.
				uv.Add(new Vector2(uv0, 1));
				uv.Add(new Vector2(uv1, 1));
				uv.Add(new Vector2(uv0, 0));
				uv.Add(new Vector2(uv1, 0));

				u = uv1;
			}
		}
		if(0f < inRadius) {
			u = 0f;
			for(int i = 0; i < step; ++i) {
				var start	= positions.Count;
				triangles.Add(start);
				triangles.Add(start + 1);
				triangles.Add(start + 2);
				
				triangles.Add(start + 3);
				triangles.Add(start + 2);
				triangles.Add(start + 1);

				// The default inRadius of 2.5 gives a band from 2.5 to 4.5, which overlaps the
				// outer band.
				var r0		= inRadius + 2f;
				var r0_in	= inRadius;
				var t0		= RADIAN_MAX * (i / (float)step);
				var sin0	= Mathf.Sin(t0);
				var cos0	= Mathf.Cos(t0);
				var r1		= inRadius + 2f;
				var r1_in	= inRadius;
				var t1		= RADIAN_MAX * ((i + 1) / (float)step);
				var sin1	= Mathf.Sin(t1);
				var cos1	= Mathf.Cos(t1);

				positions.Add(new Vector3(sin0 * r0, 0, cos0 * r0));
				positions.Add(new Vector3(sin1 * r1, 0, cos1 * r1));
				positions.Add(new Vector3(sin0 * r0_in, 0, cos0 * r0_in));
				positions.Add(new Vector3(sin1 * r1_in, 0, cos1 * r1_in));

				var uv0	= u;
				var uv1	= u + angle / step;

				// V is flipped here, so V is 1 at inRadius. Both the outermost and innermost edges
				// of the ring therefore have V equal to 1.
				uv.Add(new Vector2(uv0, 0));
				uv.Add(new Vector2(uv1, 0));
				uv.Add(new Vector2(uv0, 1));
				uv.Add(new Vector2(uv1, 1));

				u = uv1;
			}
		}
		mesh_ = new Mesh();
		mesh_.name	= "AttackRange";
		mesh_.vertices	= positions.ToArray();
		mesh_.uv		= uv.ToArray();
		mesh_.triangles	= triangles.ToArray();
		mesh_.Optimize();
		mesh_.RecalculateNormals();
		mesh_.RecalculateBounds();

		var mf = GetComponent<MeshFilter>();
		if(mf == null) {
			mf = gameObject.AddComponent<MeshFilter>();
		}
		if(mf != null) {
			mf.sharedMesh	= mesh_;
		}
		// The ring starts invisible, and Update grows it.
		transform.localScale = Vector3.zero;
	}
	
	void OnDestroy() {
		var mf = GetComponent<MeshFilter>();
		if(mf != null) {
			mf.sharedMesh	= null;
		}
		if(mesh_) {
			// A mesh created with new is not freed together with the GameObject, so it is
			// destroyed here.
			Destroy(mesh_);
		}
	}

	void Update()
	{
		// Scale grows at 8 per second and reaches 1 after 0.125 seconds. It is then clamped at 1.
		scale += 8 * Time.deltaTime;
		if (1 < scale) {
			scale = 1;
		}
		transform.localScale = Vector3.one * scale;
	}
}
