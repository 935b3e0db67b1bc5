/*
 * Holds two text assets and an ID string, set from the Inspector.
 */
using UnityEngine;

public class DebugUI : MonoBehaviour {
	public TextAsset text = null;
	public TextAsset text2 = null;
	public string titanID = "";
}
