// Replaces NGUI (the engine's UI library): TweenFillAmount, which moves the fill of the object's sprite.
using UnityEngine;

public class TweenFillAmount : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// 1 when there is no sprite to fill.
	public float value
	{
		get { UISprite s = GetComponent<UISprite>(); return s != null ? s.fillAmount : 1f; }
		set { UISprite s = GetComponent<UISprite>(); if (s != null) s.fillAmount = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenFillAmount Begin(GameObject go, float duration, float fillAmount)
	{
		TweenFillAmount comp = Begin<TweenFillAmount>(go, duration);
		comp.from = comp.value;
		comp.to = fillAmount;
		return comp;
	}
}
