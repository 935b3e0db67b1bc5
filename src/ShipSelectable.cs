using UnityEngine;

/// <summary>
/// Which capital ship goes into the next battle. SELECTED_CAPITAL is its id. A tap on one of the
/// player's docked capitals selects it; refresh moves the selection to the docked capital with the
/// lowest id when the selected one is not docked (away on an aliment, or not owned).
/// </summary>
public class ShipSelectable : MonoBehaviour {
	public static int SELECTED_CAPITAL = Status.ID_CAPITAL_1;
	public static ShipSelectable instance = null;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	void Start() {
		refresh();
	}

	void Update() {
		if (!Input.GetMouseButtonUp(0) || Inputs.didMove || Inputs.isTouchingUI || Inputs.upHits == null) {
			return;
		}
		for (int i = 0; i < Inputs.upHits.Length; i++) {
			if (Inputs.upHits[i].collider == null) {
				continue;
			}
			Status status = Inputs.upHits[i].collider.gameObject.GetComponentInParent<Status>();
			if (status != null && isDocked(status)) {
				SELECTED_CAPITAL = status.id;
				return;
			}
		}
	}

	public void refresh() {
		Status first = null;
		foreach (Status status in Status.getAllStatusObject()) {
			if (!isDocked(status)) {
				continue;
			}
			if (status.id == SELECTED_CAPITAL) {
				return;
			}
			if (first == null || status.id < first.id) {
				first = status;
			}
		}
		if (first != null) {
			SELECTED_CAPITAL = first.id;
		}
	}

	/// <summary>
	/// One of the player's unlocked capitals, at its dock and not leaving, away or coming back.
	/// </summary>
	private static bool isDocked(Status status) {
		return status.alliance == Status.TYPE_PLAYER && status.locked == 0
			&& Status.getIDType(status.id) == Status.ID_TYPE_CAPITAL
			&& status.GetComponent<AlimentSortie>() == null
			&& status.GetComponent<AlimentTimable>() == null
			&& status.GetComponent<AlimentReturn>() == null;
	}
}
