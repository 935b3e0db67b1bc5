using UnityEngine;

/// <summary>
/// One unit waiting to come onto the field. Added to the world with the unit's data set; on its
/// first frame it makes the unit from the structure prefab for shipID, puts it at location (in the
/// world's space), names it "GameObject (id)[alliance]", gives it a Status bound to its layout
/// entry (shipIndex, or -1 for units not in the layout) and the parts the scene needs, then
/// removes itself. instanceCount counts the ones still waiting.
/// </summary>
public class Warpable : MonoBehaviour {
	public static int instanceCount = 0;

	public string uniqueID = string.Empty;
	public int shipIndex = -1;
	public int shipID = -1;
	public int shipAlliance = 0;
	public bool isAliment = false;
	public Vector3 location = Vector3.zero;
	/// <summary>
	/// The unit that dropped this one, if any; the new unit faces the way it does.
	/// </summary>
	public GameObject deployer_ = null;

	private bool isBuildable = false;
	private int resource1;
	private int resource2;
	private int resource3;
	private int buildTime;

	void Awake() {
		instanceCount++;
	}

	void OnDestroy() {
		instanceCount--;
	}

	void Start() {
		// Removed at the end of this frame even if making the unit fails, so nobody waits forever.
		Destroy(this);
		warp();
	}

	/// <summary>
	/// Makes the unit a new structure that the player is placing, with the costs and build time the
	/// build decision panel offers.
	/// </summary>
	public void setBuildable(int resource1, int resource2, int resource3, int buildTime) {
		isBuildable = true;
		this.resource1 = resource1;
		this.resource2 = resource2;
		this.resource3 = resource3;
		this.buildTime = buildTime;
	}

	private void warp() {
		string prefabName = ModelDisplayable.getPrefabName(shipID);
		if (prefabName == "none") {
			Debug.LogWarning("No structure prefab for id " + shipID);
			return;
		}
		Object prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/structures/" + prefabName, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
		GameObject unit = (GameObject)Instantiate(prefab);
		unit.transform.parent = SceneSystem.WORLD.transform;
		unit.transform.localPosition = location;
		// The meshes load 180 degrees off, as in the shop's tutorial placement.
		unit.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		if (deployer_ != null) {
			unit.transform.rotation = deployer_.transform.rotation;
		}
		unit.transform.localScale = Vector3.one;
		unit.name = "GameObject (" + shipID + ")[" + shipAlliance + "]";
		unit.tag = "Structures";

		Status status = unit.GetComponent<Status>();
		if (status == null) {
			status = unit.AddComponent<Status>();
		}
		status.alliance = shipAlliance;
		status.isAliment = isAliment;
		status.uniqueID = uniqueID;
		status.layoutIndex = shipIndex;
		status.propogateUsingID(Status.ID_TYPE_NONE, shipID);

		int idType = Status.getIDType(shipID);
		if (shipID == Status.ID_SPACE_STATION && unit.GetComponent<WorkerBotSystem>() == null) {
			unit.AddComponent<WorkerBotSystem>();
		}
		if (idType == Status.ID_TYPE_CAPITAL && shipIndex >= 0) {
			unit.AddComponent<DockPositionable>();
		}

		if (SceneSystem.isHome && !SceneSystem.isVisit && shipAlliance == 0) {
			addHomeParts(unit, status, idType);
		}
		if (SceneSystem.isBattle) {
			addBattleParts(unit, status, idType);
		}
	}

	/// <summary>
	/// The player's own base: a timer while building, the build controls, and dragging; a capital
	/// away on an aliment stays unseen at its dock, counting down to its return. A unit of the
	/// layout shows its status marker, and a built refinery its pool (a new one gets both when its
	/// build completes, Buildable).
	/// </summary>
	private void addHomeParts(GameObject unit, Status status, int idType) {
		// Buildable looks for the Timable when it wakes, so the Timable comes first.
		if (!TimeSystem.timeInPast(status.builtDateTime)) {
			unit.AddComponent<Timable>();
		}
		unit.AddComponent<Buildable>();
		if (idType == Status.ID_TYPE_CAPITAL && !TimeSystem.timeInPast(status.alimentDateTime)) {
			StructureMeshControl meshControl = unit.GetComponent<StructureMeshControl>();
			if (meshControl != null) {
				meshControl.setRendererEnabled(false);
			}
			unit.AddComponent<AlimentTimable>();
		} else {
			unit.AddComponent<Draggable>();
			// A docked capital shows its repairs, as one back from an aliment does.
			if (idType == Status.ID_TYPE_CAPITAL) {
				unit.AddComponent<CapitalRepairsSystem>();
			}
			if (!isBuildable && idType == Status.ID_TYPE_RESOURCE && (status.level > 1 || TimeSystem.timeInPast(status.builtDateTime))) {
				unit.AddComponent<ResourcePool>();
			}
			if (!isBuildable) {
				unit.AddComponent<StatusDisplayable>();
			}
		}
		if (isBuildable) {
			UIBuildDecision buildDecision = unit.AddComponent<UIBuildDecision>();
			buildDecision.resource1 = resource1;
			buildDecision.resource2 = resource2;
			buildDecision.resource3 = resource3;
			buildDecision.buildTime = buildTime;
		}
	}

