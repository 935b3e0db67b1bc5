using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The game's data: dataList holds what the server sent (DataType names each list), the
/// subsystems read from it, the queries compute from it with the rules of Status, StructureMap and
/// SkillMap, and each request sends one command through WebSocketSystem (see the protocol at the
/// top of WebSocketSystem.cs) and stores the reply.
///
/// Most commands that change the player carry a patch the client computed: params
/// {player: {field: new value, ...}, layout: [entry, ...]} where an entry with an _id replaces
/// those fields of that layout entry, one without an _id is a new entry (the server gives it an
/// _id and answers it as result {_id}), and {_id, remove: true} removes one. Such a reply carries
/// lists {"1": [player]}.
/// </summary>
public class DataSystem : MonoBehaviour
{
	/// <summary>
	/// The lists of dataList. A list holding one document keeps it as element 0 of an array.
	/// </summary>
	public enum DataType
	{
		Structure = 0,			// [{id, name, levelCap, levels: {"1": {resource1.., buildTime, gridSize, ...}}}]
		Player = 1,				// [player]: {_id, name, type, level, exp, trophies, intel, resource1-3, diamonds,
								//   alliance ("-1": none), allianceName, allianceRank, requestAlliance, layout: [{_id, id, x, z,
								//   level, built, buildExp, updated, locked, aliment, subSystemID, subSystemBuilt,
								//   subSystemAmount}], tutorial {}, snsRewards {}, monthlyPass, taReward, elementSystem,
								//   vip, aliment [aid ships], sos, dispatch, attackLog, map, scanned, eventMap, noiseStatus, damages}
		Enemy = 2,				// [enemy]: a player document of the target, plus stealableResource1-3, winTrophies,
								//   winIntel, boss, shipRewardable, event, cavalry, aliment, taStructuresLevel
		EnemyAliment = 3,		// [aid ships defending the target]
		Skill = 4,				// [{id, name, levelCap, levels: {"1": {...}}}]
		GalaxyMap = 5,			// [star]: {_id, type, area, index, occupied, level, resource1-3, trophies, ...}
		Settings = 6,			// {settings, galaxyMapLayout, monthlyPass, sns, dispatch, alliance, revenge, news,
								//   diamondRate {time, resource1, resource2, resource3}, playerExp [total exp per level],
								//   attackCost [resource1 per star command level], droneUnlock [drone ids in unlock
								//   order], droneRole {"<drone id>": DroneRoleType name},
								//   alimentTime (seconds an aid ship stays)}
		TutorialPlayer = 7,		// loaded by the client from Resources
		Alliance = 8,			// own alliance: {_id, name, description, emblem, members, waiting, maxMember, intel,
								//   point, requiredTrophies, joinType, language, playStyle, taStatus, taMap, log, enemy, chat}
		ViewedAlliance = 9,		// the alliance being viewed, same shape
		TutorialEnemy = 10,		// loaded by the client from Resources
		AllianceSearch = 11,	// {results: [{_id, name, memberCount, maxMember}]}
		Ranking = 12,			// {"<type>": {ranking: [...], dataCount}}
		League = 13,			// current and next league
		PaidItem = 14,			// [paid item details]
		ReplayPlayer = 15,		// [player] as recorded in the replay being played
		ReplayEvent = 16,		// [events] of the replay being played
		TitanAssault = 17,		// current titan assault operation
		TitanAssaultLog = 18,	// [past titan assault logs]
		RecommendAlliance = 19,	// an alliance recommended to a player without one
		PlayerAliment = 20,		// [aid ships defending the player]
		Noise = 21,				// the Noise's stages {"1": star, "2": star, ...}; noiseStatus.progress names the current one
	}

	public enum EVENT_STAGE_ID
	{
		THE_NOISE = 10,
		THE_NOISE_HARD = 11,
	}

	public const int RESOURCES_1_ID = 1;
	public const int RESOURCES_2_ID = 2;
	public const int RESOURCES_3_ID = 3;
	public DataList dataList = new DataList(22);

	public ElementSystem elementSystem = new ElementSystem();
	public VipSystem vipSystem = new VipSystem();
	public MonthlyPassSystem monthlyPassSystem = new MonthlyPassSystem();
	public SNSRewardSystem snsRewardSystem = new SNSRewardSystem();
	public TARewardSystem taRewardSystem = new TARewardSystem();
	public TitanAssaultSystem titanAssaultSystem = new TitanAssaultSystem();
	public ChatSystem chatSystem = new ChatSystem();

	public event Action ENEMY_DATA_LOADED_EVENT;
	public event Action ALLIANCE_DATA_LOADED_EVENT;
	public event Action<JSONNode> SAVE_BATTLE_RESULT_LOADED_EVENT;
	public event Action<string> VALIDATE_PURCHASE_FINISH_EVENT;

	public int currentConstructionAmount = 0;
	/// <summary>
	/// What the scouted star offers (resource1-3 and trophies), kept on this side only.
	/// </summary>
	public int[] scannedStarRewardStats = new int[4];

	string loginCommand = "login";
	string loginID = string.Empty;
	string loginHash = string.Empty;

	readonly Dictionary<int, Action<JSONNode>> handlers = new Dictionary<int, Action<JSONNode>>();
	bool applyingLists = false;

	void Awake()
	{
		dataList.onSetData += onSetData;
		// Until the login reply, the player list reads as a JSON null: [0]["alliance"] is missing
		// (UIChat.Start, in every scene, finds no alliance), and PurchaseSystem still waits for it.
		dataList[(int)DataType.Player] = JSON.Parse("null");
	}

	//=== network ===

	/// <summary>
	/// The first message on a new socket.
	/// </summary>
	public string loginMessage(int seq, string token)
	{
		JSONClass p = new JSONClass();
		p["_id"] = loginID != string.Empty ? loginID : LoginSystem._id;
		p["hash"] = loginHash != string.Empty ? loginHash : LoginSystem.hash;
		p["token"] = token;
		p["type"] = loginCommand == "loginByNPC" ? "npc" : loginCommand == "loginByTitanArea" ? "titanArea" : "player";
		handlers[seq] = onLogin;
		return "{\"cmd\":\"login\",\"seq\":" + seq + ",\"params\":" + p.ToString() + "}";
	}

	/// <summary>
	/// Handles one message from the server: stores its lists, then runs the handler of its request.
	/// </summary>
	public void receive(JSONNode json)
	{
		int seq = json["seq"].AsInt;
		Action<JSONNode> handler = null;
		if (handlers.TryGetValue(seq, out handler)) {
			handlers.Remove(seq);
		}
		if (json["error"] != null) {
			Debug.LogWarning(json["cmd"].Value + " refused: " + json["error"].Value);
			if (seq != 0) {
				Buildable.BuildRequesting = 0;
				ErrorPopup.displayError();
			}
			return;
		}
		applyLists(json["lists"]);
		switch (json["cmd"].Value) {
		case "chat":
			chatSystem.addChatData(new ChatData(json["result"]));
			break;
		case "deleteChat":
			chatSystem.deleteChatData(json["result"]["_id"].Value);
			break;
		case "attacked":
			WebSocketSystem.instance.closeSocket();
			ErrorPopup.displayAttackWarning(json["result"]["until"].Value);
			break;
		}
		if (handler != null) {
			handler(json["result"]);
		}
	}

	void applyLists(JSONNode lists)
	{
		if (lists == null) {
			return;
		}
		List<int> indices = new List<int>();
		applyingLists = true;
		foreach (KeyValuePair<string, JSONNode> list in lists.AsObject) {
			int index = int.Parse(list.Key);
			dataList[index] = list.Value == null ? null : list.Value;
			indices.Add(index);
		}
		applyingLists = false;
		// Master data first, so the player's subsystems read the new tables.
		indices.Sort();
		foreach (int first in new int[] { (int)DataType.Structure, (int)DataType.Skill, (int)DataType.Settings }) {
			if (indices.Remove(first)) {
				refreshFromList(first);
			}
		}
		foreach (int index in indices) {
			refreshFromList(index);
		}
	}

	void onSetData(int index)
	{
		if (!applyingLists) {
			refreshFromList(index);
		}
	}

	void refreshFromList(int index)
	{
		if (dataList[index] == null) {
			return;
		}
		switch ((DataType)index) {
		case DataType.Structure:
			StructureMap structureMap = gameObject.GetComponent<StructureMap>();
			if (structureMap == null) {
				structureMap = gameObject.AddComponent<StructureMap>();
			}
			structureMap.initialize();
			break;
		case DataType.Skill:
			SkillMap skillMap = gameObject.GetComponent<SkillMap>();
			if (skillMap == null) {
				skillMap = gameObject.AddComponent<SkillMap>();
			}
			skillMap.initialize();
			break;
		case DataType.Settings:
			monthlyPassSystem.initializeMasterFromDataList();
			snsRewardSystem.initializeMasterFromDataList();
			vipSystem.initializeMasterFromDataList();
			elementSystem.initializeMasterFromDataList();
			break;
		case DataType.Player:
			monthlyPassSystem.refreshFromPlayerData();
			snsRewardSystem.refreshFromPlayerData();
			taRewardSystem.refreshFromPlayerData();
			vipSystem.refreshFromPlayerData();
			elementSystem.refreshFromPlayerData();
			updateCurrentConstructionAmount();
			break;
		case DataType.Alliance:
			titanAssaultSystem.refreshFromDataList();
			chatSystem.refreshFromDataList();
			break;
		case DataType.TitanAssault:
			titanAssaultSystem.refreshFromDataList();
			break;
		}
	}

