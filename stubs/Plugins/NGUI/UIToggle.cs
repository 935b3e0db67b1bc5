// Replaces NGUI (the engine's UI library): UIToggle, a check box switched by OnClick; in a group, turning one on turns the others off; onChange runs on each change.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> active = new List<UIToggle>();

	// The toggle whose onChange handlers are running.
	public static UIToggle current;

	// 0 for none; toggles of one group exclude each other.
	public int group;
	public bool startsActive;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else Set(value);
		}
	}

	protected virtual void OnEnable() { active.Add(this); }

	protected virtual void OnDisable() { active.Remove(this); }

	// The starting state is applied, and reported, once the toggle starts.
	protected virtual void Start()
	{
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive);
	}

	// A toggle of a group stays on when clicked again.
	void OnClick()
	{
		if (enabled && !(group != 0 && value)) value = !value;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0)
			foreach (UIToggle t in active.ToArray())
				if (t != this && t.group == group && t.mStarted) t.Set(false);
		mIsActive = state;
		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = prev; }
	}
}