	/// <summary>
	/// A battle: a capital arriving from outside the layout warps in toward the point it was sent
	/// to (an aliment capital toward the cavalry point) and stays unseen until it is in; ships are
	/// handed to the battle result for counting. The prefab holds the unit's body (moving, weapon,
	/// sensor); its mind depends on its side, so it comes here: a capital's ship AI with the enemy
	/// mothership's decisions, an aid ship's sortie, or the player's orders and the skills its
	/// levels name; a drone's ship AI for the player, the enemy drone's chase otherwise. Health is
	/// the level's, a player's capital's less what its repairs still lack.
	/// </summary>
	private void addBattleParts(GameObject unit, Status status, int idType) {
		if (idType == Status.ID_TYPE_CAPITAL) {
			unit.AddComponent<AIShipBehaviour>();
			if (shipAlliance != Status.TYPE_PLAYER) {
				unit.AddComponent<AIEnemyCapitalBehaviour>();
			} else if (isAliment) {
				unit.AddComponent<AIPlayerAlimentCapitalBehaviour>();
			} else {
				unit.AddComponent<ShipNavigationSystem>();
				foreach (int skill in SceneSystem.DATA.getSkillIDs(shipID)) {
					addSkill(unit, skill);
				}
			}
		} else if (idType == Status.ID_TYPE_DRONE) {
			if (shipAlliance == Status.TYPE_PLAYER) {
				unit.AddComponent<AIShipBehaviour>();
			} else {
				unit.AddComponent<AIEnemyDroneBehaviour>();
			}
		}
		if (idType == Status.ID_TYPE_CAPITAL && shipIndex == -1) {
			WarpPointCalculatable warpPoint = unit.AddComponent<WarpPointCalculatable>();
			if (isAliment) {
				warpPoint.touchPoint = BattleSystem.instance.launchCapital.dropShipTouchPoint;
				warpPoint.warpPoint = WarpPointCalculatable.calculateCavalryWarpPoint(warpPoint.touchPoint);
			} else {
				warpPoint.touchPoint = location;
				warpPoint.warpPoint = WarpPointCalculatable.calculateWarpPoint(location);
			}
			status.isHidden = true;
		}

		HealthSystem health = unit.GetComponent<HealthSystem>();
		if (health == null) {
			health = unit.AddComponent<HealthSystem>();
		}
		health.setHealth(status.health);
		if (idType == Status.ID_TYPE_CAPITAL && shipAlliance == Status.TYPE_PLAYER && !isAliment) {
			health.health = CapitalRepairsSystem.getCapitalRemainingHealth(shipID, status.level);
		}
		// While scouting, a unit can be selected (not moved) until the capital's launch removes this.
		if (SceneSystem.PHASE == SceneSystem.PHASE_SCOUT_ENEMY) {
			unit.AddComponent<Draggable>().allowMove = false;
		}
		BattleResultSystem battleResultSystem = UISystem.instance.GetComponent<BattleResultSystem>();
		if (battleResultSystem != null) {
			if (shipAlliance != 0) {
				battleResultSystem.registerEnemy(unit);
			} else if (idType == Status.ID_TYPE_CAPITAL || idType == Status.ID_TYPE_DRONE) {
				battleResultSystem.registerPlayerShip(unit);
			}
		}
	}

	/// <summary>
	/// The skill kind each skill id names.
	/// </summary>
	private static void addSkill(GameObject unit, int skill) {
		switch (skill) {
		case Status.ID_SKILL_1:
			unit.AddComponent<OneShot>();
			break;
		case Status.ID_SKILL_3:
			unit.AddComponent<StunShot>();
			break;
		case Status.ID_SKILL_4:
			unit.AddComponent<FiveShot>();
			break;
		case Status.ID_SKILL_11:
			unit.AddComponent<Hacking>();
			break;
		case Status.ID_SKILL_12:
			unit.AddComponent<Rage>();
			break;
		case Status.ID_SKILL_14:
			unit.AddComponent<Deflect>();
			break;
		case Status.ID_SKILL_15:
			unit.AddComponent<Slam>();
			break;
		case Status.ID_SKILL_16:
			unit.AddComponent<Teleport>();
			break;
		}
	}
}
