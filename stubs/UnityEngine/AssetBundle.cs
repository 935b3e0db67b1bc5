// Part of the Unity engine stand-in: asset bundles in a plain format (below), their manifest, the download cache and Hash128.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	// A bundle file is a UTF-8 JSON object from each asset's path to its content: a string is the text of a
	// text asset, an object holds the serialized fields of any other asset (a prefab loads as a blank object).
	// The manifest is the asset "AssetBundleManifest": {"bundles": {"<bundle>": {"hash": "<32 hex>", "dependencies": ["<bundle>", ...]}}}.
	public class AssetBundle : Object
	{
		Dictionary<string, JsonElement> assets;

		internal static AssetBundle Read(byte[] bytes)
		{
			try
			{
				AssetBundle bundle = new AssetBundle();
				bundle.assets = new Dictionary<string, JsonElement>(JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(bytes), StringComparer.OrdinalIgnoreCase);
				return bundle;
			}
			catch (JsonException)
			{
				Debug.LogError("The AssetBundle is not valid.");
				return null;
			}
		}

		public bool Contains(string name)
		{
			return assets.ContainsKey(name);
		}

		public string[] GetAllAssetNames()
		{
			return assets.Keys.Select(k => k.ToLowerInvariant()).ToArray();
		}

		// An asset the bundle does not hold loads as null.
		public Object LoadAsset(string name, Type type)
		{
			JsonElement json;
			if (!assets.TryGetValue(name, out json)) return null;
			string objectName = Path.GetFileNameWithoutExtension(name);
			if (type == typeof(GameObject)) return new GameObject(objectName, false);
			if (type == typeof(TextAsset) || (type == typeof(Object) && json.ValueKind == JsonValueKind.String))
			{
				TextAsset text = new TextAsset(json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText());
				text.name = objectName;
				return text;
			}
			Object asset = (Object)SerializedFields.Read(type, json);
			asset.name = objectName;
			return asset;
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			return new AssetBundleRequest(LoadAsset(name, type));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			assets.Clear();
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object asset)
		{
			this.asset = asset;
		}

		public Object asset { get; private set; }
	}

	public class AssetBundleManifest : Object
	{
		class BundleInfo
		{
			public string hash = "";
			public string[] dependencies = new string[0];
		}

		Dictionary<string, BundleInfo> bundles = new Dictionary<string, BundleInfo>();

		AssetBundleManifest()
		{
		}

		public string[] GetAllAssetBundles()
		{
			return bundles.Keys.ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			BundleInfo info;
			return bundles.TryGetValue(assetBundleName, out info) ? Hash128.Parse(info.hash) : new Hash128();
		}

		// Every bundle the named one needs, directly or through others.
		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> all = new List<string>();
			Queue<string> open = new Queue<string>();
			open.Enqueue(assetBundleName);
			while (open.Count > 0)
			{
				BundleInfo info;
				if (!bundles.TryGetValue(open.Dequeue(), out info)) continue;
				foreach (string dependency in info.dependencies)
				{
					if (dependency == assetBundleName || all.Contains(dependency)) continue;
					all.Add(dependency);
					open.Enqueue(dependency);
				}
			}
			return all.ToArray();
		}
	}

	// Downloaded bundles kept by url and version for this process.
	public static class Caching
	{
		internal static readonly ConcurrentDictionary<string, byte[]> bundles = new ConcurrentDictionary<string, byte[]>();

		public static bool CleanCache()
		{
			bundles.Clear();
			return true;
		}
	}

	public struct Hash128 : IEquatable<Hash128>
	{
		ulong high, low;

		public static Hash128 Parse(string hashString)
		{
			string hex = hashString.PadRight(32, '0').Substring(0, 32);
			return new Hash128
			{
				high = ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber),
				low = ulong.Parse(hex.Substring(16), NumberStyles.HexNumber),
			};
		}

		public bool isValid { get { return high != 0 || low != 0; } }

		public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }
		public bool Equals(Hash128 other) { return high == other.high && low == other.low; }
		public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
		public override int GetHashCode() { return (high ^ low).GetHashCode(); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}

	// Builds an asset from its serialized fields, as the engine does: by field name, private ones included.
	static class SerializedFields
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

		internal static object Read(Type type, JsonElement json)
		{
			if (json.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString(), true) : Enum.ToObject(type, json.GetInt64());
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				JsonElement[] items = json.EnumerateArray().ToArray();
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(Read(type.GetElementType(), items[i]), i);
				return array;
			}
			if (type.IsGenericType)
			{
				Type[] arguments = type.GetGenericArguments();
				object collection = Activator.CreateInstance(type);
				IDictionary dictionary = collection as IDictionary;
				if (dictionary != null)
				{
					foreach (JsonProperty item in json.EnumerateObject()) dictionary.Add(item.Name, Read(arguments[1], item.Value));
				}
				else
				{
					foreach (JsonElement item in json.EnumerateArray()) ((IList)collection).Add(Read(arguments[0], item));
				}
				return collection;
			}
			object value = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
			// An asset named by a string is one that holds nothing but its name (a clip, a texture).
			if (json.ValueKind == JsonValueKind.String) ((Object)value).name = json.GetString();
			else Fill(value, json);
			return value;
		}

		static void Fill(object target, JsonElement json)
		{
			foreach (JsonProperty item in json.EnumerateObject())
			{
				for (Type type = target.GetType(); type != null; type = type.BaseType)
				{
					FieldInfo field = type.GetField(item.Name, Members);
					if (field != null)
					{
						field.SetValue(target, Read(field.FieldType, item.Value));
						break;
					}
					PropertyInfo property = type.GetProperty(item.Name, Members);
					if (property != null && property.GetSetMethod(true) != null)
					{
						property.SetValue(target, Read(property.PropertyType, item.Value));
						break;
					}
				}
			}
		}
	}
}
