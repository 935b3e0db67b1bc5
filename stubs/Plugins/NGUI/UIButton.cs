// Replaces NGUI (the engine's UI library): UIButton, which runs its onClick list when the input system sends it OnClick, and colours its target widget by state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	// The button whose onClick handlers are running.
	public static UIButton current;

	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.78f, 0.59f, 1f);
	public Color pressed = new Color(0.72f, 0.64f, 0.48f, 1f);
	public Color disabledColor = Color.grey;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] string mNormalSprite;
	[SerializeField] Color mDefaultColor = Color.white;
	[SerializeField] bool mColorKnown;
	State mState = State.Normal;

	UIWidget widget
	{
		get { return (tweenTarget != null ? tweenTarget : gameObject).GetComponent<UIWidget>(); }
	}

	// The widget's own colour, taken the first time it is needed.
	public Color defaultColor
	{
		get
		{
			if (!mColorKnown)
			{
				UIWidget w = widget;
				if (w != null) { mDefaultColor = w.color; mColorKnown = true; }
			}
			return mDefaultColor;
		}
		set
		{
			mDefaultColor = value;
			mColorKnown = true;
			SetState(mState);
		}
	}

	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null)
			{
				UISprite s = widget as UISprite;
				if (s != null) mNormalSprite = s.spriteName;
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			UISprite s = widget as UISprite;
			if (s != null && mState == State.Normal) s.spriteName = value;
		}
	}

	// A button is enabled while the component is, and its collider too where it has one.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	public State state { get { return mState; } set { SetState(value); } }

	public void SetState(State s)
	{
		Color normal = defaultColor;
		string sprite = normalSprite;
		mState = s;
		UIWidget w = widget;
		if (w == null) return;
		w.color = s == State.Hover ? hover : s == State.Pressed ? pressed : s == State.Disabled ? disabledColor : normal;
		UISprite sp = w as UISprite;
		if (sp != null && sprite != null) sp.spriteName = sprite;
	}

	protected virtual void OnEnable()
	{
		SetState(isEnabled ? State.Normal : State.Disabled);
	}

	void OnHover(bool isOver)
	{
		if (isEnabled) SetState(isOver ? State.Hover : State.Normal);
	}

	void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal);
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}