	/// <summary>
	/// Sends one command; the handler gets the reply's result once its lists are stored.
	/// </summary>
	int request(string cmd, JSONNode parameters, Action<JSONNode> handler = null)
	{
		int seq = WebSocketSystem.send(cmd, parameters);
		if (handler != null) {
			handlers[seq] = handler;
		}
		return seq;
	}

	int request(string cmd, Hashtable parameters, Action<JSONNode> handler = null)
	{
		return request(cmd, toJSON(parameters), handler);
	}

	static JSONNode toJSON(object value)
	{
		if (value == null) {
			return JSON.Parse("null");
		}
		if (value is JSONNode) {
			return (JSONNode)value;
		}
		if (value is string || value is SafeString) {
			return new JSONData(value.ToString());
		}
		if (value is bool) {
			return new JSONData((bool)value);
		}
		if (value is SafeInt) {
			return new JSONData((int)(SafeInt)value);
		}
		if (value is SafeFloat) {
			return new JSONData((float)(SafeFloat)value);
		}
		if (value is float || value is double) {
			return new JSONData(Convert.ToDouble(value));
		}
		if (value is DateTime) {
			return new JSONData(TimeSystem.format((DateTime)value));
		}
		if (value is IConvertible && !(value is char)) {
			return new JSONData(Convert.ToInt64(value));
		}
		if (value is IDictionary) {
			JSONClass map = new JSONClass();
			foreach (DictionaryEntry entry in (IDictionary)value) {
				map[entry.Key.ToString()] = toJSON(entry.Value);
			}
			return map;
		}
		if (value is IEnumerable) {
			JSONArray array = new JSONArray();
			foreach (object item in (IEnumerable)value) {
				array.Add(toJSON(item));
			}
			return array;
		}
		return new JSONData(value.ToString());
	}

	//=== sign-in ===

	public void login(string _id, string hash)
	{
		startLogin("login", _id, hash);
	}

	public void loginByNPC(string _id, string hash)
	{
		startLogin("loginByNPC", _id, hash);
	}

	public void loginByTitanArea(string _id, string hash)
	{
		startLogin("loginByTitanArea", _id, hash);
	}

	void startLogin(string command, string _id, string hash)
	{
		loginCommand = command;
		loginID = _id;
		loginHash = hash;
		WebSocketSystem.instance.login();
	}

	/// <summary>
	/// Reply to login: lists 0-6, 8, 13, 14, 17-21 and result {time}. A first sign-in goes on to the
	/// home scene, or to the tutorial for a player just created or one who left it in its middle.
	/// </summary>
	void onLogin(JSONNode result)
	{
		if (result["time"] != null) {
			TimeSystem.setServerTime(result["time"].Value);
		}
		if (SceneSystem.SCENE == SceneSystem.SCENE_INITIAL) {
			if (TutorialSystem.isUnfinished()) {
				SceneSystem.PHASE = SceneSystem.PHASE_TUTORIAL;
			}
			SceneSystem.SCENE = SceneSystem.PHASE == SceneSystem.PHASE_TUTORIAL ? SceneSystem.SCENE_TUTORIAL_HOME : SceneSystem.SCENE_HOME;
		}
	}

	/// <summary>
	/// Debug look-ups for the debug sign-in panel, made before any login: LoginSystem.findByName.
	/// </summary>
	public void getPlayersByName(string name)
	{
		LoginSystem.instance.findByName("getPlayersByName", name);
	}

	public void getNPCsByName(string name)
	{
		LoginSystem.instance.findByName("getNPCsByName", name);
	}

	public void getTitanAreasByName(string name)
	{
		LoginSystem.instance.findByName("getTitanAreasByName", name);
	}

	//=== queries ===

	/// <summary>
	/// The list holding a side's base: 0 the player (the recorded one during a replay), 1 the enemy.
	/// </summary>
	int listOf(int playerType)
	{
		if (playerType == 0) {
			return SceneSystem.isReplay ? (int)DataType.ReplayPlayer : (int)DataType.Player;
		}
		return (int)DataType.Enemy;
	}

	JSONNode documentOf(int playerType)
	{
		return dataList[listOf(playerType)][0];
	}

	/// <summary>
	/// A layout entry's finished level: the stored level is the target as soon as an upgrade starts
	/// (the same rule as Status.currentLevel).
	/// </summary>
	static int finishedLevel(JSONNode entry)
	{
		int level = entry["level"].AsInt;
		if (level > 1 && !TimeSystem.timeInPast(entry["built"].Value)) {
			return level - 1;
		}
		return level;
	}

	static bool isUnderConstruction(JSONNode entry)
	{
		return !TimeSystem.timeInPast(entry["built"].Value);
	}

	JSONNode findLayoutEntry(int playerType, int id)
	{
		foreach (JSONNode entry in documentOf(playerType)["layout"].AsArray) {
			if (entry["id"].AsInt == id) {
				return entry;
			}
		}
		return null;
	}

	public JSONNode findLayoutEntry(string _id)
	{
		foreach (JSONNode entry in dataList[(int)DataType.Player][0]["layout"].AsArray) {
			if (entry["_id"].Value == _id) {
				return entry;
			}
		}
		return null;
	}

	public int getStarCommandLevel(int playerType = 0)
	{
		JSONNode entry = findLayoutEntry(playerType, Status.ID_SPACE_STATION);
		return entry == null ? 0 : finishedLevel(entry);
	}

	/// <summary>
	/// The side of the base area, from the star command level's grid size; a base without a star
	/// command (a titan area) has the largest one.
	/// </summary>
	public int getBaseAreaSize(int playerType)
	{
		int level = getStarCommandLevel(playerType);
		if (level == 0) {
			level = StructureMap.getMaxLevel(Status.ID_SPACE_STATION);
		}
		return StructureMap.getLevel(Status.ID_SPACE_STATION, level).gridSize;
	}

	public int getCapitalLevel(int capitalID, int playerType = 0)
	{
		JSONNode entry = findLayoutEntry(playerType, capitalID);
		return entry == null ? 0 : finishedLevel(entry);
	}

	public int getResearchLevel(int playerType)
	{
		JSONNode entry = findLayoutEntry(playerType, Status.ID_RESEARCH_LAB);
		return entry == null ? 0 : finishedLevel(entry);
	}

	public int getResourceValue(int playerType, int resourceID)
	{
		return documentOf(playerType)["resource" + resourceID].AsInt;
	}

	public bool hasEnoughResources(int cost1, int cost2, int cost3)
	{
		return getResourceValue(0, RESOURCES_1_ID) >= cost1
			&& getResourceValue(0, RESOURCES_2_ID) >= cost2
			&& getResourceValue(0, RESOURCES_3_ID) >= cost3;
	}

	public int getEnamyDataEvent()
	{
		if (dataList[(int)DataType.Enemy] == null) {
			return 0;
		}
		return dataList[(int)DataType.Enemy][0]["event"].AsInt;
	}

	public string getObjectIDFromID(int id)
	{
		JSONNode entry = findLayoutEntry(0, id);
		return entry == null ? string.Empty : entry["_id"].Value;
	}

	public Dictionary<int, int> getPlayerStructureAmountAllID()
	{
		Dictionary<int, int> amounts = new Dictionary<int, int>();
		foreach (JSONNode entry in dataList[(int)DataType.Player][0]["layout"].AsArray) {
			int id = entry["id"].AsInt;
			int amount;
			amounts.TryGetValue(id, out amount);
			amounts[id] = amount + 1;
		}
		return amounts;
	}

	public int getPlayerStructureAmountByID(int id)
	{
		int amount;
		getPlayerStructureAmountAllID().TryGetValue(id, out amount);
		return amount;
	}

	/// <summary>
	/// How many of a structure the star command level allows: each level row of the structure
	/// allows its quantity from its reqScLvforQty on.
	/// </summary>
	public int getMaxBuildableWithSCLevel(int id, int starCommandLevel)
	{
		int max = 0;
		StructureLevel[] levels = StructureMap.getLevels(id);
		if (levels == null) {
			return 0;
		}
		foreach (StructureLevel level in levels) {
			if (level.reqScLvforQty <= starCommandLevel && level.quantity > max) {
				max = level.quantity;
			}
		}
		return max;
	}

	public int getMaxBuildableAtCurrentSCLevel(int id)
	{
		return getMaxBuildableWithSCLevel(id, getStarCommandLevel(0));
	}

	/// <summary>
	/// The star command level that next allows one more of the structure; 0 when none does.
	/// </summary>
	public int getNextReqScLvforQty(int id)
	{
		int current = getMaxBuildableAtCurrentSCLevel(id);
		int next = 0;
		StructureLevel[] levels = StructureMap.getLevels(id);
		if (levels == null) {
			return 0;
		}
		foreach (StructureLevel level in levels) {
			if (level.quantity > current && (next == 0 || level.reqScLvforQty < next)) {
				next = level.reqScLvforQty;
			}
		}
		return next;
	}

