using UnityEngine;

/// <summary>
/// A palette asset (Other/data/*ColorSetting) whose colors the UI picks by index.
/// </summary>
public class ColorSetting : ScriptableObject
{
	public Color[] colors = new Color[0];

	public Color this[int index]
	{
		get { return colors[index]; }
	}
}
