using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Firing slots for ships around the battlefield: a square lattice over the base area and a margin
/// around it. positions keep the world x and z of each slot in x and y; taken marks slots a ship
/// has reserved (Movable.reservePosition). Slots under a standing structure are not free; a
/// structure stops covering slots once it is unregistered.
/// </summary>
public class TargetGrid : MonoBehaviour {
	/// <summary>
	/// Distance between neighbouring slots.
	/// </summary>
	public const float SPACING = 2.0f;

	/// <summary>
	/// How far beyond the base edge the slots reach.
	/// </summary>
	public const float MARGIN = 30.0f;

	public Vector2[] positions;
	public bool[] taken;

	private List<GameObject> unregistered = new List<GameObject>();

	void Awake() {
		float half = SceneSystem.DATA.getBaseAreaSize(SceneSystem.isHome && !SceneSystem.isVisit ? 0 : 1) / 2.0f + MARGIN;
		int side = Mathf.FloorToInt(half * 2.0f / SPACING) + 1;
		positions = new Vector2[side * side];
		taken = new bool[side * side];
		for (int i = 0; i < side; i++) {
			for (int j = 0; j < side; j++) {
				positions[i * side + j] = new Vector2(-half + i * SPACING, -half + j * SPACING);
			}
		}
	}

	public Vector3 getPosition(int index) {
		return new Vector3(positions[index].x, 0.0f, positions[index].y);
	}

	/// <summary>
	/// Indices of the slots within range of the target on the ground plane that are neither
	/// reserved nor covered by a structure.
	/// </summary>
	public List<int> getFreePositionsInRange(GameObject target, float range) {
		Vector2 center = new Vector2(target.transform.localPosition.x, target.transform.localPosition.z);
		List<GameObject> structures = getStructures();
		List<int> result = new List<int>();
		for (int i = 0; i < positions.Length; i++) {
			if (taken[i] || (positions[i] - center).magnitude > range || isCovered(positions[i], structures)) {
				continue;
			}
			result.Add(i);
		}
		return result;
	}

	/// <summary>
	/// The structure no longer covers any slot, even while its wreck stays on the field.
	/// </summary>
	public void unRegisterStructure(GameObject structure) {
		if (!unregistered.Contains(structure)) {
			unregistered.Add(structure);
		}
	}

	private List<GameObject> getStructures() {
		List<GameObject> structures = new List<GameObject>();
		foreach (Status status in Status.getAllStatusObject()) {
			int idType = Status.getIDType(status.id);
			if (status.alliance < 0 || idType == Status.ID_TYPE_CAPITAL || idType == Status.ID_TYPE_DRONE || idType == Status.ID_TYPE_SKILL) {
				continue;
			}
			if (!unregistered.Contains(status.gameObject)) {
				structures.Add(status.gameObject);
			}
		}
		return structures;
	}

	private bool isCovered(Vector2 slot, List<GameObject> structures) {
		for (int i = 0; i < structures.Count; i++) {
			float reach = Draggable.getGridSize(structures[i]) / 2.0f;
			Vector3 p = structures[i].transform.localPosition;
			if (Mathf.Abs(p.x - slot.x) < reach && Mathf.Abs(p.z - slot.y) < reach) {
				return true;
			}
		}
		return false;
	}
}
