// Replaces NGUI (the engine's UI library): UIProgressBar, a value 0..1 shown by its foreground widget's fill or width; onChange runs when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;
	// The foreground's width at a value of 1, taken when it is first resized.
	[SerializeField] int mFullWidth;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			ForceUpdate();
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	public void ForceUpdate()
	{
		if (foregroundWidget == null) return;
		UISprite s = foregroundWidget as UISprite;
		if (s != null && s.type == UISprite.Type.Filled)
		{
			s.fillAmount = mValue;
			return;
		}
		if (mFullWidth == 0) mFullWidth = foregroundWidget.width;
		foregroundWidget.width = Mathf.RoundToInt(mFullWidth * mValue);
	}
}
