// Part of the engine stand-in: a prefab from its plain description, "<path>.prefab.json" under Resources:
// {"name", "active", "tag", "layer" (a layer's name; a child without one takes its parent's), "components": [{"type", "fields": {name: value}}],
// "children": [...]}.
// Component types are found by name over the loaded assemblies; a field of an object type takes the path of an
// object of the same prefab ("" is its root) and gets that object or its component of the field's type, or of the type named after
// a '#' ("Button (ok)#UISystem"); an array or list takes a list of paths, or of objects where it holds a serializable class (a button's
// onClick: [{"mTarget": "#UISystem", "mMethodName": "buttonClickHandler"}]).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	static class Prefab
	{
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

		internal static GameObject Read(byte[] bytes)
		{
			using (JsonDocument doc = JsonDocument.Parse(bytes))
			{
				List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
				GameObject root = Build(doc.RootElement, null, fields);
				foreach (KeyValuePair<Component, JsonElement> pair in fields)
					foreach (JsonProperty p in pair.Value.EnumerateObject())
						SetField(pair.Key, p.Name, p.Value, root);
				return root;
			}
		}

		static GameObject Build(JsonElement json, Transform parent, List<KeyValuePair<Component, JsonElement>> fields)
		{
			JsonElement value;
			GameObject go = new GameObject(json.GetProperty("name").GetString(), false);
			if (json.TryGetProperty("active", out value)) go.activeSelfValue = value.GetBoolean();
			if (json.TryGetProperty("tag", out value)) go.tag = value.GetString();
			go.layer = json.TryGetProperty("layer", out value) ? LayerMask.NameToLayer(value.GetString()) : parent != null ? parent.gameObject.layer : 0;
			if (parent != null) go.transform.Attach(parent, false);
			if (json.TryGetProperty("components", out value))
			{
				foreach (JsonElement c in value.EnumerateArray())
				{
					string typeName = c.GetProperty("type").GetString();
					Type type = FindType(typeName);
					if (type == null) { Debug.LogWarning("Prefab " + go.name + ": no component type " + typeName); continue; }
					Component component = go.GetComponent(type) ?? go.AddComponent(type);
					JsonElement f;
					if (c.TryGetProperty("fields", out f)) fields.Add(new KeyValuePair<Component, JsonElement>(component, f));
				}
			}
			if (json.TryGetProperty("children", out value))
				foreach (JsonElement child in value.EnumerateArray()) Build(child, go.transform, fields);
			return go;
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (found != null && typeof(Component).IsAssignableFrom(found)) break;
				found = null;
			}
			return types[name] = found;
		}

		static void SetField(object target, string name, JsonElement json, GameObject root)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
				if (f == null) continue;
				bool list = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
				Type element = list ? f.FieldType.GetGenericArguments()[0] : f.FieldType.GetElementType();
				bool objects = (f.FieldType.IsArray || list) && typeof(Object).IsAssignableFrom(element);
				if (objects || (f.FieldType.IsArray || list) && element.IsSerializable && json.GetArrayLength() > 0 && json[0].ValueKind == JsonValueKind.Object)
				{
					Array array = Array.CreateInstance(element, json.GetArrayLength());
					for (int i = 0; i < array.Length; i++) array.SetValue(objects ? Reference(root, json[i].GetString(), element) : Inner(element, json[i], root), i);
					f.SetValue(target, list ? Activator.CreateInstance(f.FieldType, array) : array);
				}
				else if (f.FieldType.IsClass && f.FieldType.IsSerializable && !f.FieldType.IsGenericType && json.ValueKind == JsonValueKind.Object)
					f.SetValue(target, Inner(f.FieldType, json, root));
				else f.SetValue(target, typeof(Object).IsAssignableFrom(f.FieldType) ? Reference(root, json.GetString(), f.FieldType) : SerializedFields.Read(f.FieldType, json));
				return;
			}
			Debug.LogWarning("Prefab " + root.name + ": no field " + target.GetType().Name + "." + name);
		}

		// A serializable class of the component holds its own fields, references among them.
		static object Inner(Type type, JsonElement json, GameObject root)
		{
			object inner = Activator.CreateInstance(type);
			foreach (JsonProperty p in json.EnumerateObject()) SetField(inner, p.Name, p.Value, root);
			return inner;
		}

		static Object Reference(GameObject root, string path, Type type)
		{
			// An asset the prefab uses (a material, a texture) is a blank one of that name.
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
			{
				Object asset = (Object)Activator.CreateInstance(type, true);
				asset.name = path;
				return asset;
			}
			int hash = path.IndexOf('#');
			if (hash >= 0)
			{
				type = FindType(path.Substring(hash + 1));
				path = path.Substring(0, hash);
			}
			Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
			if (t == null) return null;
			return type == typeof(GameObject) ? t.gameObject : (Object)t.GetComponent(type);
		}
	}
}
