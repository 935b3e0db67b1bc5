// Part of the Unity engine stand-in: renderers, materials, shaders and textures hold the values set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		bool instanced;

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set { _materials = new Material[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = (Material[])value.Clone(); }
		}

		// Reading these gives the renderer its own copies of the shared materials, once.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; instanced = true; }
		}

		void Instance()
		{
			if (instanced) return;
			_materials = Array.ConvertAll(_materials, source =>
			{
				if (source == null) return null;
				Material copy = new Material(source);
				copy.name = source.name + " (Instance)";
				return copy;
			});
			instanced = true;
		}

		// The world-space box around the mesh of this object's MeshFilter.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds local = filter.sharedMesh.bounds;
				Bounds world = new Bounds(transform.TransformPoint(local.min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		// Replaced, never changed in place, since a copy made by Instantiate shares the array.
		Vector3[] positions = new Vector3[] { Vector3.zero, Vector3.forward };

		public bool useWorldSpace = true;
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public float startWidth = 1f;
		public float endWidth = 1f;

		/// <summary>
		/// positionCount can only be read here, so the count changes only through SetVertexCount;
		/// Unity also lets positionCount itself be set.
		/// </summary>
		public int positionCount { get { return positions.Length; } }

		public void SetVertexCount(int count)
		{
			Array.Resize(ref positions, count);
		}

		// Like the engine, an index past the end is ignored.
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) return;
			Vector3[] changed = (Vector3[])positions.Clone();
			changed[index] = position;
			positions = changed;
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name gives a shader here, made on first request and reused after that; Unity's Find
		/// gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties;

		public Shader shader;

		// A blank material, as a prefab's missing art.
		Material() : this((Shader)null) { }

		public Material(Shader shader)
		{
			this.shader = shader;
			properties = new Dictionary<string, object>();
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		T Get<T>(string name)
		{
			object value;
			return properties.TryGetValue(name, out value) ? (T)value : default(T);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { properties[name] = value; }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get<Vector2>(name + "_ST.offset"); }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	/// <summary>
	/// Only the size is kept here; no pixel data is made, unlike Unity's Texture2D, which allocates
	/// pixels for the new texture.
	/// </summary>
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2,
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
