/*
 * Launches a capital ship: it finds the ship's object by id, copies that ship's "aliment" value
 * from the capital layout data, removes its dragging, repair, status-display and recovery-effect
 * components, refreshes ship selection if present, and attaches AlimentSortie.
 */
using UnityEngine;

public class ShipBaySystem : MonoBehaviour
{
	public static ShipBaySystem instance = null;

	void Awake () {
		instance = this;
	}

	void OnDestroy () {
		// Clears the static reference only if no newer instance has replaced it.
		if(instance == this){
			instance = null;
		}
	}

	static GameObject findCapitalGameObject (int id)
	{
		// Returns the first capital-type object whose id matches, or null if none.
		foreach (Status st in Status.getAllStatusObject ()) {
			if(st.idType!=Status.ID_TYPE_CAPITAL)continue;
			if(st.id==id){
				return st.gameObject;
			}
		}

		return null;
	}

	public static void sortieCapitalShip (int id)
	{
		GameObject g = findCapitalGameObject (id);
		if (g == null) {
			return;
		}

		int capitalIndex = 1;
		for (int i = 0, cnt = SceneSystem.DATA.dataList[capitalIndex][0] ["layout"].Count; i < cnt; i++) {
			// The loop never breaks, so if several layout entries share this id, the last one's
			// aliment is kept.
			if(SceneSystem.DATA.dataList[capitalIndex][0] ["layout"][i]["id"].AsInt!=id){
				continue;
			}
			g.GetComponent<Status>().aliment=SceneSystem.DATA.dataList[capitalIndex][0] ["layout"][i]["aliment"];
		}

		if(g.GetComponent<Draggable>()!=null){
			GameObject.Destroy(g.GetComponent<Draggable>());
		}
		if(g.GetComponent<CapitalRepairsSystem>()!=null){
			GameObject.Destroy(g.GetComponent<CapitalRepairsSystem>());
		}
		if(g.GetComponent<StatusDisplayable>()!=null){
			GameObject.Destroy(g.GetComponent<StatusDisplayable>());
		}
		if(g.GetComponent<HealthRecoveryEffect>()!=null){
			GameObject.Destroy(g.GetComponent<HealthRecoveryEffect>());
		}
		if (ShipSelectable.instance != null) {
			ShipSelectable.instance.refresh();
		}
		g.AddComponent<AlimentSortie> ();
	}
}
