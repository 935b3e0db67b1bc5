using UnityEngine;

/// <summary>
/// Turns the 3D camera about the vertical axis through focusPoint by rotation degrees, keeping the
/// height, distance and tilt it had when this started. focusOffset shifts the view without turning
/// it (WorldShakable uses it to shake the world).
/// </summary>
public class RotateView : MonoBehaviour {
	public float rotation = 0.0f;
	public Vector3 focusPoint = Vector3.zero;
	public Vector3 focusOffset = Vector3.zero;

	private Transform cameraTransform;
	private Vector3 cameraOffset;
	private Vector3 cameraEulerAngles;

	void Start() {
		cameraTransform = Camera.main.transform;
		cameraOffset = cameraTransform.position - focusPoint;
		cameraEulerAngles = cameraTransform.eulerAngles;
	}

	void LateUpdate() {
		if (cameraTransform == null) {
			return;
		}
		Quaternion turn = Quaternion.AngleAxis(rotation, Vector3.up);
		cameraTransform.position = focusPoint + focusOffset + turn * cameraOffset;
		cameraTransform.eulerAngles = cameraEulerAngles + new Vector3(0.0f, rotation, 0.0f);
	}
}
