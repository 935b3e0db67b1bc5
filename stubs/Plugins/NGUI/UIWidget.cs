// Replaces NGUI (the engine's UI library): UIWidget, a coloured rectangle of a size around a pivot, placed by its anchors; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public int width { get { return mWidth; } set { mWidth = value; } }

	public int height { get { return mHeight; } set { mHeight = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	// Changing the pivot keeps the rectangle where it is on screen.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector3 before = worldCorners[0];
			mPivot = value;
			transform.position += before - worldCorners[0];
		}
	}

	public Vector2 pivotOffset { get { return GetPivotOffset(mPivot); } }

	// x from the left edge and y from the bottom edge, as fractions of the size.
	public static Vector2 GetPivotOffset(Pivot p)
	{
		int i = (int)p;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}

	public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }

	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	// Seen when enabled, active, not transparent and inside its panel's clip region.
	public bool isVisible
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy || finalAlpha <= 0.001f) return false;
			UIPanel p = panel;
			return p == null || p.IsVisible(this);
		}
	}

	// Nothing is drawn, so there is no geometry to rebuild.
	public void SetDirty() { }

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
	}

	protected override void OnAnchor(float left, float right, float bottom, float top)
	{
		Vector2 po = pivotOffset;
		Vector3 pos = transform.localPosition;
		if (!float.IsNaN(left) && !float.IsNaN(right))
		{
			mWidth = Mathf.RoundToInt(right - left);
			pos.x = left + po.x * (right - left);
		}
		else if (!float.IsNaN(left)) pos.x = left + po.x * mWidth;
		else if (!float.IsNaN(right)) pos.x = right - (1f - po.x) * mWidth;
		if (!float.IsNaN(bottom) && !float.IsNaN(top))
		{
			mHeight = Mathf.RoundToInt(top - bottom);
			pos.y = bottom + po.y * (top - bottom);
		}
		else if (!float.IsNaN(bottom)) pos.y = bottom + po.y * mHeight;
		else if (!float.IsNaN(top)) pos.y = top - (1f - po.y) * mHeight;
		transform.localPosition = pos;
	}
}
