// Replaces NGUI (the engine's UI library): EventDelegate, a callback held in the event lists of buttons, tweens and inputs, and the helpers that fill and run those lists.
// As the engine's prefabs hold it, an entry is a target component and the name of its method; a callback whose target is no
// component (a closure) lives only in the running program and is not copied by Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;

	public EventDelegate() { }

	public EventDelegate(Callback call)
	{
		mCallback = call;
		if (call != null && call.Target is MonoBehaviour target)
		{
			mTarget = target;
			mMethodName = call.Method.Name;
		}
	}

	// The callback, made from the target and method name the first time an entry read from a prefab needs it.
	Callback callback
	{
		get
		{
			if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
			{
				BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				MethodInfo method = mTarget.GetType().GetMethod(mMethodName, flags, null, Type.EmptyTypes, null);
				if (method != null) mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, method);
				else
				{
					// A method with parameters gets, as NGUI gives a parameter left unset in the prefab, each one's default value.
					method = Array.Find(mTarget.GetType().GetMethods(flags), m => m.Name == mMethodName);
					MonoBehaviour target = mTarget;
					if (method != null) mCallback = () => method.Invoke(target, new object[method.GetParameters().Length]);
					else Debug.LogWarning("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
				}
			}
			return mCallback;
		}
	}

	public bool isValid { get { return callback != null; } }

	public bool Execute()
	{
		Callback call = callback;
		if (call == null) return false;
		call();
		return true;
	}

	// Runs the list by index, so a handler may replace the list it was called from.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null) del.Execute();
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		EventDelegate del = new EventDelegate(callback);
		Set(list, del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		list.Clear();
		list.Add(del);
	}

	// A callback already in the list is not added twice.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate d in list)
			if (d != null && d.callback == callback) return d;
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].callback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
