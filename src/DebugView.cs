/*
 * Holds four public debug flags; the class itself runs no code.
 */
using UnityEngine;

public class DebugView : MonoBehaviour {
	public bool disableCamera;
	public bool disableUI;
	public bool followSceneCameraTransform;
	public bool followSceneFieldOfView;
}