	public bool didBuildAllianceHall(int playerType = 0)
	{
		JSONNode entry = findLayoutEntry(playerType, Status.ID_ALLIANCE_HALL);
		return entry != null && TimeSystem.timeInPast(entry["built"].Value);
	}

	public bool didUnlockAllianceHall()
	{
		return getMaxBuildableAtCurrentSCLevel(Status.ID_ALLIANCE_HALL) > 0;
	}

	public bool didUnlockResource03()
	{
		return getMaxBuildableAtCurrentSCLevel(Status.ID_STORAGE_3) > 0;
	}

	static readonly int[] CAPITAL_IDS = { Status.ID_CAPITAL_1, Status.ID_CAPITAL_2, Status.ID_CAPITAL_3, Status.ID_CAPITAL_4, Status.ID_CAPITAL_5 };

	public bool hasUnlockCapital(int capitalID)
	{
		JSONNode entry = findLayoutEntry(0, capitalID);
		return entry != null && entry["locked"].AsInt == 0;
	}

	/// <summary>
	/// Capital ships the player has not unlocked yet.
	/// </summary>
	public int getLockedCapitals()
	{
		int locked = 0;
		foreach (int id in CAPITAL_IDS) {
			if (!hasUnlockCapital(id)) {
				locked++;
			}
		}
		return locked;
	}

	/// <summary>
	/// Capital ships a ship bay of this level holds.
	/// </summary>
	public int getCapitalSlotsAvailable(int shipBayLevel)
	{
		StructureLevel level = StructureMap.getLevel(Status.ID_SHIP_BAY, shipBayLevel);
		return level == null ? 0 : (int)level.carriersUnlocked;
	}

	public int getCurrentCapitalSlotsAvailable()
	{
		JSONNode entry = findLayoutEntry(0, Status.ID_SHIP_BAY);
		return entry == null ? 0 : getCapitalSlotsAvailable(finishedLevel(entry));
	}

	/// <summary>
	/// The skills the capital's levels up to its current one bring.
	/// </summary>
	public List<int> getSkillIDs(int capitalID)
	{
		List<int> skills = new List<int>();
		StructureLevel[] levels = StructureMap.getLevels(capitalID);
		int capitalLevel = getCapitalLevel(capitalID);
		for (int i = 0; levels != null && i < levels.Length && i < capitalLevel; i++) {
			int skill = levels[i].skills;
			if (Status.getIDType(skill) == Status.ID_TYPE_SKILL && !skills.Contains(skill)) {
				skills.Add(skill);
			}
		}
		return skills;
	}

	/// <summary>
	/// Storage caps by resource (index 0-2): the sum over the side's finished structures.
	/// </summary>
	public int[] getMaxResourceLevels(int playerType)
	{
		int[] max = new int[3];
		foreach (JSONNode entry in documentOf(playerType)["layout"].AsArray) {
			StructureLevel level = StructureMap.getLevel(entry["id"].AsInt, finishedLevel(entry));
			if (level == null || (level.maxStorage1 == 0 && level.maxStorage2 == 0 && level.maxStorage3 == 0)) {
				continue;
			}
			max[0] += level.maxStorage1;
			max[1] += level.maxStorage2;
			max[2] += level.maxStorage3;
		}
		return max;
	}

	/// <summary>
	/// Production per hour by resource (index 0-2) of the player's finished refineries, with the
	/// VIP gain rate.
	/// </summary>
	public int[] getBaseTotalResourcesPerHour()
	{
		float[] perHour = new float[3];
		foreach (JSONNode entry in dataList[(int)DataType.Player][0]["layout"].AsArray) {
			int id = entry["id"].AsInt;
			int resource = id == Status.ID_RESOURCE_1 ? 0 : id == Status.ID_RESOURCE_2 ? 1 : -1;
			if (resource < 0 || finishedLevel(entry) < 1 || (entry["level"].AsInt == 1 && isUnderConstruction(entry))) {
				continue;
			}
			perHour[resource] += StructureMap.getLevel(id, finishedLevel(entry)).resourcesPerHour;
		}
		float rate = vipSystem.getResourceGainRate();
		return new int[] { (int)(perHour[0] * rate), (int)(perHour[1] * rate), (int)(perHour[2] * rate) };
	}

	/// <summary>
	/// Resource 1 an attack costs at the player's star command level.
	/// </summary>
	public int getAttackCost()
	{
		JSONNode costs = dataList[(int)DataType.Settings]["attackCost"];
		return costs[Mathf.Clamp(getStarCommandLevel(0), 1, costs.Count) - 1].AsInt;
	}

	/// <summary>
	/// Counts the player's structures under construction and returns that count.
	/// </summary>
	public int updateCurrentConstructionAmount()
	{
		int amount = 0;
		foreach (JSONNode entry in dataList[(int)DataType.Player][0]["layout"].AsArray) {
			if (!Status.isResearchable(entry["id"].AsInt) && isUnderConstruction(entry)) {
				amount++;
			}
		}
		currentConstructionAmount = amount;
		return amount;
	}

	/// <summary>
	/// The player's structures in the scene under construction, the first to finish first.
	/// </summary>
	public List<GameObject> getStructuresUnderConstruction()
	{
		List<Status> building = new List<Status>();
		foreach (Status status in Status.getAllStatusObject()) {
			if (status.alliance == Status.TYPE_PLAYER && !status.isAliment && (string)status._id != string.Empty && status.GetComponent<Buildable>() != null
				&& !Status.isResearchable(status.id) && !TimeSystem.timeInPast(status.builtDateTime)) {
				building.Add(status);
			}
		}
		building.Sort((a, b) => a.builtDateTime.CompareTo(b.builtDateTime));
		return building.ConvertAll(s => s.gameObject);
	}

	public PlayerInfoData getPlayerInfoData(int playerType = 0)
	{
		JSONNode doc = documentOf(playerType);
		PlayerInfoData info = new PlayerInfoData();
		info.name = doc["name"].Value;
		info.level = doc["level"].AsInt;
		info.winPoint = doc["trophies"].AsInt;
		info.alliance = doc["alliance"] == null ? "-1" : doc["alliance"].Value;
		info.allianceName = doc["allianceName"].Value;
		info.allianceRank = doc["allianceRank"].AsInt;
		JSONNode expTable = dataList[(int)DataType.Settings]["playerExp"];
		info.restExp = info.level >= 1 && info.level <= expTable.Count ? expTable[info.level - 1].AsInt - doc["exp"].AsInt : 0;
		return info;
	}

	/// <summary>
	/// The drones in settings.droneUnlock order, each with the star command level that unlocks it
	/// (the level whose dronesUnlocked names it, as UISCLevelUp reads it; int.MaxValue when none does).
	/// </summary>
	public UnlockDroneTableData getUnlockDroneTable(int playerType)
	{
		return unlockDroneTable(playerType, null);
	}

	/// <summary>
	/// The same for the drones whose settings.droneRole is the role.
	/// </summary>
	public UnlockDroneTableData getUnlockDroneTable(DroneRoleType role)
	{
		return unlockDroneTable(0, role.ToString());
	}

	UnlockDroneTableData unlockDroneTable(int playerType, string role)
	{
		JSONNode settings = dataList[(int)DataType.Settings];
		JSONNode order = settings["droneUnlock"];
		StructureLevel[] starCommand = StructureMap.getLevels(Status.ID_SPACE_STATION);
		List<int> ids = new List<int>();
		List<int> levels = new List<int>();
		for (int i = 0; i < order.Count; i++) {
			int id = order[i].AsInt;
			if (role != null && settings["droneRole"][id.ToString()].Value != role) {
				continue;
			}
			int level = int.MaxValue;
			for (int j = 0; j < starCommand.Length; j++) {
				if (starCommand[j].dronesUnlocked == id) {
					level = j + 1;
					break;
				}
			}
			ids.Add(id);
			levels.Add(level);
		}
		return new UnlockDroneTableData(ids.ToArray(), levels.ToArray(), getStarCommandLevel(playerType));
	}

