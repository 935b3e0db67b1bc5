using UnityEngine;

/// <summary>
/// Lets a unit ease into motion: once Movable hands its waypoints here, this ramps the Movable's
/// current speed up to its top speed and passes the waypoint on, so Movable's lerp branch eases it
/// in on arrival. Clearing isMoving holds the unit where it is.
/// </summary>
public class Acceleratable : MonoBehaviour {
	/// <summary>
	/// Seconds to reach top speed from a standstill.
	/// </summary>
	public float accelerationTime = 2.0f;

	private bool _isMoving = false;
	private Vector3 _waypoint;
	private Movable movable;

	void Awake() {
		movable = GetComponent<Movable>();
		_waypoint = transform.localPosition;
	}

	void Update() {
		if (!_isMoving || movable.isDisabled) {
			return;
		}
		movable.currentSpeed = Mathf.MoveTowards(movable.currentSpeed, movable.speed, movable.speed / accelerationTime * Time.deltaTime);
		movable._waypoint = _waypoint;
		movable.offline = false;
	}

	public Vector3 waypoint {
		get { return _waypoint; }
		set {
			_waypoint = value;
			isMoving = true;
		}
	}

	public bool isMoving {
		get { return _isMoving; }
		set {
			_isMoving = value;
			// A stopped unit is taken offline at once so Movable leaves it where it stands.
			if (!_isMoving) {
				movable.offline = true;
			}
		}
	}
}
