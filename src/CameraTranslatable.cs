using UnityEngine;

/// <summary>
/// Carries an interface object along with a world object on screen. Mode 0 follows the target's
/// position; the object's own scale is left alone.
/// </summary>
public class CameraTranslatable : MonoBehaviour {
	public const byte MODE_FOLLOW = 0;

	public byte mode;
	public GameObject target;

	private Camera targetCamera;
	private Camera myCamera;

	public void setModeAndTarget(byte mode, GameObject target) {
		this.mode = mode;
		this.target = target;
		targetCamera = NGUITools.FindCameraForLayer(target.layer);
		myCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	void LateUpdate() {
		if (mode != MODE_FOLLOW || target == null || targetCamera == null || myCamera == null) {
			return;
		}
		Vector3 point = myCamera.ScreenToWorldPoint(targetCamera.WorldToScreenPoint(target.transform.position));
		point.z = transform.position.z;
		transform.position = point;
	}
}
