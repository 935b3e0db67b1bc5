using System.Globalization;
using UnityEngine;

/// <summary>
/// Color helpers of the UI code.
/// </summary>
public static class ColorExtends
{
	/// <summary>
	/// A color from "RRGGBB" or "RRGGBBAA" hex text; without alpha it is opaque.
	/// </summary>
	public static Color SetFromHexString(this string hex)
	{
		float[] channels = { 1f, 1f, 1f, 1f };
		for (int i = 0; i * 2 < hex.Length; i++) {
			channels[i] = int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
		}
		return new Color(channels[0], channels[1], channels[2], channels[3]);
	}
}
