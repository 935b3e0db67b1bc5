// Replaces NGUI (the engine's UI library): UIRect, the base of widgets and panels: alpha through the hierarchy and anchoring of each side to another rectangle.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// A side follows a point between the target's two edges (relative 0..1) plus a pixel offset.
	[System.Serializable]
	public struct AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
	}

	public AnchorPoint leftAnchor = new AnchorPoint { relative = 0f };
	public AnchorPoint rightAnchor = new AnchorPoint { relative = 1f };
	public AnchorPoint bottomAnchor = new AnchorPoint { relative = 0f };
	public AnchorPoint topAnchor = new AnchorPoint { relative = 1f };

	public abstract float alpha { get; set; }

	// Corners in world space: bottom-left, top-left, top-right, bottom-right.
	public abstract Vector3[] worldCorners { get; }

	public UIRect parentRect
	{
		get
		{
			Transform p = transform.parent;
			return p != null ? p.GetComponentInParent<UIRect>() : null;
		}
	}

	public float finalAlpha
	{
		get
		{
			UIRect p = parentRect;
			return alpha * (p != null ? p.finalAlpha : 1f);
		}
	}

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }

	// Stretches all four sides over the target.
	public void SetAnchor(Transform t)
	{
		leftAnchor = new AnchorPoint { target = t, relative = 0f };
		rightAnchor = new AnchorPoint { target = t, relative = 1f };
		bottomAnchor = new AnchorPoint { target = t, relative = 0f };
		topAnchor = new AnchorPoint { target = t, relative = 1f };
		UpdateAnchors();
	}

	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Transform parent = transform.parent;
		OnAnchor(Side(leftAnchor, true, parent), Side(rightAnchor, true, parent),
			Side(bottomAnchor, false, parent), Side(topAnchor, false, parent));
	}

	// The anchored side's coordinate in the parent's space, or NaN when the side is free.
	static float Side(AnchorPoint a, bool horizontal, Transform parent)
	{
		if (a.target == null) return float.NaN;
		UIRect rect = a.target.GetComponent<UIRect>();
		Vector3 lo, hi;
		if (rect != null)
		{
			Vector3[] c = rect.worldCorners;
			lo = ToParent(parent, c[0]);
			hi = ToParent(parent, c[2]);
		}
		else lo = hi = ToParent(parent, a.target.position);
		float min = horizontal ? lo.x : lo.y, max = horizontal ? hi.x : hi.y;
		return Mathf.LerpUnclamped(min, max, a.relative) + a.absolute;
	}

	static Vector3 ToParent(Transform parent, Vector3 world)
	{
		return parent != null ? parent.InverseTransformPoint(world) : world;
	}

	protected abstract void OnAnchor(float left, float right, float bottom, float top);

	protected virtual void Update()
	{
		if (isAnchored) UpdateAnchors();
	}
}
