// Replaces NGUI (the engine's UI library): UIPanel, the container of widgets with its own alpha, depth and clip region; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;

	public Clipping clipping = Clipping.None;
	// Centre (x, y) and size (z, w) of the clip region in the panel's space, before clipOffset.
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;
	public Vector2 clipSoftness = new Vector2(4f, 4f);
	public int sortingOrder;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	// An unclipped panel covers the screen.
	public Vector4 finalClipRegion
	{
		get
		{
			float cx = baseClipRegion.x + clipOffset.x, cy = baseClipRegion.y + clipOffset.y;
			if (clipping == Clipping.None) return new Vector4(cx, cy, Screen.width, Screen.height);
			return new Vector4(cx, cy, baseClipRegion.z, baseClipRegion.w);
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 r = finalClipRegion;
			float x0 = r.x - r.z * 0.5f, y0 = r.y - r.w * 0.5f, x1 = x0 + r.z, y1 = y0 + r.w;
			return new Vector3[] {
				transform.TransformPoint(new Vector3(x0, y0)), transform.TransformPoint(new Vector3(x0, y1)),
				transform.TransformPoint(new Vector3(x1, y1)), transform.TransformPoint(new Vector3(x1, y0)) };
		}
	}

	// Whether any part of the widget lies inside the clip region.
	public bool IsVisible(UIWidget w)
	{
		if (clipping == Clipping.None || clipping == Clipping.ConstrainButDontClip) return true;
		Vector4 r = finalClipRegion;
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach (Vector3 c in w.worldCorners)
		{
			Vector3 p = transform.InverseTransformPoint(c);
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		return maxX >= r.x - r.z * 0.5f && minX <= r.x + r.z * 0.5f && maxY >= r.y - r.w * 0.5f && minY <= r.y + r.w * 0.5f;
	}

	// Anchors move and size the clip region of a clipped panel.
	protected override void OnAnchor(float left, float right, float bottom, float top)
	{
		if (clipping == Clipping.None) return;
		Vector3 pos = transform.localPosition;
		Vector4 r = baseClipRegion;
		if (!float.IsNaN(left) && !float.IsNaN(right))
		{
			r.z = right - left;
			r.x = (left + right) * 0.5f - pos.x - clipOffset.x;
		}
		if (!float.IsNaN(bottom) && !float.IsNaN(top))
		{
			r.w = top - bottom;
			r.y = (bottom + top) * 0.5f - pos.y - clipOffset.y;
		}
		baseClipRegion = r;
	}
}
