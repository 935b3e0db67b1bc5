// Replaces NGUI (the engine's UI library): UIKeyBinding, which clicks its object when its key goes down, and tells whether a key is bound.
using System.Collections.Generic;
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
	static readonly List<UIKeyBinding> bindings = new List<UIKeyBinding>();

	public KeyCode keyCode = KeyCode.None;

	bool mDown;

	public static bool IsBound(KeyCode key)
	{
		foreach (UIKeyBinding b in bindings)
			if (b.keyCode == key) return true;
		return false;
	}

	protected virtual void OnEnable() { bindings.Add(this); }

	protected virtual void OnDisable() { bindings.Remove(this); }

	protected virtual void Update()
	{
		bool down = keyCode != KeyCode.None && Input.GetKey(keyCode);
		if (down && !mDown) UICamera.Notify(gameObject, "OnClick", null);
		mDown = down;
	}
}