	/// <summary>
	/// What the research facility offers: every researchable id of the player's side, with the
	/// cost and requirements of its next level.
	/// </summary>
	public List<ResearchData> getResearchUpgradeData(int playerType)
	{
		List<ResearchData> list = new List<ResearchData>();
		foreach (int id in Status.allPlayerSideIDs) {
			if (!Status.isResearchable(id)) {
				continue;
			}
			JSONNode entry = findLayoutEntry(playerType, id);
			int level = entry == null ? 0 : entry["level"].AsInt;
			if (Status.getIDType(id) == Status.ID_TYPE_SKILL) {
				ResearchSkillData skill = new ResearchSkillData();
				SkillLevel next = SkillMap.getLevel(id, level + 1);
				skill.maxLevel = level >= SkillMap.getMaxLevel(id);
				if (next != null) {
					skill.cost = next.researchCost;
					skill.requireResearchLevel = next.researchLevel;
				}
				foreach (int capital in CAPITAL_IDS) {
					StructureLevel[] levels = StructureMap.getLevels(capital);
					for (int i = 0; levels != null && i < levels.Length; i++) {
						if (levels[i].skills == id) {
							skill.pairShipID = capital;
							skill.requireShipLevel = i + 1;
							break;
						}
					}
					if (skill.pairShipID != 0) {
						break;
					}
				}
				JSONNode ship = findLayoutEntry(playerType, skill.pairShipID);
				skill.hasPairShip = ship != null && ship["locked"].AsInt == 0;
				skill.currentShipLevel = ship == null ? 0 : finishedLevel(ship);
				list.Add(skill);
				skill.id = id;
				skill.level = level;
			} else {
				ResearchStructureData structure = new ResearchStructureData();
				StructureLevel next = StructureMap.getLevel(id, level + 1);
				structure.maxLevel = level >= StructureMap.getMaxLevel(id);
				if (next != null) {
					structure.cost = next.researchCost;
					structure.requireResearchLevel = next.researchLevel;
					structure.requireStarCommandLevel = next.reqScLvForUp;
				}
				structure.id = id;
				structure.level = level;
				list.Add(structure);
			}
		}
		return list;
	}

	public static int convertObjectIdToPlanetId(string objectID)
	{
		// The planet art is picked from the id, so a base always shows the same planet (1-6).
		int sum = 0;
		foreach (char c in objectID) {
			sum += c;
		}
		return sum % 6 + 1;
	}

	static int diamondsFor(float amount, string rate)
	{
		if (amount <= 0f) {
			return 0;
		}
		float per = SceneSystem.DATA.dataList[(int)DataType.Settings]["diamondRate"][rate].AsFloat;
		return Mathf.CeilToInt(amount / per);
	}

	/// <summary>
	/// Diamonds that finish the given seconds at once (settings diamondRate.time seconds each).
	/// </summary>
	public static int calcDiamondCostOfTime(float seconds)
	{
		return diamondsFor(seconds, "time");
	}

	public static int calcDiamondCostOfResource1(int amount)
	{
		return diamondsFor(amount, "resource1");
	}

	public static int calcDiamondCostOfResource2(int amount)
	{
		return diamondsFor(amount, "resource2");
	}

	public static int calcDiamondCostOfResource3(int amount)
	{
		return diamondsFor(amount, "resource3");
	}

	public void saveScannedStarRewardStats(int resource1, int resource2, int resource3, int trophies)
	{
		scannedStarRewardStats = new int[] { resource1, resource2, resource3, trophies };
	}

	//=== requests: base ===

	JSONNode playerDoc
	{
		get { return dataList[(int)DataType.Player][0]; }
	}

	static JSONNode num(int value)
	{
		return new JSONData(value);
	}

	static int toInt(object value)
	{
		return value is SafeInt ? (int)(SafeInt)value : Convert.ToInt32(value);
	}

	static string now()
	{
		return TimeSystem.format(TimeSystem.UtcNow);
	}

	static string secondsFromNow(float seconds)
	{
		return TimeSystem.format(TimeSystem.UtcNow.AddSeconds(seconds));
	}

	static float secondsLeft(JSONNode date)
	{
		return Mathf.Max(0f, (float)TimeSystem.stringDateToTimeSpan(date.Value).TotalSeconds);
	}

	/// <summary>
	/// Puts the player's resources after paying the costs into the patch, and the diamonds after
	/// paying extra; with purchaseMissing a shortfall of resources is bought with diamonds too.
	/// </summary>
	void pay(JSONClass player, int cost1, int cost2, int cost3, bool purchaseMissing, int extra)
	{
		int[] costs = { cost1, cost2, cost3 };
		int diamonds = extra;
		for (int i = 0; i < 3; i++) {
			int have = getResourceValue(0, i + 1);
			int missing = Mathf.Max(0, costs[i] - have);
			if (purchaseMissing) {
				diamonds += i == 0 ? calcDiamondCostOfResource1(missing) : i == 1 ? calcDiamondCostOfResource2(missing) : calcDiamondCostOfResource3(missing);
			}
			player["resource" + (i + 1)] = num(Mathf.Max(0, have - costs[i]));
		}
		player["diamonds"] = num(playerDoc["diamonds"].AsInt - diamonds);
	}

	int patch(string cmd, JSONClass player, JSONArray layout, Action<JSONNode> handler)
	{
		JSONClass p = new JSONClass();
		p["player"] = player;
		p["layout"] = layout;
		int seq = request(cmd, p, handler);
		applyPatch(player, layout);
		return seq;
	}

