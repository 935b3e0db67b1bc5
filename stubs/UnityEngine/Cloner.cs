// Part of the engine stand-in: the copy that Instantiate makes of an object tree (the engine's serialized fields, references inside the tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Unity's serializer never copies readonly fields, and it does not support null for serialized
	/// values. Unity also serializes by declared field type unless SerializeReference is used.
	/// </summary>
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject root = CloneObjects(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyComponent(c, (Component)pair.Value, map);
			return root;
		}

		static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.activeSelfValue = source.activeSelfValue;
			go.tag = source.tag;
			go.layer = source.layer;
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children)
			{
				if (child.destroyed) continue;
				Transform ct = CloneObjects(child.gameObject, map).transform;
				ct.parentValue = t;
				t.children.Add(ct);
			}
			return go;
		}

		// The game's own scripts keep what the engine serializes; the engine's and its libraries' (Plugins) components keep every field.
		static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
		{
			if (source is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool library = t.Assembly == engine || t.Assembly.GetName().Name == "Plugins";
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral) continue;
					if (library) f.SetValue(copy, CopyLoose(f.GetValue(source), map));
					else if (!f.IsInitOnly && IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(source), map, 0));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object copy;
			return value is Object o && map.TryGetValue(o, out copy) ? copy : value;
		}

		static object CopyLoose(object value, Dictionary<Object, Object> map)
		{
			if (value is Array array && array.Rank == 1)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyItem(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyItem(item, map));
				return copy;
			}
			return Remap(value, map);
		}

		// An item of a serializable class (a button's click entry) is copied with its references remapped, as the engine does.
		static object CopyItem(object item, Dictionary<Object, Object> map)
		{
			return item != null && !(item is Object) && Marked(item.GetType()) && item.GetType().Assembly != engine ? CopyValue(item, map, 1) : Remap(item, map);
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializable(f.FieldType, 0);
		}

		static bool IsSerializable(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializable(t.GetElementType(), 1);
			if (t.IsGenericType) return depth == 0 && t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0], 1);
			if (t.Assembly == engine) return t.IsValueType || Marked(t);
			return Marked(t) && t.Assembly != typeof(object).Assembly && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool Marked(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null array, list or serializable object stays null in this copy, whereas Unity's
			// serializer gives the clone an empty array or list or a new default instance.
			if (value == null) return null;
			if (value is Object) return Remap(value, map);
			// The copy keeps the value's runtime type, so a derived instance in a base-typed field
			// stays derived; Unity serializes by the field's declared type and drops what the
			// subclass adds.
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (t.IsValueType && t.Assembly == engine) return value;
			if (depth > 7) return null;
			if (value is Array array && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			object result = t.IsValueType || t.GetConstructor(Fields, null, Type.EmptyTypes, null) == null
				? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
			// Readonly fields of nested serializable types are copied here too; Unity never
			// serializes readonly fields, so its clone does not take them from the source.
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Fields))
					if (bt.Assembly == engine || IsSerialized(f)) f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
			return result;
		}
	}
}
