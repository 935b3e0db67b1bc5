using UnityEngine;

/// <summary>
/// Holds how the view may be panned: 0 (BasicDefine.ViewMode.HOME) lets the player drag the view,
/// 1 (ADJUST_SINGLE) keeps it on the object being placed or dropped. InertiaPanable reads it.
/// </summary>
public class PanView : MonoBehaviour {
	public static int MODE = 0;
}
