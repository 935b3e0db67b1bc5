// Replaces NGUI (the engine's UI library): UIScrollView, which scrolls its content under its panel's clip region by moving itself against the clip offset.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	// The point of the content that ResetPosition brings into view.
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// The content's box in the scroll view's space.
	public Bounds bounds { get { return NGUITools.CalculateRelativeWidgetBounds(transform, transform); } }

	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }

	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }

	public bool shouldMoveHorizontally
	{
		get { return canMoveHorizontally && bounds.size.x > viewSize.x; }
	}

	public bool shouldMoveVertically
	{
		get { return canMoveVertically && bounds.size.y > viewSize.y; }
	}

	Vector2 viewSize
	{
		get
		{
			UIPanel p = panel;
			Vector4 r = p.finalClipRegion;
			Vector2 size = new Vector2(r.z, r.w);
			if (p.clipping == UIPanel.Clipping.SoftClip) size -= p.clipSoftness * 2f;
			return size;
		}
	}

	protected virtual void Awake()
	{
		if (GetComponent<UIPanel>() == null) gameObject.AddComponent<UIPanel>();
	}

	// The bounds are measured at each read, so no cached bounds are left to drop.
	public void InvalidateBounds()
	{
	}

	public void ResetPosition()
	{
		Vector2 po = UIWidget.GetPivotOffset(contentPivot);
		SetDragAmount(po.x, 1f - po.y);
	}

	// 0 shows the content's left (top) edge at the view's left (top) edge, 1 its right (bottom) edge at the view's.
	public void SetDragAmount(float x, float y)
	{
		Bounds b = bounds;
		Vector4 r = panel.finalClipRegion;
		Vector2 half = viewSize * 0.5f;
		Vector2 target = new Vector2(r.x, r.y);
		if (canMoveHorizontally) target.x = Mathf.Lerp(b.min.x + half.x, b.max.x - half.x, x);
		if (canMoveVertically) target.y = Mathf.Lerp(b.max.y - half.y, b.min.y + half.y, y);
		MoveRelative(new Vector3(r.x - target.x, r.y - target.y, 0f));
	}

	// Moves the content by the amount while the clip region stays where it is.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		p.clipOffset -= new Vector2(relative.x, relative.y);
	}
}
