using UnityEngine;

/// <summary>
/// Pans the object it sits on (the world, or the galaxy map) by dragging on the ground plane, and
/// keeps drifting after release with a decaying speed. position is the object's local position,
/// which is the negative of the point being looked at. While PanView.MODE is not 0, or while a
/// selected object is being dragged, the player cannot pan.
/// </summary>
public class InertiaPanable : MonoBehaviour {
	/// <summary>
	/// Fraction of the drift speed lost each second after release.
	/// </summary>
	private const float DAMPING = 5.0f;

	/// <summary>
	/// The view may not leave a circle of this radius around the origin; 0 means no limit.
	/// </summary>
	private float limit;

	public Vector3 touchDownPanelPosition = Vector3.zero;
	private Vector3 velocity = Vector3.zero;

	private Vector3 _position = Vector3.zero;
	private Vector3 touchDownGroundPoint;
	private bool panning;

	void Start() {
		setLimitFromBase();
	}

	void Update() {
		if (Inputs.mouseDown && !Inputs.isTouchingUI && PanView.MODE == 0 && !isDraggingSelection()) {
			Vector3 groundPoint = getGroundPoint();
			if (!panning) {
				panning = true;
				touchDownGroundPoint = groundPoint;
				touchDownPanelPosition = _position;
				velocity = Vector3.zero;
			} else {
				Vector3 previous = _position;
				Vector3 move = groundPoint - touchDownGroundPoint;
				move.y = 0;
				position = touchDownPanelPosition + move;
				if (Time.deltaTime > 0) {
					velocity = (_position - previous) / Time.deltaTime;
				}
			}
			return;
		}
		panning = false;
		if (velocity.sqrMagnitude > 0.0001f) {
			position = _position + velocity * Time.deltaTime;
			velocity *= Mathf.Max(0.0f, 1.0f - DAMPING * Time.deltaTime);
		}
	}

	public Vector3 position {
		get { return _position; }
		set {
			_position = value;
			if (limit > 0 && new Vector2(_position.x, _position.z).magnitude > limit) {
				Vector2 clamped = new Vector2(_position.x, _position.z).normalized * limit;
				_position = new Vector3(clamped.x, _position.y, clamped.y);
			}
			transform.localPosition = _position;
		}
	}

	/// <summary>
	/// The point on the ground the camera looks at, in world space.
	/// </summary>
	public Vector3 focusPoint {
		get {
			Transform cameraTransform = Camera.main.transform;
			Vector3 forward = cameraTransform.forward;
			if (forward.y >= 0) {
				return new Vector3(cameraTransform.position.x, 0, cameraTransform.position.z);
			}
			return cameraTransform.position + forward * (-cameraTransform.position.y / forward.y);
		}
	}

	/// <summary>
	/// Back to the centre of the base, with the limit taken from the base's current size.
	/// </summary>
	public void setDefault() {
		setLimitFromBase();
		velocity = Vector3.zero;
		position = Vector3.zero;
	}

	/// <summary>
	/// The galaxy map may be panned anywhere.
	/// </summary>
	public void setGalaxy() {
		limit = 0;
		velocity = Vector3.zero;
	}

	private void setLimitFromBase() {
		if (gameObject != SceneSystem.WORLD) {
			return;
		}
		limit = SceneSystem.DATA.getBaseAreaSize(SceneSystem.isHome && !SceneSystem.isVisit ? 0 : 1) / 2;
	}

	private bool isDraggingSelection() {
		if (DragSystem.SELECTED == null) {
			return false;
		}
		Draggable draggable = DragSystem.SELECTED.GetComponent<Draggable>();
		return draggable != null && draggable.touchPhase != (int)Draggable.TouchPhase.None;
	}

	/// <summary>
	/// Where the pointer's ray meets the horizontal plane through this object's parent origin.
	/// </summary>
	private Vector3 getGroundPoint() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		float height = transform.parent != null ? transform.parent.position.y : 0.0f;
		if (Mathf.Abs(ray.direction.y) < 0.0001f) {
			return touchDownGroundPoint;
		}
		return ray.GetPoint((height - ray.origin.y) / ray.direction.y);
	}
}
