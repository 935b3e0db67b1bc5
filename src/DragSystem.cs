using UnityEngine;

/// <summary>
/// Keeps the world object the player has selected. A tap (a release without a drag) on a world
/// object carrying a Draggable selects it; a tap on anything else in the world clears the
/// selection. LAST_SELECTED keeps the latest selection after it is cleared. The selected object
/// shows its name and level over itself (UIStructureInfo) while it stays selected.
/// </summary>
public class DragSystem : MonoBehaviour {
	public static GameObject SELECTED = null;
	public static GameObject LAST_SELECTED = null;

	private GameObject infoShown;

	void Update() {
		if (SELECTED != infoShown) {
			if (infoShown != null) {
				Destroy(infoShown.GetComponent<UIStructureInfo>());
			}
			if (SELECTED != null && SELECTED.GetComponent<UIStructureInfo>() == null) {
				SELECTED.AddComponent<UIStructureInfo>();
			}
			infoShown = SELECTED;
		}
		if (Inputs.MODE == Inputs.MODE_DISABLE || !Input.GetMouseButtonUp(0) || Inputs.didMove || Inputs.isTouchingUI || Inputs.upHits == null) {
			return;
		}
		for (int i = 0; i < Inputs.upHits.Length; i++) {
			if (Inputs.upHits[i].collider == null) {
				continue;
			}
			// A hit on a part of an object (its build panel, say) selects the object itself.
			Draggable draggable = Inputs.upHits[i].collider.gameObject.GetComponentInParent<Draggable>();
			if (draggable != null) {
				selectSpecified(draggable.gameObject);
				return;
			}
		}
		deselect();
	}

	void OnDestroy() {
		SELECTED = null;
	}

	public void selectSpecified(GameObject target) {
		SELECTED = target;
		LAST_SELECTED = target;
	}

	public void deselect() {
		SELECTED = null;
	}
}
