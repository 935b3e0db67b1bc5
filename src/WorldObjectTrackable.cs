/*
 * Keeps this object over a target that lives under another camera. Each frame it projects the
 * target's position through the target's camera to the screen and back into this object's camera.
 */
using UnityEngine;

public class WorldObjectTrackable : MonoBehaviour 
{
	private Transform myTransform; 
	private Transform _target; 
	private Camera myCamera; 
	private Camera targetCamera; 

	public Vector3 offset;

	/*------------------------------------
	 * Functions
	 *------------------------------------*/
	void Awake()
	{
		myTransform = transform; 
	}

	/// <summary>
	/// Runs in LateUpdate so it reads the target's position after that frame's Update movement.
	/// </summary>
	private void LateUpdate()
	{
		if (_target == null)
			return;

		// Missing cameras are looked up by layer, and this frame is skipped.
		if(targetCamera == null || myCamera == null){
			searchForMissingCameras();
			return;
		}

		{
			// Assigning the Vector2 result drops z, so the object is placed at z 0.
			Vector2 point = myCamera.ScreenToWorldPoint(targetCamera.WorldToScreenPoint(_target.position + offset));
			myTransform.position = point;
			myTransform.localScale = Vector3.one * PinchView.SCALE;
		}
	}

	private void searchForMissingCameras() {
		myCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		if (_target != null)
			targetCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
	}

	public Transform target 
	{
		get {
			return _target;
		}
		set {
			// Cameras are searched again only when the target actually changes.
			if (_target != value) {
				_target = value;
				searchForMissingCameras();
			}
		}
	}
}
