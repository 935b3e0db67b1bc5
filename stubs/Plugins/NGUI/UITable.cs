// Replaces NGUI (the engine's UI library): UITable, which lays its children out in rows and columns sized by the widgets each child holds.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	public enum Direction { Down, Up }

	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	// Children a row holds before the next row starts; 0 for one row.
	public int columns;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow;
	public OnReposition onReposition;
	// When set, it orders the children.
	public Comparison<Transform> onCustomSort;

	protected virtual void Start() { Reposition(); }

	protected virtual void LateUpdate()
	{
		if (repositionNow) Reposition();
	}

	public List<Transform> GetChildList()
	{
		return UIGrid.ChildList(transform, hideInactive, onCustomSort, (UIGrid.Sorting)sorting);
	}

	// A column is as wide as its widest child and a row as tall as its tallest, plus padding on each side.
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = (list.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			Bounds b = NGUITools.CalculateRelativeWidgetBounds(t, t);
			b.SetMinMax(Vector3.Scale(b.min, t.localScale), Vector3.Scale(b.max, t.localScale));
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x + padding.x * 2f);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y + padding.y * 2f);
		}
		float y = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < list.Count; ++c)
			{
				Transform t = list[r * cols + c];
				Bounds b = bounds[r * cols + c];
				float py = direction == Direction.Down ? -y - padding.y - b.max.y : y + padding.y - b.min.y;
				t.localPosition = new Vector3(x + padding.x - b.min.x, py, t.localPosition.z);
				x += colWidth[c];
			}
			y += rowHeight[r];
		}
		if (onReposition != null) onReposition();
	}
}
