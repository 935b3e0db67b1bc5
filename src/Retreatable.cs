using UnityEngine;

/// <summary>
/// Sends a unit off the field: its waypoint is a point straight out from the base centre, past the
/// base edge. Drones read the waypoint themselves; a Movable is pointed at it here and removes the
/// unit there, so the battle result sees the ship gone.
/// </summary>
public class Retreatable : MonoBehaviour {
	/// <summary>
	/// How far past the base edge the retreat point lies.
	/// </summary>
	public const float RETREAT_MARGIN = 20.0f;

	public Vector3 waypoint;

	void Awake() {
		Vector3 direction = transform.localPosition;
		direction.y = 0;
		// A unit standing on the centre leaves the way ships come in, toward -z.
		if (direction.sqrMagnitude < 0.0001f) {
			direction = Vector3.back;
		}
		float radius = SceneSystem.DATA.getBaseAreaSize(1) / 2 + RETREAT_MARGIN;
		waypoint = direction.normalized * radius;
	}

	void Start() {
		Movable movable = GetComponent<Movable>();
		if (movable != null) {
			movable.currentSpeed = movable.speed;
			movable.waypoint = waypoint;
			movable.destroyOnArrival = true;
		}
	}
}