	/// <summary>
	/// Applies a sent patch to the player's list at once, so requests made before its reply start
	/// from it; the reply then brings the server's copy.
	/// </summary>
	void applyPatch(JSONClass player, JSONArray layout)
	{
		foreach (KeyValuePair<string, JSONNode> field in player) {
			playerDoc[field.Key] = field.Value;
		}
		JSONArray entries = playerDoc["layout"].AsArray;
		foreach (JSONNode change in layout) {
			for (int i = 0; change["_id"] != null && i < entries.Count; i++) {
				if (entries[i]["_id"].Value != change["_id"].Value) {
					continue;
				}
				if (change["remove"].AsBool) {
					entries.Remove(i);
				} else {
					foreach (KeyValuePair<string, JSONNode> field in change.AsObject) {
						entries[i][field.Key] = field.Value;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Binds a new structure to the layout entry the server made for it and brings the scene's
	/// objects up to date with the player's new layout.
	/// </summary>
	void refreshStructures(Status target, JSONNode result)
	{
		if (target != null && (string)target._id == string.Empty && result["_id"] != null) {
			target._id = result["_id"].Value;
		}
		foreach (Status status in new List<Status>(Status.getAllStatusObject())) {
			if (status.alliance == Status.TYPE_PLAYER && !status.isAliment && (string)status._id != string.Empty && findLayoutEntry(status._id) != null) {
				status.refresh();
			}
		}
		foreach (Buildable buildable in new List<Buildable>(Buildable.instances)) {
			buildable.refresh();
		}
		if (target != null && !TimeSystem.timeInPast(target.builtDateTime) && target.GetComponent<Timable>() == null) {
			Timable timable = target.gameObject.AddComponent<Timable>();
			// Buildable looks for its Timable only when it wakes; a build started later is handed to it.
			Buildable buildable = target.GetComponent<Buildable>();
			if (buildable != null) {
				buildable.timable = timable;
			}
		}
		updateCurrentConstructionAmount();
		StatusDisplayable.refreshAll();
	}

	static Status findStructure(int id, string _id, Hashtable data)
	{
		foreach (Status status in Status.getAllStatusObject()) {
			if (status.id != id || (string)status._id != _id || status.GetComponent<Buildable>() == null) {
				continue;
			}
			Vector3 position = status.transform.localPosition;
			if (_id != string.Empty || (Mathf.Approximately(position.x, Convert.ToSingle(data["x"])) && Mathf.Approximately(position.z, Convert.ToSingle(data["z"])))) {
				return status;
			}
		}
		return null;
	}

	//=== requests: construction and research ===

	/// <summary>
	/// data {x, z, objectID, object_id ("" for a new structure), purchaseMissing "1", end_id: a
	/// structure to finish at once first}. Pays the next level's cost and starts its build time.
	/// </summary>
	public int beginConstruction(Hashtable data)
	{
		return construct("beginConstruction", data, false);
	}

	/// <summary>
	/// Builds the next level at once, paying its time and costs with diamonds.
	/// </summary>
	public int beginConstructionWithInstantCompletion(Hashtable data)
	{
		return construct("beginConstructionWithInstantCompletion", data, true);
	}

	int construct(string cmd, Hashtable data, bool instant)
	{
		int id = toInt(data["objectID"]);
		string _id = data["object_id"].ToString();
		bool purchaseMissing = data.ContainsKey("purchaseMissing") && data["purchaseMissing"].ToString() == "1";
		JSONNode entry = _id == string.Empty ? null : findLayoutEntry(_id);
		int level = entry == null ? 1 : entry["level"].AsInt + 1;
		StructureLevel next = StructureMap.getLevel(id, level);

		JSONClass player = new JSONClass();
		JSONArray layout = new JSONArray();
		int diamonds = 0;
		if (data.ContainsKey("end_id") && data["end_id"].ToString() != string.Empty) {
			JSONNode busy = findLayoutEntry(data["end_id"].ToString());
			diamonds += calcDiamondCostOfTime(secondsLeft(busy["built"]));
			JSONClass finished = new JSONClass();
			finished["_id"] = busy["_id"].Value;
			finished["built"] = now();
			layout.Add(finished);
		}
		JSONClass target = new JSONClass();
		if (entry == null) {
			target["id"] = num(id);
			target["x"] = new JSONData(Convert.ToSingle(data["x"]));
			target["z"] = new JSONData(Convert.ToSingle(data["z"]));
		} else {
			target["_id"] = _id;
		}
		target["level"] = num(level);
		target["buildExp"] = num(next.buildExp);
		target["updated"] = now();
		if (instant) {
			diamonds += calcDiamondCostOfTime(next.buildTime) + calcDiamondCostOfResource1(next.resource1)
				+ calcDiamondCostOfResource2(next.resource2) + calcDiamondCostOfResource3(next.resource3);
			target["built"] = now();
			pay(player, 0, 0, 0, false, diamonds);
		} else {
			target["built"] = secondsFromNow(next.buildTime);
			pay(player, next.resource1, next.resource2, next.resource3, purchaseMissing, diamonds);
		}
		layout.Add(target);

		Status status = findStructure(id, _id, data);
		Buildable.BuildRequesting++;
		return patch(cmd, player, layout, result => {
			Buildable.BuildRequesting--;
			refreshStructures(status, result);
		});
	}

	/// <summary>
	/// data {object_id}: finishes the structure's build at once for diamonds.
	/// </summary>
	public int instantConstruction(Hashtable data)
	{
		string _id = data["object_id"].ToString();
		JSONNode entry = findLayoutEntry(_id);
		JSONClass player = new JSONClass();
		player["diamonds"] = num(playerDoc["diamonds"].AsInt - calcDiamondCostOfTime(secondsLeft(entry["built"])));
		JSONClass target = new JSONClass();
		target["_id"] = _id;
		target["built"] = now();
		JSONArray layout = new JSONArray();
		layout.Add(target);
		Status status = findStructure(entry["id"].AsInt, _id, data);
		return patch("instantConstruction", player, layout, result => refreshStructures(status, result));
	}

	/// <summary>
	/// data {object_id}: stops the build and gives half its cost back (Confirmation,
	/// MSG_HALF_REFUNDED); a structure still being built for the first time is removed.
	/// </summary>
	public int cancelConstruction(Hashtable data)
	{
		string _id = data["object_id"].ToString();
		JSONNode entry = findLayoutEntry(_id);
		int level = entry["level"].AsInt;
		StructureLevel building = StructureMap.getLevel(entry["id"].AsInt, level);
		JSONClass player = new JSONClass();
		pay(player, -building.resource1 / 2, -building.resource2 / 2, -building.resource3 / 2, false, 0);
		JSONClass target = new JSONClass();
		target["_id"] = _id;
		if (level <= 1) {
			target["remove"] = new JSONData(true);
		} else {
			target["level"] = num(level - 1);
			target["built"] = now();
			target["buildExp"] = num(0);
		}
		JSONArray layout = new JSONArray();
		layout.Add(target);
		Status status = findStructure(entry["id"].AsInt, _id, data);
		return patch("cancelConstruction", player, layout, result => {
			if (level <= 1 && status != null) {
				Destroy(status.gameObject);
				status = null;
			}
			refreshStructures(status, result);
		});
	}

	/// <summary>
	/// data {object_id, x, z}: the structure's new place in the base (Draggable.drop).
	/// </summary>
	public int moveStructure(Hashtable data)
	{
		JSONClass target = new JSONClass();
		target["_id"] = data["object_id"].ToString();
		target["x"] = new JSONData(Convert.ToSingle(data["x"]));
		target["z"] = new JSONData(Convert.ToSingle(data["z"]));
		JSONArray layout = new JSONArray();
		layout.Add(target);
		return patch("moveStructure", new JSONClass(), layout, null);
	}

	/// <summary>
	/// A refinery's yield (ResourcePool.collect): the amount is added to the player's resource and
	/// the refinery's pool starts again from now (its layout entry's "updated").
	/// </summary>
	public int collectResource(string _id, int resourceID, int amount)
	{
		JSONClass player = new JSONClass();
		player["resource" + resourceID] = num(getResourceValue(0, resourceID) + amount);
		JSONClass target = new JSONClass();
		target["_id"] = _id;
		target["updated"] = now();
		JSONArray layout = new JSONArray();
		layout.Add(target);
		return patch("collectResource", player, layout, result => refreshStructures(null, result));
	}

	/// <summary>
	/// data {object_id}: finishes the capital ship's repairs at once for diamonds.
	/// </summary>
	public int instantRepairs(Hashtable data)
	{
		string _id = data["object_id"].ToString();
		JSONNode entry = findLayoutEntry(_id);
		JSONClass player = new JSONClass();
		player["diamonds"] = num(playerDoc["diamonds"].AsInt - calcDiamondCostOfTime(secondsLeft(entry["subSystemBuilt"])));
		JSONClass target = new JSONClass();
		target["_id"] = _id;
		target["subSystemBuilt"] = now();
		JSONArray layout = new JSONArray();
		layout.Add(target);
		return patch("instantRepairs", player, layout, result => {
			refreshStructures(null, result);
			vipSystem.refreshFromPlayerData();
		});
	}

	/// <summary>
	/// data {objectID, purchaseMissing "1"}: researches the next level of a drone, skill or mine.
	/// </summary>
	public int setResearch(Hashtable data)
	{
		return research("setResearch", data, false);
	}

	public int setResearchWithInstant(Hashtable data)
	{
		return research("setResearchWithInstant", data, true);
	}

	void researchCost(int id, int level, out int cost, out int time, out int exp)
	{
		if (Status.getIDType(id) == Status.ID_TYPE_SKILL) {
			SkillLevel skill = SkillMap.getLevel(id, level);
			cost = skill.researchCost;
			time = skill.researchTime;
			exp = skill.researchExp;
		} else {
			StructureLevel structure = StructureMap.getLevel(id, level);
			cost = structure.researchCost;
			time = structure.researchTime;
			exp = structure.researchExp;
		}
	}

	int research(string cmd, Hashtable data, bool instant)
	{
		int id = toInt(data["objectID"]);
		bool purchaseMissing = data.ContainsKey("purchaseMissing") && data["purchaseMissing"].ToString() == "1";
		JSONNode entry = findLayoutEntry(0, id);
		int level = (entry == null ? 0 : entry["level"].AsInt) + 1;
		int cost, time, exp;
		researchCost(id, level, out cost, out time, out exp);

		JSONClass target = new JSONClass();
		if (entry == null) {
			target["id"] = num(id);
		} else {
			target["_id"] = entry["_id"].Value;
		}
		target["level"] = num(level);
		target["buildExp"] = num(exp);
		target["updated"] = now();
		JSONClass player = new JSONClass();
		if (instant) {
			target["built"] = now();
			pay(player, 0, 0, 0, false, calcDiamondCostOfTime(time) + calcDiamondCostOfResource1(cost));
		} else {
			target["built"] = secondsFromNow(time);
			pay(player, cost, 0, 0, purchaseMissing, 0);
		}
		JSONArray layout = new JSONArray();
		layout.Add(target);
		return patch(cmd, player, layout, result => refreshStructures(null, result));
	}

	JSONNode currentResearch()
	{
		foreach (JSONNode entry in playerDoc["layout"].AsArray) {
			if (Status.isResearchable(entry["id"].AsInt) && isUnderConstruction(entry)) {
				return entry;
			}
		}
		return null;
	}

	/// <summary>
	/// Finishes the research in progress at once for diamonds.
	/// </summary>
	public int instantResearch()
	{
		JSONNode entry = currentResearch();
		JSONClass player = new JSONClass();
		player["diamonds"] = num(playerDoc["diamonds"].AsInt - calcDiamondCostOfTime(secondsLeft(entry["built"])));
		JSONClass target = new JSONClass();
		target["_id"] = entry["_id"].Value;
		target["built"] = now();
		JSONArray layout = new JSONArray();
		layout.Add(target);
		return patch("instantResearch", player, layout, result => refreshStructures(null, result));
	}

	/// <summary>
	/// Stops the research in progress and gives half its cost back (the confirmation's
	/// MSG_HALF_REFUNDED).
	/// </summary>
	public int cancelResearch()
	{
		JSONNode entry = currentResearch();
		int level = entry["level"].AsInt;
		int cost, time, exp;
		researchCost(entry["id"].AsInt, level, out cost, out time, out exp);
		JSONClass player = new JSONClass();
		pay(player, -cost / 2, 0, 0, false, 0);
		JSONClass target = new JSONClass();
		target["_id"] = entry["_id"].Value;
		target["level"] = num(level - 1);
		target["built"] = now();
		target["buildExp"] = num(0);
		JSONArray layout = new JSONArray();
		layout.Add(target);
		return patch("cancelResearch", player, layout, result => refreshStructures(null, result));
	}

	/// <summary>
	/// Takes the VIP level's shortening (VipSystem) off the timer of the layout entry _id: its build
	/// or research, or a capital ship's repairs; the player's vip.shortenUsed marks the mode used now.
	/// </summary>
	public int vipShorten(VipShortenMode mode, string _id)
	{
		string field = mode == VipShortenMode.CapitalRepair ? "subSystemBuilt" : "built";
		JSONClass target = new JSONClass();
		target["_id"] = _id;
		target[field] = TimeSystem.format(TimeSystem.parseDateTime(findLayoutEntry(_id)[field].Value).AddSeconds(-vipSystem.getShortenValue(mode)));
		JSONArray layout = new JSONArray();
		layout.Add(target);
		JSONClass vip = JSON.Parse(playerDoc["vip"].ToString()).AsObject;
		vip["shortenUsed"][((int)mode).ToString()] = now();
		JSONClass player = new JSONClass();
		player["vip"] = vip;
		return patch("vipShorten", player, layout, result => {
			refreshStructures(null, result);
			vipSystem.refreshFromPlayerData();
		});
	}

	/// <summary>
	/// Adds the experience of finished builds to the player, levels up along settings.playerExp
	/// and clears those builds' buildExp.
	/// </summary>
	public int updateExp()
	{
		int exp = playerDoc["exp"].AsInt;
		int level = playerDoc["level"].AsInt;
		JSONArray layout = new JSONArray();
		foreach (JSONNode entry in playerDoc["layout"].AsArray) {
			if (entry["buildExp"].AsInt > 0 && !isUnderConstruction(entry)) {
				exp += entry["buildExp"].AsInt;
				JSONClass done = new JSONClass();
				done["_id"] = entry["_id"].Value;
				done["buildExp"] = num(0);
				layout.Add(done);
			}
		}
		JSONNode expTable = dataList[(int)DataType.Settings]["playerExp"];
		while (level >= 1 && level <= expTable.Count && exp >= expTable[level - 1].AsInt) {
			level++;
		}
		JSONClass player = new JSONClass();
		player["exp"] = num(exp);
		player["level"] = num(level);
		return patch("updateExp", player, layout, null);
	}

	/// <summary>
	/// Clears the damage left on the player's base by the last attack.
	/// </summary>
	public int removeStructureDamages()
	{
		JSONClass player = new JSONClass();
		player["damages"] = JSON.Parse("null");
		return patch("removeStructureDamages", player, new JSONArray(), null);
	}

	/// <summary>
	/// Reply: lists 1 and 5, the galaxy map made again for the player's star command level.
	/// </summary>
	public int syncMapData()
	{
		return request("syncMapData", new JSONClass());
	}

	public int saveTutorial(string key)
	{
		JSONClass tutorial = new JSONClass();
		foreach (KeyValuePair<string, JSONNode> done in playerDoc["tutorial"].AsObject) {
			tutorial[done.Key] = done.Value;
		}
		tutorial[key] = new JSONData(true);
		JSONClass player = new JSONClass();
		player["tutorial"] = tutorial;
		return patch("saveTutorial", player, new JSONArray(), null);
	}

	//=== requests: galaxy map and battle ===

	/// <summary>
	/// Reply: lists 2 and 3, the target's base and its aid. The enemy event fires, then the scene
	/// changes when another one is asked for.
	/// </summary>
	void onEnemyLoaded(int scene)
	{
		if (ENEMY_DATA_LOADED_EVENT != null) {
			ENEMY_DATA_LOADED_EVENT();
		}
		if (scene != SceneSystem.SCENE) {
			SceneSystem.SCENE = scene;
		}
	}

	/// <summary>
	/// Finds an unknown base to scout: reply lists 2 and 3.
	/// </summary>
	public int pullRandomPlayer()
	{
		SceneTransition.wipeIn();
		SceneSystem.PHASE = SceneSystem.PHASE_SCOUT_ENEMY;
		return request("pullRandomPlayer", new JSONClass(), result => onEnemyLoaded(SceneSystem.SCENE_BATTLE));
	}

	/// <summary>
	/// {_id, type} of a star's owner: reply lists 2 and 3; the scene moves to the one given.
	/// </summary>
	public int getPlayerByUid(string _id, string type, int scene)
	{
		JSONClass p = new JSONClass();
		p["_id"] = _id;
		p["type"] = type;
		return request("getPlayerByUid", p, result => onEnemyLoaded(scene));
	}

	/// <summary>
	/// Finds the attacker's base again for diamonds (settings.revenge.diamondsRequired): reply lists
	/// 1, 2 and 3.
	/// </summary>
	public int revengeMatching(string attackerID)
	{
		JSONClass player = new JSONClass();
		player["diamonds"] = num(playerDoc["diamonds"].AsInt - dataList[(int)DataType.Settings]["revenge"]["diamondsRequired"].AsInt);
		JSONClass p = new JSONClass();
		p["_id"] = attackerID;
		p["player"] = player;
		SceneTransition.wipeIn();
		SceneSystem.PHASE = SceneSystem.PHASE_SCOUT_ENEMY;
		int seq = request("revengeMatching", p, result => onEnemyLoaded(SceneSystem.SCENE_BATTLE));
		applyPatch(player, new JSONArray());
		return seq;
	}

	/// <summary>
	/// data {area, index} of a diamond star: reply lists 1 and 5.
	/// </summary>
	public int collectGalaxyMapRewardPoint(Hashtable data)
	{
		return request("collectGalaxyMapRewardPoint", data);
	}

	/// <summary>
	/// Opens the selected cloud's area for its cost in resource 1: the patch adds it to
	/// player.scanned; on the reply the map lifts the cloud.
	/// </summary>
	public int clearMapArea(bool purchaseMissing)
	{
		GalaxyMapCloud cloud = SceneSystem.WORLD.GetComponent<GalaxySystem>().selectedObj.GetComponent<GalaxyMapCloud>();
		JSONClass player = new JSONClass();
		pay(player, cloud.cost, 0, 0, purchaseMissing, 0);
		JSONArray scanned = new JSONArray();
		foreach (JSONNode area in playerDoc["scanned"].AsArray) {
			scanned.Add(area);
		}
		scanned.Add(num(cloud.areaIndex));
		player["scanned"] = scanned;
		return patch("clearMapArea", player, new JSONArray(), result => SceneSystem.WORLD.GetComponent<GalaxySystem>().checkCloudsForRemoval());
	}

	/// <summary>
	/// Pays the attack's cost in resource 1, buying what is missing with diamonds when purchaseMissing.
	/// </summary>
	public int beginAttack(bool purchaseMissing)
	{
		JSONClass player = new JSONClass();
		pay(player, getAttackCost(), 0, 0, purchaseMissing, 0);
		return patch("beginAttack", player, new JSONArray(), null);
	}

	/// <summary>
	/// send: what BattleResultSystem gathered. The client adds the rewards it grants as
	/// result {stolen {resource1-3}, trophies, intel, quartzes {"&lt;color&gt;&lt;level&gt;": count}} (a lost raid wins none) and
	/// the player patch; the server stores both and answers lists 1 and 5 with that result.
	/// </summary>
	public int saveBattleResult(Hashtable send)
	{
		JSONNode enemy = dataList[(int)DataType.Enemy][0];
		bool won = toInt(send["didWin"]) == BattleResultSystem.WIN;
		JSONClass stolen = new JSONClass();
		JSONClass player = new JSONClass();
		int[] max = getMaxResourceLevels(0);
		for (int i = 1; i <= 3; i++) {
			int amount = won ? toInt(send["stolenResource" + i]) : 0;
			stolen["resource" + i] = num(amount);
			player["resource" + i] = num(Mathf.Min(max[i - 1], getResourceValue(0, i) + amount));
		}
		JSONClass result = new JSONClass();
		result["stolen"] = stolen;
		int trophies = won ? enemy["winTrophies"].AsInt : 0;
		int intel = won && UIAllianceSystem.checkIsInAlliance() ? enemy["winIntel"].AsInt : 0;
		result["trophies"] = num(trophies);
		result["intel"] = num(intel);
		JSONClass quartzes = new JSONClass();
		if (won) {
			string[] colors = { ElementColor.Red, ElementColor.Green, ElementColor.Blue };
			int level = UnityEngine.Random.Range(elementSystem.battleDropQuartzMin, elementSystem.battleDropQuartzMax + 1);
			quartzes[colors[UnityEngine.Random.Range(0, colors.Length)] + level] = num(1);
		}
		result["quartzes"] = quartzes;
		player["trophies"] = num(playerDoc["trophies"].AsInt + trophies);
		player["intel"] = num(playerDoc["intel"].AsInt + intel);
		JSONClass p = toJSON(send).AsObject;
		p["player"] = player;
		p["result"] = result;
		return request("saveBattleResult", p, onBattleResultSaved);
	}

	/// <summary>
	/// send: what BattleResultSystem gathered in a titan assault, plus result {point: the points
	/// won}; reply lists 1, 8 and 17 with that result.
	/// </summary>
	public int saveTitanBattleResult(Hashtable send)
	{
		JSONClass result = new JSONClass();
		result["point"] = num(Mathf.Max(0, TABattleSystem.instance.currentPoint - titanAssaultSystem.currentAreaCurrentPoint));
		JSONClass p = toJSON(send).AsObject;
		p["result"] = result;
		return request("saveTitanBattleResult", p, onBattleResultSaved);
	}

	void onBattleResultSaved(JSONNode result)
	{
		if (SAVE_BATTLE_RESULT_LOADED_EVENT != null) {
			SAVE_BATTLE_RESULT_LOADED_EVENT(result);
		}
	}

	/// <summary>
	/// Stores a recorded replay: result {replay_id}.
	/// </summary>
	public int saveReplay(Dictionary<string, object> replayData)
	{
		return request("saveReplay", toJSON(replayData), result => {
			BattleResultSystem.savedReplayID = result["replay_id"].Value;
		});
	}

	/// <summary>
	/// result: the replay as saveReplay stored it; it is played in the replay scene.
	/// </summary>
	public int loadReplay(string replayID)
	{
		JSONClass p = new JSONClass();
		p["replay_id"] = replayID;
		return request("loadReplay", p, result => {
			ReplaySystem.loadReplayData(result);
			bool titan = dataList[(int)DataType.Enemy][0]["type"].Value == "titanArea";
			SceneSystem.SCENE = titan ? SceneSystem.SCENE_TA_REPLAY : SceneSystem.SCENE_REPLAY;
		});
	}

	public int setReadAttackLog(int logID)
	{
		JSONClass p = new JSONClass();
		p["incID"] = num(logID);
		return request("setReadAttackLog", p);
	}

	/// <summary>
	/// The defence reward of an attack log entry: reply list 1.
	/// </summary>
	public int claimMapReward(string rewardID)
	{
		JSONClass p = new JSONClass();
		p["reward_id"] = rewardID;
		return request("claimMapReward", p);
	}

	//=== requests: titan assault ===

	/// <summary>
	/// A titan star of the map: reply lists 8 and 17, then the titan assault map.
	/// </summary>
	public int getTitanAssaultByUid(string _id)
	{
		JSONClass p = new JSONClass();
		p["_id"] = _id;
		return request("getTitanAssault", p, result => SceneSystem.SCENE = SceneSystem.SCENE_TA_MAP);
	}

	/// <summary>
	/// The titan assault shown to a player without an alliance, from Resources.
	/// </summary>
	public void getDummyTitanAssault()
	{
		titanAssaultSystem.setOperation(JSON.Parse(Resources.Load<TextAsset>("Other/text/dummyTAMap").text));
		SceneSystem.SCENE = SceneSystem.SCENE_TA_MAP;
	}

	/// <summary>
	/// One area of a titan assault, to attack from the titan assault map or the debug panel: reply
	/// list 2 (the area's base, type "titanArea", with the damages of its past battles) and result
	/// {titanType, areaIndex, point, currentPoint, mapID, cameraRotate}; the scene moves to the one
	/// given.
	/// </summary>
	public int getDebugTitanAreaByUid(string _id, int scene)
	{
		JSONClass p = new JSONClass();
		p["_id"] = _id;
		return request("getTitanArea", p, result => {
			titanAssaultSystem.setArea(result, dataList[(int)DataType.Enemy][0]["level"].AsInt);
			SceneSystem.PHASE = SceneSystem.PHASE_SCOUT_ENEMY;
			SceneSystem.SCENE = scene;
		});
	}

	/// <summary>
	/// Takes reward slot index of player.taReward: reply list 1.
	/// </summary>
	public int claimTAReward(int index)
	{
		JSONClass p = new JSONClass();
		p["_id"] = taRewardSystem.rewardID;
		p["index"] = num(index);
		return request("claimTAReward", p);
	}

	//=== requests: alliance, aid and chat ===

	void onAllianceLoaded(JSONNode result)
	{
		// The open-chat button, hidden by UIChat at the start for a player without an alliance,
		// follows a membership made or left in this run.
		if (UISystem.instance != null) {
			UISystem.instance.buttonOpenChat.SetActive(UIAllianceSystem.checkIsInAlliance());
		}
		if (ALLIANCE_DATA_LOADED_EVENT != null) {
			ALLIANCE_DATA_LOADED_EVENT();
		}
	}

	JSONClass allianceRequest(string _id)
	{
		JSONClass p = new JSONClass();
		p["_id"] = _id;
		return p;
	}

	/// <summary>
	/// The player's own alliance (reply list 8), or another one (reply list 9).
	/// </summary>
	public int getAlliance(string _id, bool own)
	{
		JSONClass p = allianceRequest(_id);
		p["own"] = new JSONData(own);
		return request("getAlliance", p, onAllianceLoaded);
	}

	/// <summary>
	/// playStyle and language -1 match any: result {results} is kept as list 11 and listed.
	/// </summary>
	public int searchAlliance(string keyword, int playStyle, int language)
	{
		JSONClass p = new JSONClass();
		p["keyword"] = keyword;
		p["playStyle"] = num(playStyle);
		p["language"] = num(language);
		return request("searchAlliance", p, result => {
			dataList[(int)DataType.AllianceSearch] = result;
			if (UIAllianceSystem.instance != null) {
				UIAllianceSystem.instance.propogateSearchList(result);
			}
		});
	}

	/// <summary>
	/// Makes an alliance from the settings panel for settings.alliance.allianceCreateCost of
	/// resource 1, or saves the settings of the player's alliance: reply lists 1 and 8.
	/// </summary>
	public int createOrUpdateAlliance(bool purchaseMissing)
	{
		UIAllianceSetting setting = UIAllianceSystem.instance.settingsUI.GetComponent<UIAllianceSetting>();
		JSONClass alliance = new JSONClass();
		alliance["name"] = setting.nameLabel.value;
		alliance["description"] = setting.descriptionLabel.value;
		alliance["emblem"] = setting.symbol.fieldNo + "," + setting.symbol.emblemNo;
		alliance["joinType"] = num(setting.joinMethodBox.index);
		alliance["requiredTrophies"] = setting.requiredScoreBox.itemList[setting.requiredScoreBox.index];
		alliance["playStyle"] = num(setting.playStyleBox.index);
		alliance["language"] = num(setting.languageBox.index);
		JSONClass p = new JSONClass();
		p["alliance"] = alliance;
		bool create = !UIAllianceSystem.checkIsInAlliance();
		p["create"] = new JSONData(create);
		JSONClass player = new JSONClass();
		if (create) {
			pay(player, dataList[(int)DataType.Settings]["alliance"]["allianceCreateCost"].AsInt, 0, 0, purchaseMissing, 0);
		}
		p["player"] = player;
		int seq = request("createOrUpdateAlliance", p, onAllianceLoaded);
		applyPatch(player, new JSONArray());
		return seq;
	}

	/// <summary>
	/// Joins an open alliance or applies to one: reply lists 1 and 8.
	/// </summary>
	public int joinAlliance(string _id, bool recommended)
	{
		JSONClass p = allianceRequest(_id);
		p["recommended"] = new JSONData(recommended);
		return request("joinAlliance", p, onAllianceLoaded);
	}

	public int leaveAlliance()
	{
		return request("leaveAlliance", new JSONClass(), onAllianceLoaded);
	}

	/// <summary>
	/// Takes an applicant into the player's alliance: reply list 8.
	/// </summary>
	public int approvalAlliance(string playerID)
	{
		return request("approvalAlliance", allianceRequest(playerID), onAllianceLoaded);
	}

	public int rejectAlliance(string playerID)
	{
		return request("rejectAlliance", allianceRequest(playerID), onAllianceLoaded);
	}

	/// <summary>
	/// Gives a member of the player's alliance a rank (UIAllianceSystem.ALLIANCE_MEMBER_TYPE_*):
	/// reply lists 1 and 8.
	/// </summary>
	public int changeAllianceMemberRank(string playerID, int rank)
	{
		JSONClass p = allianceRequest(playerID);
		p["rank"] = num(rank);
		return request("changeAllianceMemberRank", p, onAllianceLoaded);
	}

	public int kickOutAllianceMember(string playerID)
	{
		return request("kickOutAllianceMember", allianceRequest(playerID), onAllianceLoaded);
	}

	/// <summary>
	/// Posts the alliance's recruiting notice to the chat.
	/// </summary>
	public int sendAllianceRecruit()
	{
		return request("sendAllianceRecruit", new JSONClass(), onAllianceLoaded);
	}

	/// <summary>
	/// The server posts the message to the alliance's members as a "chat" push.
	/// </summary>
	public int addChatLog(string message)
	{
		JSONClass p = new JSONClass();
		p["message"] = message;
		return request("addChatLog", p);
	}

	/// <summary>
	/// Asks the alliance for aid ships: the patch sets player.sos (requestDate: when the next request
	/// may be made), and the server posts it to the chat as type "sos".
	/// </summary>
	public int requestSOS(string message)
	{
		JSONClass sos = new JSONClass();
		sos["requestDate"] = secondsFromNow(dataList[(int)DataType.Settings]["alliance"]["sosInterval"].AsInt);
		sos["message"] = message;
		JSONClass player = new JSONClass();
		player["sos"] = sos;
		JSONClass p = new JSONClass();
		p["message"] = message;
		p["player"] = player;
		p["layout"] = new JSONArray();
		int seq = request("requestSOS", p);
		applyPatch(player, new JSONArray());
		return seq;
	}

	/// <summary>
	/// Sends one of the player's capital ships to aid another member for settings.alimentTime
	/// seconds: the patch marks the ship away (its aliment date), and the server adds the ship to
	/// the member's aliment list.
	/// </summary>
	public int responseSOS(string targetID, int capitalID)
	{
		JSONClass ship = new JSONClass();
		ship["_id"] = getObjectIDFromID(capitalID);
		ship["aliment"] = secondsFromNow(dataList[(int)DataType.Settings]["alimentTime"].AsInt);
		JSONArray layout = new JSONArray();
		layout.Add(ship);
		JSONClass p = new JSONClass();
		p["target_id"] = targetID;
		p["capital"] = num(capitalID);
		p["player"] = new JSONClass();
		p["layout"] = layout;
		int seq = request("responseSOS", p, result => refreshStructures(null, result));
		applyPatch(new JSONClass(), layout);
		return seq;
	}

	/// <summary>
	/// The aid ships the player has received: reply lists 1 (player.aliment) and 20.
	/// </summary>
	public int getAliment()
	{
		return request("getAliment", new JSONClass());
	}

	/// <summary>
	/// Sends a dispatch of the given size: the patch pays its resource 1 cost for the star command
	/// level and sets player.dispatch [end date, 0, 0, 0, 0, 0, size].
	/// </summary>
	public int setDispatchOperation(int index)
	{
		JSONNode dispatch = dataList[(int)DataType.Settings]["dispatch"];
		int cost = dispatch["data"][getStarCommandLevel(0) - 1][index][0].AsInt;
		JSONArray state = new JSONArray();
		state.Add(secondsFromNow(dispatch["times"][index].AsInt));
		for (int i = 0; i < 5; i++) {
			state.Add(num(0));
		}
		state.Add(num(index));
		JSONClass player = new JSONClass();
		pay(player, cost, 0, 0, false, 0);
		player["dispatch"] = state;
		return patch("setDispatchOperation", player, new JSONArray(), null);
	}

	/// <summary>
	/// Takes the reward of a dispatch that has come back: row [cost, resource 2, diamonds] of
	/// settings.dispatch.data for the star command level and the dispatch's size; the patch clears
	/// player.dispatch.
	/// </summary>
	public int collectDispatchReward()
	{
		JSONNode dispatch = playerDoc["dispatch"];
		JSONNode row = dataList[(int)DataType.Settings]["dispatch"]["data"][getStarCommandLevel(0) - 1][dispatch[6].AsInt];
		JSONClass player = new JSONClass();
		player["resource2"] = num(Mathf.Min(getMaxResourceLevels(0)[1], getResourceValue(0, RESOURCES_2_ID) + row[1].AsInt));
		player["diamonds"] = num(playerDoc["diamonds"].AsInt + row[2].AsInt);
		player["dispatch"] = JSON.Parse("null");
		return patch("collectDispatchReward", player, new JSONArray(), null);
	}

	//=== requests: shop, rewards and the rest ===

	/// <summary>
	/// Has the server check a store receipt and grant the item: reply list 1. The store's receipt
	/// is then taken off the device's backup.
	/// </summary>
	public int validateReceiptWithAddItem(PaidItemDetail item, string receipt, string signature = null)
	{
		JSONClass p = new JSONClass();
		p["item"] = item.toJson();
		p["receipt"] = receipt;
		if (signature != null) {
			p["signature"] = signature;
		}
		p["platform"] = Application.platform.ToString();
		return request("validateReceiptWithAddItem", p, result => {
			if (VALIDATE_PURCHASE_FINISH_EVENT != null) {
				VALIDATE_PURCHASE_FINISH_EVENT(receipt);
			}
		});
	}

	/// <summary>
	/// The debug shop's free purchase; the server refuses it outside its developers' builds.
	/// </summary>
	public int buyPaidItemDebug(string productID)
	{
		JSONClass p = new JSONClass();
		p["productID"] = productID;
		return request("buyPaidItemDebug", p);
	}

	/// <summary>
	/// Whether the quartz merchant sells now: reply list 1 (player.elementSystem).
	/// </summary>
	public int canBuyQuartz()
	{
		return request("canBuyQuartz", new JSONClass());
	}

	/// <summary>
	/// Buys a random quartz from the visiting merchant for its price in diamonds: reply list 1, and
	/// the result's buyQuartzType ("r1"), which the open merchant panel plays its gacha with.
	/// </summary>
	public int buyQuartz()
	{
		return request("buyQuartz", new JSONClass(), result => {
			if (UIQuartzMerchant.instance != null) {
				UIQuartzMerchant.instance.GetComponent<UIQuartzMerchant>().refresh(result["buyQuartzType"].Value);
			}
		});
	}

	/// <summary>
	/// Starts refining an element of the color and level: reply list 1 (player.elementSystem).
	/// </summary>
	public int beginElemenetGeneration(string color, int level)
	{
		JSONClass p = new JSONClass();
		p["color"] = color;
		p["level"] = num(level);
		return request("beginElemenetGeneration", p);
	}

	/// <summary>
	/// Sets the generated element in its slot of the board (player.elementSystem.elements[color][slot]
	/// {level, pow}, in place of the one there); a new element can then be refined.
	/// </summary>
	public int collectElement()
	{
		ElementData element = elementSystem.generating.elementData;
		JSONClass es = elementSystemWithoutGenerating();
		JSONClass slot = new JSONClass();
		slot["level"] = num(element.level);
		slot["pow"] = num(element.power);
		es["elements"][(string)element.color][(string)element.slot] = slot;
		JSONClass player = new JSONClass();
		player["elementSystem"] = es;
		return patch("collectElement", player, new JSONArray(), null);
	}

	/// <summary>
	/// Ends the refining now for the diamonds of its time left.
	/// </summary>
	public int instantElementGeneration()
	{
		JSONClass es = JSON.Parse(playerDoc["elementSystem"].ToString()).AsObject;
		es["generating"]["genEnd"] = now();
		JSONClass player = new JSONClass();
		player["diamonds"] = num(playerDoc["diamonds"].AsInt - elementSystem.generating.requireInstantDiamonds);
		player["elementSystem"] = es;
		return patch("instantElementGeneration", player, new JSONArray(), null);
	}

	/// <summary>
	/// Stops the refining: half of the quartzes it took come back, as half of a cancelled build's cost
	/// does.
	/// </summary>
	public int cancelElementGeneration()
	{
		ElementData element = elementSystem.generating.elementData;
		string quartz = (string)element.color + (int)element.level;
		JSONClass es = elementSystemWithoutGenerating();
		es["quartzes"][quartz] = num(es["quartzes"][quartz].AsInt + elementSystem.quartzToElement / 2);
		JSONClass player = new JSONClass();
		player["elementSystem"] = es;
		return patch("cancelElementGeneration", player, new JSONArray(), null);
	}

	JSONClass elementSystemWithoutGenerating()
	{
		JSONClass es = JSON.Parse(playerDoc["elementSystem"].ToString()).AsObject;
		es.Remove("generating");
		return es;
	}

	/// <summary>
	/// Records a visit to a social network page: the patch marks player.snsRewards[key] and adds
	/// its reward diamonds.
	/// </summary>
	public int saveSNSRewards(string key)
	{
		JSONClass rewards = new JSONClass();
		foreach (KeyValuePair<string, JSONNode> done in playerDoc["snsRewards"].AsObject) {
			rewards[done.Key] = done.Value;
		}
		rewards[key] = new JSONData(true);
		JSONClass player = new JSONClass();
		player["snsRewards"] = rewards;
		player["diamonds"] = num(playerDoc["diamonds"].AsInt + snsRewardSystem.getAmount(key));
		return patch("saveSNSRewards", player, new JSONArray(), null);
	}

	/// <summary>
	/// Claims the reward of the achievement at the index: reply list 1.
	/// </summary>
	public int collectAchievement(int index)
	{
		JSONClass p = new JSONClass();
		p["index"] = num(index);
		return request("collectAchievement", p);
	}

	/// <summary>
	/// Today's monthly pass diamonds: the patch adds amountPerDay and sets monthlyPass.claimDate.
	/// </summary>
	public int claimMonthlyPassReward()
	{
		JSONClass pass = new JSONClass();
		pass["expirationDate"] = TimeSystem.format(monthlyPassSystem.expirationDate);
		pass["claimDate"] = now();
		JSONClass player = new JSONClass();
		player["monthlyPass"] = pass;
		player["diamonds"] = num(playerDoc["diamonds"].AsInt + monthlyPassSystem.amountPerDay);
		monthlyPassSystem.provisionalCliamReward();
		return patch("claimMonthlyPassReward", player, new JSONArray(), null);
	}

	/// <summary>
	/// result {ranking, dataCount} is kept in list 12 under the type; the league ranking also
	/// carries list 13.
	/// </summary>
	public int getRanking(int type)
	{
		JSONClass p = new JSONClass();
		p["type"] = num(type);
		return request("getRanking", p, result => {
			if (dataList[(int)DataType.Ranking] == null) {
				dataList[(int)DataType.Ranking] = new JSONClass();
			}
			dataList[(int)DataType.Ranking][type.ToString()] = result;
		});
	}

	/// <summary>
	/// Links the player to a Facebook account, taking it over from another player when forced:
	/// reply list 1.
	/// </summary>
	public int fbConnected(string fbID, bool force)
	{
		JSONClass p = new JSONClass();
		p["fb_id"] = fbID;
		p["force"] = new JSONData(force);
		return request("fbConnected", p);
	}
}
