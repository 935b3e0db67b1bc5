using UnityEngine;

/// <summary>
/// Parks a capital ship at its dock by the ship bay. Docks run outward from the bay, SPACING
/// apart; shipNumber is the ship's dock, its place among its side's capitals by id, and stays -1
/// until the ship has been placed.
/// </summary>
public class DockPositionable : MonoBehaviour {
	public const float SPACING = 8.0f;

	public int shipNumber = -1;

	void Start() {
		reposition();
	}

	public void reposition() {
		Status status = GetComponent<Status>();
		int number = 0;
		foreach (Status other in Status.getAllStatusObject()) {
			if (other != status && other.alliance == status.alliance && Status.getIDType(other.id) == Status.ID_TYPE_CAPITAL && other.id < status.id) {
				number++;
			}
		}

		Vector3 bay = ShipBayLayoutable.getShipBayPosition();
		Vector3 outward = bay.normalized;
		Vector3 dock = bay + outward * (SPACING * (number + 1));
		transform.localPosition = new Vector3(dock.x, transform.localPosition.y, dock.z);
		// Docked ships lie side by side, bows pointing along the row.
		transform.localRotation = Quaternion.LookRotation(Vector3.Cross(Vector3.up, outward));
		shipNumber = number;
	}
}
