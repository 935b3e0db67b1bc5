// Replaces NGUI (the engine's UI library): TweenAnchorOffset, which slides the object's anchored rectangle by a fraction of its anchor targets' size.
using UnityEngine;

public class TweenAnchorOffset : UITweener
{
	public Vector2 from;
	public Vector2 to;

	// The anchors' relative points as the tween first found them; the offset is added to these.
	[SerializeField] bool mBaseKnown;
	[SerializeField] Vector4 mBase;

	UIRect rect
	{
		get
		{
			UIRect r = GetComponent<UIRect>();
			if (r != null && !mBaseKnown)
			{
				mBase = new Vector4(r.leftAnchor.relative, r.rightAnchor.relative, r.bottomAnchor.relative, r.topAnchor.relative);
				mBaseKnown = true;
			}
			return r;
		}
	}

	// Zero when there is no rectangle to move.
	public Vector2 value
	{
		get
		{
			UIRect r = rect;
			return r != null ? new Vector2(r.leftAnchor.relative - mBase.x, r.bottomAnchor.relative - mBase.z) : Vector2.zero;
		}
		set
		{
			UIRect r = rect;
			if (r == null) return;
			r.leftAnchor.relative = mBase.x + value.x;
			r.rightAnchor.relative = mBase.y + value.x;
			r.bottomAnchor.relative = mBase.z + value.y;
			r.topAnchor.relative = mBase.w + value.y;
			r.UpdateAnchors();
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector2.Lerp(from, to, factor); }

	public static TweenAnchorOffset Begin(GameObject go, float duration, Vector2 offset)
	{
		TweenAnchorOffset comp = Begin<TweenAnchorOffset>(go, duration);
		comp.from = comp.value;
		comp.to = offset;
		return comp;
	}
}
