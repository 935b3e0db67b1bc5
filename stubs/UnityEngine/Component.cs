// Part of the engine stand-in: Unity's Component and Behaviour (a part of a GameObject; Behaviour can be enabled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } internal set { gameObjectValue = value; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }
		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }
		public bool CompareTag(string tag) { return gameObjectValue.CompareTag(tag); }

		public Component GetComponent(Type type) { return gameObjectValue.GetComponent(type); }
		public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return gameObjectValue.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { gameObjectValue.GetComponents(results); }
		public Component GetComponentInChildren(Type t) { return gameObjectValue.GetComponentInChildren(t); }
		public Component GetComponentInChildren(Type t, bool includeInactive) { return gameObjectValue.GetComponentInChildren(t, includeInactive); }
		public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return gameObjectValue.GetComponentsInChildren(t, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { gameObjectValue.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { gameObjectValue.GetComponentsInChildren(includeInactive, results); }
		public Component GetComponentInParent(Type t) { return gameObjectValue.GetComponentInParent(t); }
		public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { gameObjectValue.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObjectValue.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObjectValue.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectValue.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { gameObjectValue.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { gameObjectValue.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectValue.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { gameObjectValue.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour b && gameObjectValue.inScene) Engine.Refresh(b);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && gameObjectValue.activeInHierarchy; } }
	}
}
