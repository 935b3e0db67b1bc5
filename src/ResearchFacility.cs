using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// On the research facility: holds one child object (Status and Buildable) for each researchable
/// id of the player, bound to its layout entry, through which research is started and followed.
/// </summary>
public class ResearchFacility : MonoBehaviour
{
	Dictionary<int, Status> researchStatuses = new Dictionary<int, Status>();

	void Start()
	{
		// The research items belong to the player's own home, not to a base seen in a battle, visit or replay.
		if (!SceneSystem.isHome || SceneSystem.isVisit) {
			return;
		}
		foreach (int id in Status.allPlayerSideIDs) {
			if (!Status.isResearchable(id)) {
				continue;
			}
			GameObject item = new GameObject("GameObject (research" + id + ")");
			item.transform.parent = transform;
			Status status = item.AddComponent<Status>();
			status.alliance = Status.TYPE_PLAYER;
			researchStatuses[id] = status;
			item.AddComponent<Buildable>();
		}
		refreshStatuses();
		SceneSystem.DATA.dataList.onSetData += onSetData;
	}

	void OnDestroy()
	{
		SceneSystem.DATA.dataList.onSetData -= onSetData;
	}

	void onSetData(int index)
	{
		if (index == (int)DataSystem.DataType.Player) {
			refreshStatuses();
		}
	}

	/// <summary>
	/// Binds each item to the player's layout entry of its id (an id not researched yet has none)
	/// and gives the one under research its timer.
	/// </summary>
	void refreshStatuses()
	{
		JSONNode layout = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["layout"];
		foreach (KeyValuePair<int, Status> pair in researchStatuses) {
			string _id = string.Empty;
			for (int i = 0; i < layout.Count; i++) {
				if (layout[i]["id"].AsInt == pair.Key) {
					_id = layout[i]["_id"].Value;
				}
			}
			// A skill not researched yet has no level to take stats from.
			if (_id == string.Empty && Status.getIDType(pair.Key) == Status.ID_TYPE_SKILL) {
				pair.Value.id = pair.Key;
				continue;
			}
			pair.Value.propogateStatus(pair.Key, _id);
			if (!TimeSystem.timeInPast(pair.Value.builtDateTime) && pair.Value.GetComponent<Timable>() == null) {
				pair.Value.gameObject.AddComponent<Timable>();
			}
		}
	}

	public Status currentResearchStatus
	{
		get {
			foreach (Status status in researchStatuses.Values) {
				if ((string)status._id != string.Empty && !TimeSystem.timeInPast(status.builtDateTime)) {
					return status;
				}
			}
			return null;
		}
	}

	public bool isResearching
	{
		get { return currentResearchStatus != null; }
	}

	public Status getStatusObjectFromID(int id)
	{
		Status status;
		return researchStatuses.TryGetValue(id, out status) ? status : null;
	}

	/// <summary>
	/// True when nothing is under research and some entry is unlocked and affordable, by the same
	/// rules as the research list (UIResearchSystem).
	/// </summary>
	public bool checkAvailableResearch()
	{
		if (isResearching) {
			return false;
		}
		DataSystem data = SceneSystem.DATA;
		int researchLevel = data.getResearchLevel(0);
		int starCommandLevel = data.getStarCommandLevel(0);
		int stock = data.getResourceValue(0, DataSystem.RESOURCES_1_ID);
		foreach (ResearchData research in data.getResearchUpgradeData(0)) {
			if (research.maxLevel || research.requireResearchLevel > researchLevel || research.cost > stock) {
				continue;
			}
			ResearchStructureData structure = research as ResearchStructureData;
			if (structure != null && structure.requireStarCommandLevel > starCommandLevel) {
				continue;
			}
			ResearchSkillData skill = research as ResearchSkillData;
			if (skill != null && (!skill.hasPairShip || skill.requireShipLevel > skill.currentShipLevel)) {
				continue;
			}
			return true;
		}
		return false;
	}

	public static void beginResearch(Status status)
	{
		status.GetComponent<Buildable>().requestResearch();
	}

	public static void beginResearchWithInstant(Status status)
	{
		status.GetComponent<Buildable>().requestResearchWithInstant();
	}
}
