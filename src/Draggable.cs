using System.Collections;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Lets the player move a selected base object by pressing on it and dragging; it follows the
/// pointer on the ground in whole grid steps. overlapping tells whether its footprint (the grid
/// size of its level) reaches outside the base circle or onto another structure. Let go, it is
/// stored where it stands (drop).
/// </summary>
public class Draggable : MonoBehaviour {
	public enum TouchPhase {
		None,
		Began,
		Moved
	}

	public int touchPhase = (int)TouchPhase.None;
	public bool allowMove = true;
	public bool overlapping = false;

	private Vector3 grabOffset;

	void Update() {
		if (DragSystem.SELECTED != gameObject) {
			touchPhase = (int)TouchPhase.None;
			return;
		}

		if (!Inputs.mouseDown || !allowMove || Inputs.MODE == Inputs.MODE_DISABLE) {
			if (touchPhase == (int)TouchPhase.Moved) {
				drop();
			}
			touchPhase = (int)TouchPhase.None;
		} else if (touchPhase == (int)TouchPhase.None) {
			if (isPressedOnSelf()) {
				grabOffset = transform.localPosition - getGroundPoint();
				touchPhase = (int)TouchPhase.Began;
			}
		} else {
			Vector3 point = getGroundPoint() + grabOffset;
			transform.localPosition = new Vector3(Mathf.Round(point.x), transform.localPosition.y, Mathf.Round(point.z));
			touchPhase = (int)TouchPhase.Moved;
		}

		overlapping = isOverlapping(gameObject, transform.localPosition);
	}

	public void select() {
		DragSystem.SELECTED = gameObject;
		DragSystem.LAST_SELECTED = gameObject;
	}

	public void deselect() {
		if (DragSystem.SELECTED == gameObject) {
			DragSystem.SELECTED = null;
		}
		touchPhase = (int)TouchPhase.None;
	}

	/// <summary>
	/// The end of a drag: a structure of the player's layout is stored at its new place; where it
	/// overlaps, it goes back to its stored place. A new structure (still being placed) is stored
	/// by its build.
	/// </summary>
	public void drop() {
		Status status = GetComponent<Status>();
		JSONNode entry = status == null ? null : SceneSystem.DATA.findLayoutEntry(status._id);
		if (entry == null || GetComponent<UIBuildDecision>() != null) {
			return;
		}
		Vector3 stored = new Vector3(entry["x"].AsFloat, transform.localPosition.y, entry["z"].AsFloat);
		if (isOverlapping(gameObject, transform.localPosition)) {
			transform.localPosition = stored;
		} else if (transform.localPosition != stored) {
			Hashtable data = new Hashtable();
			data["object_id"] = (string)status._id;
			data["x"] = transform.localPosition.x;
			data["z"] = transform.localPosition.z;
			SceneSystem.DATA.moveStructure(data);
		}
	}

	/// <summary>
	/// True when target, standing at localPosition, would reach past the base edge or onto another
	/// structure. Footprints are squares of the level's grid size.
	/// </summary>
	public static bool isOverlapping(GameObject target, Vector3 localPosition) {
		float half = getGridSize(target) / 2.0f;
		float radius = SceneSystem.DATA.getBaseAreaSize(SceneSystem.isBattle || SceneSystem.isVisit ? 1 : 0) / 2.0f;
		if (new Vector2(localPosition.x, localPosition.z).magnitude + half > radius) {
			return true;
		}
		foreach (GameObject other in GameObject.FindGameObjectsWithTag("Structures")) {
			if (other == target) {
				continue;
			}
			float reach = half + getGridSize(other) / 2.0f;
			Vector3 d = other.transform.localPosition - localPosition;
			if (Mathf.Abs(d.x) < reach && Mathf.Abs(d.z) < reach) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The side of the object's square footprint in grid cells, from its level data; 1 without
	/// data. The star command's grid size is the side of the base area, so its footprint is its
	/// collider's side.
	/// </summary>
	public static int getGridSize(GameObject target) {
		Status status = target.GetComponent<Status>();
		if (status == null) {
			return 1;
		}
		if (status.id == Status.ID_SPACE_STATION) {
			BoxCollider box = target.GetComponent<BoxCollider>();
			return box == null ? 1 : Mathf.RoundToInt(box.size.x);
		}
		StructureLevel level = StructureMap.getLevel(status.id, Mathf.Max(1, status.level));
		if (level == null || level.gridSize <= 0) {
			return 1;
		}
		return level.gridSize;
	}

	private bool isPressedOnSelf() {
		if (Inputs.downHits == null) {
			return false;
		}
		for (int i = 0; i < Inputs.downHits.Length; i++) {
			if (Inputs.downHits[i].collider != null && Inputs.downHits[i].collider.gameObject.GetComponentInParent<Draggable>() == this) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Where the pointer's ray meets the ground, in the parent's space.
	/// </summary>
	private Vector3 getGroundPoint() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		Transform parent = transform.parent;
		float height = parent != null ? parent.position.y : 0.0f;
		Vector3 point = ray.direction.y == 0 ? ray.origin : ray.GetPoint((height - ray.origin.y) / ray.direction.y);
		return parent != null ? parent.InverseTransformPoint(point) : point;
	}
}
