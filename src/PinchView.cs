using UnityEngine;

/// <summary>
/// Zooms the 3D camera by its field of view. ZOOM is the field of view in degrees: MIN_ZOOM is the
/// widest (farthest) view and MAX_ZOOM the narrowest (closest), so MAX_ZOOM &lt; MIN_ZOOM. A two
/// finger pinch changes ZOOM by perspectiveZoomSpeed per pixel of spread and keeps it in range;
/// a value set by code is applied as it is.
/// </summary>
public class PinchView : MonoBehaviour {
	public static float ZOOM = 20.0f;
	public static float DEFAULT_ZOOM = 20.0f;
	public static float MIN_ZOOM = 30.0f;
	public static float MAX_ZOOM = 10.0f;
	public static float perspectiveZoomSpeed = 1.0f;

	/// <summary>
	/// Size of world-tracking interface objects: 1 at the default zoom, larger when zoomed in.
	/// </summary>
	public static float SCALE {
		get { return DEFAULT_ZOOM / ZOOM; }
	}

	void Update() {
		if (Input.touchCount == 2 && !Inputs.isTouchingUI) {
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			Vector2 touchZeroPrevious = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevious = touchOne.position - touchOne.deltaPosition;
			float previousSpread = (touchZeroPrevious - touchOnePrevious).magnitude;
			float spread = (touchZero.position - touchOne.position).magnitude;
			// Spreading the fingers narrows the view, which brings the world closer.
			ZOOM = Mathf.Clamp(ZOOM - (spread - previousSpread) * perspectiveZoomSpeed * 0.1f, MAX_ZOOM, MIN_ZOOM);
		}

		Camera camera = Camera.main;
		if (camera != null) {
			camera.fieldOfView = ZOOM;
		}
	}
}
