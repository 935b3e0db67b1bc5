// Part of the engine stand-in: the frame runner (the engine's player loop) and the scene it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float rate;
			public bool cancelled;
		}

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		public static void RunFrame()
		{
			Time.Advance();
			MonoBehaviour[] snapshot = behaviours.ToArray();
			foreach (MonoBehaviour b in snapshot)
			{
				if (b.started || !Running(b)) continue;
				b.started = true;
				Message(b, "Start");
			}
			// FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
			// times per frame to keep a fixed timestep.
			RunMessage(snapshot, "FixedUpdate");
			RunMessage(snapshot, "Update");
			RunInvokes();
			RunCoroutines(false);
			RunMessage(snapshot, "LateUpdate");
			RunCoroutines(true);
			RunDestroys();
		}

		public static void Reset()
		{
			for (int pass = 0; pass < 10 && objects.Count > 0; pass++)
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.transform.parentValue == null) DestroyNow(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			Resources.Clear();
			Time.Reset();
			Input.Reset();
		}

		static bool Running(MonoBehaviour b) { return b.enabledState && !b.destroyed; }

		static void RunMessage(MonoBehaviour[] snapshot, string message)
		{
			foreach (MonoBehaviour b in snapshot)
				if (b.started && Running(b)) Message(b, message);
		}

		internal static List<GameObject> SceneObjects() { return objects; }

		internal static void AddToScene(GameObject root)
		{
			foreach (GameObject go in Tree(root))
			{
				go.inScene = true;
				objects.Add(go);
				foreach (Component c in go.components)
					if (c is MonoBehaviour b) behaviours.Add(b);
			}
			RefreshTree(root);
		}

		internal static void AddComponentToScene(Component c)
		{
			if (!(c is MonoBehaviour b)) return;
			behaviours.Add(b);
			Refresh(b);
		}

		static List<GameObject> Tree(GameObject root)
		{
			List<GameObject> list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.children) list.Add(child.gameObject);
			return list;
		}

		internal static void RefreshTree(GameObject root)
		{
			if (!root.inScene) return;
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in Tree(root))
				foreach (Component c in go.components)
					if (c is MonoBehaviour b) list.Add(b);
			foreach (MonoBehaviour b in list) Refresh(b);
		}

		internal static void Refresh(MonoBehaviour b)
		{
			if (b.destroyed) return;
			GameObject go = b.gameObjectValue;
			bool live = go.IsLive;
			if (live && !b.awoken)
			{
				b.awoken = true;
				Message(b, "Awake");
				live = go.IsLive && !b.destroyed;
			}
			bool enable = live && b.enabledValue;
			if (enable && !b.enabledState)
			{
				b.enabledState = true;
				Message(b, "OnEnable");
			}
			else if (!enable && b.enabledState)
			{
				b.enabledState = false;
				Message(b, "OnDisable");
			}
			if (!live) StopCoroutines(b, c => true);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) { found = m; break; }
			methods[key] = found;
			return found;
		}

		static void Message(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			if (m == null || m.GetParameters().Length != 0) return;
			object result = Call(b, m, null);
			// Any message returning IEnumerator starts as a coroutine here, Awake and Update
			// included; Unity allows this for Start and some event messages but reports an error
			// for Update.
			if (result is IEnumerator routine && !b.destroyed && b.gameObjectValue.IsLive) StartCoroutine(b, routine, null);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done) return;
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = y;
				co.resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
				return;
			}
		}

		// A coroutine that waits for this one goes on in the same frame, as in the engine.
		static void Finish(Coroutine co)
		{
			co.done = true;
			foreach (Coroutine waiting in coroutines.ToArray())
				if (!waiting.done && waiting.waitFor == co && !waiting.owner.destroyed && waiting.owner.gameObjectValue.IsLive) Step(waiting);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount < co.resumeFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.resumeTime;
			if (w is Coroutine c) return c.done;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObjectValue.IsLive) { co.done = true; continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner && match(co)) co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in invokes)
				if (e.owner == owner && (method == null || e.method == method)) e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(e => !e.cancelled && e.owner == owner && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.destroyed) { e.cancelled = true; continue; }
				if (Time.time < e.time) continue;
				if (e.rate > 0f) e.time += e.rate;
				else e.cancelled = true;
				MethodInfo m = FindMethod(e.owner.GetType(), e.method);
				if (m == null || m.GetParameters().Length != 0)
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else
					Call(e.owner, m, null);
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			while (true)
			{
				List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(p => p.Value <= Time.time);
				if (due.Count == 0) return;
				destroyQueue.RemoveAll(p => p.Value <= Time.time);
				foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.enabledState) { b.enabledState = false; Message(b, "OnDisable"); }
				if (b.awoken) Message(b, "OnDestroy");
				Forget(b);
				behaviours.Remove(b);
			}
			c.destroyed = true;
			c.gameObjectValue.components.Remove(c);
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> tree = Tree(root);
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b && b.enabledState) { b.enabledState = false; Message(b, "OnDisable"); }
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b && b.awoken && !b.destroyed) Message(b, "OnDestroy");
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour b) Forget(b);
					c.destroyed = true;
				}
				go.destroyed = true;
			}
			Transform parent = root.transform.parentValue;
			if (parent != null) parent.children.Remove(root.transform);
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Forget(MonoBehaviour b)
		{
			StopCoroutines(b, c => true);
			CancelInvokes(b, null);
			b.destroyed = true;
		}

		internal static List<Object> FindObjects(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}

		internal static GameObject Find(string name)
		{
			int slash = name.Length > 1 ? name.IndexOf('/', 1) : -1;
			string first = slash < 0 ? name.TrimStart('/') : name.Substring(0, slash).TrimStart('/');
			foreach (GameObject go in objects)
			{
				if (go.destroyed || go.name != first || !go.activeInHierarchy) continue;
				if (name.StartsWith("/") && go.transform.parentValue != null) continue;
				if (slash < 0) return go;
				Transform t = go.transform.Find(name.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
	}
}
