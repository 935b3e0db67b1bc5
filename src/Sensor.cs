using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What a unit can see. targets holds every visible object of the other side that can be fought
/// (skills, mines and mine data are not), filtered to armed or unarmed ones when asked;
/// targetsInRange holds those of them within radius on the ground plane. Both are rebuilt from the
/// scene's objects by distance every frame and whenever refreshSensor is called.
/// </summary>
public class Sensor : MonoBehaviour {
	private static List<Sensor> sensors = new List<Sensor>();

	/// <summary>
	/// Detection range; when left at 0 it is taken from the unit's Status range.
	/// </summary>
	public float radius = 0;
	public bool detectThreatsOnly = false;
	public bool detectNonThreatsOnly = false;

	public List<GameObject> targets = new List<GameObject>();
	public List<GameObject> targetsInRange = new List<GameObject>();

	private List<GameObject> ignoredShips = new List<GameObject>();
	private Status status;

	void Awake() {
		sensors.Add(this);
	}

	void OnDestroy() {
		sensors.Remove(this);
	}

	void Start() {
		status = GetComponent<Status>();
		if (radius <= 0 && status != null) {
			radius = status.range;
		}
		refreshSensor();
	}

	void Update() {
		refreshSensor();
	}

	public static Sensor[] getAllSensor() {
		return sensors.ToArray();
	}

	/// <summary>
	/// The ship is left out of this sensor's targets from now on.
	/// </summary>
	public void ignoreShip(GameObject ship) {
		if (!ignoredShips.Contains(ship)) {
			ignoredShips.Add(ship);
		}
		targets.Remove(ship);
		targetsInRange.Remove(ship);
	}

	public void refreshSensor() {
		targets.Clear();
		targetsInRange.Clear();
		if (status == null) {
			status = GetComponent<Status>();
			if (status == null) {
				return;
			}
		}

		Vector3 here = transform.localPosition;
		foreach (Status other in Status.getAllStatusObject()) {
			if (!isTarget(other)) {
				continue;
			}
			targets.Add(other.gameObject);
			Vector3 d = other.transform.localPosition - here;
			d.y = 0;
			if (d.magnitude <= radius) {
				targetsInRange.Add(other.gameObject);
			}
		}
	}

	private bool isTarget(Status other) {
		if (other == null || other.gameObject == gameObject || other.isHidden) {
			return false;
		}
		// Interface objects carry a Status with no side (-1); they are never seen.
		if (other.alliance < 0 || other.alliance == status.alliance) {
			return false;
		}
		int idType = Status.getIDType(other.id);
		if (idType == Status.ID_TYPE_SKILL || idType == Status.ID_TYPE_MINE || idType == Status.ID_TYPE_MINE_DATA) {
			return false;
		}
		if (ignoredShips.Contains(other.gameObject)) {
			return false;
		}
		bool armed = other.GetComponent<Weapon>() != null;
		if (detectThreatsOnly && !armed) {
			return false;
		}
		if (detectNonThreatsOnly && armed) {
			return false;
		}
		return true;
	}
}
