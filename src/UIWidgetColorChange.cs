/*
 * Tints a widget with the ColorSetting entry at index on Awake, inspector edits or Exec, and skips
 * missing references or out-of-range indices.
 */
using UnityEngine;

public class UIWidgetColorChange : MonoBehaviour {

	public ColorSetting colorSetting;
	public UIWidget widget;
	public int index;

	[ContextMenu("Exec")]
	public void changeColor()
	{
		if (widget == null || colorSetting == null || colorSetting.colors.Length <= index || index < 0)
		{
			return;
		}

		widget.color = colorSetting.colors[index];
	}

	void OnValidate()
	{
		changeColor();
	}

	void Awake() {
		changeColor();
	}
}
