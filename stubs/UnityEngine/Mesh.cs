// Part of the Unity engine stand-in: meshes hold their geometry and compute bounds, normals and combinations for real; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color[] _colors = new Color[0];
		int[] _triangles = new int[0];

		public Bounds bounds { get; set; }

		// Like the engine's, the arrays are copies: a change shows only once it is assigned back.
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
		/// <summary>
		/// Assigning triangles here leaves bounds as they were. In Unity, assigning a triangle
		/// array recalculates the bounding volume, so with this stub RecalculateBounds has to be
		/// called after the assignment.
		/// </summary>
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
		public int vertexCount { get { return _vertices.Length; } }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_colors = new Color[0];
			_triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (Vector3 v in _vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[_vertices.Length];
			for (int i = 0; i + 2 < _triangles.Length; i += 3)
			{
				int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
				Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}

		/// <summary>
		/// The body is empty, so vertices and triangle indices keep the order they were set in.
		/// Unity's Optimize may reorder them for faster drawing.
		/// </summary>
		public void Optimize()
		{
		}

		// Merges the meshes into this one as a single sub-mesh, each moved by its matrix.
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> c = new List<Color>();
			List<int> t = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				int offset = v.Count;
				foreach (Vector3 p in m._vertices) v.Add(ci.transform.MultiplyPoint3x4(p));
				for (int i = 0; i < m._vertices.Length; i++)
				{
					n.Add(i < m._normals.Length ? ci.transform.MultiplyVector(m._normals[i]).normalized : Vector3.zero);
					uvs.Add(i < m._uv.Length ? m._uv[i] : Vector2.zero);
					c.Add(i < m._colors.Length ? m._colors[i] : Color.white);
				}
				foreach (int index in m._triangles) t.Add(index + offset);
			}
			_vertices = v.ToArray();
			_normals = n.ToArray();
			_uv = uvs.ToArray();
			_colors = c.ToArray();
			_triangles = t.ToArray();
			RecalculateBounds();
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh { _vertices = _vertices, _normals = _normals, _uv = _uv, _colors = _colors, _triangles = _triangles, bounds = bounds };
			m.name = name + " Instance";
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;
		bool owned;

		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; owned = false; } }

		// The first read gives this filter its own copy of the shared mesh (a new one if none).
		public Mesh mesh
		{
			get
			{
				if (!owned)
				{
					_mesh = _mesh == null ? new Mesh() : _mesh.Copy();
					owned = true;
				}
				return _mesh;
			}
			set { _mesh = value; owned = true; }
		}
	}
}
