// Part of the engine stand-in: Unity's Resources, TextAsset and ScriptableObject (text assets, prefab descriptions and data assets from the Resources folder beside the program; blank placeholders for the rest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string file = FindFile(path);
			string shortName = path.Substring(path.LastIndexOf('/') + 1);
			if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return Cached(path, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)) { name = shortName });
			if (systemTypeInstance.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				string prefab = FindFile(path + ".prefab");
				// A missing prefab gives a blank GameObject of the path's last name here, where
				// Unity's Load gives null for a path it cannot find.
				GameObject go = (GameObject)Cached(path, typeof(GameObject), () => prefab != null ? Prefab.Read(File.ReadAllBytes(prefab)) : new GameObject(shortName, false));
				if (!typeof(Component).IsAssignableFrom(systemTypeInstance)) return go;
				// A component type asked for is added to the prefab's root when the root lacks it;
				// Unity gives null in that case.
				return go.GetComponent(systemTypeInstance) ?? go.AddComponent(systemTypeInstance);
			}
			if (systemTypeInstance.IsAbstract) return null;
			// A data asset from its serialized fields, "<path>.asset.json".
			string asset = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) ? FindFile(path + ".asset") : null;
			if (asset != null)
				return Cached(path, systemTypeInstance, () =>
				{
					using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllBytes(asset)))
					{
						Object o = (Object)SerializedFields.Read(systemTypeInstance, doc.RootElement);
						o.name = shortName;
						return o;
					}
				});
			// Any other type that is not found becomes a blank object of that type named after the
			// path, where Unity gives null.
			return Cached(path, systemTypeInstance, () =>
			{
				Object o = (Object)Activator.CreateInstance(systemTypeInstance, true);
				o.name = shortName;
				return o;
			});
		}

		static Object Cached(string path, Type kind, Func<Object> create)
		{
			string key = path.ToLowerInvariant() + "|" + kind.FullName;
			Object o;
			if (!cache.TryGetValue(key, out o) || o == null) cache[key] = o = create();
			return o;
		}

		// Resources paths are not case-sensitive and carry no extension.
		static string FindFile(string path)
		{
			string dir = Root;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(dir)) return null;
				bool last = i == parts.Length - 1;
				string match = null;
				foreach (string entry in last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir))
				{
					string entryName = last ? Path.GetFileNameWithoutExtension(entry) : Path.GetFileName(entry);
					if (entryName == parts[i]) { match = entry; break; }
					if (match == null && string.Equals(entryName, parts[i], StringComparison.OrdinalIgnoreCase)) match = entry;
				}
				if (match == null) return null;
				dir = match;
			}
			return dir;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The load finishes before the request is returned, so result is ready at once; Unity
		/// completes the request over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { result = Load(path, type) }; }

		/// <summary>
		/// Nothing is freed here, and the cache keeps every loaded object.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void Clear() { cache.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; }

		public byte[] bytes { get { return data; } }

		public string text
		{
			get
			{
				int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, start, data.Length - start);
			}
		}

		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
