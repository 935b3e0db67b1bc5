/*
 * Records a battle as a tree of dictionaries, and later replays it by feeding the recorded events
 * back into the battle objects. While recording, the record* setup methods copy the player, enemy,
 * aliment and titan setup out of SceneSystem.DATA into recordReplayData. Each battle action is
 * appended to recordEventData and stamped with recordTime, which LateUpdate advances, and
 * endRecordEvents finally attaches the event list under "eventData". For playback, loadReplayData
 * puts the parsed JSON back into SceneSystem.DATA, shifting stored build timestamps by the time
 * passed since recording, and beginPlayEvents starts the battle clock. Update then sends each
 * event whose time has come to eventProc, which finds the affected objects by the unique ids that
 * generateUniqueID hands out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

public class ReplaySystem : MonoBehaviour
{
	/// <summary>
	/// Set by Awake and cleared by OnDestroy. Most static methods use it without a null check, so
	/// they need a live ReplaySystem; mode, generateUniqueID, isRecordingEvents and isPlayingEvents
	/// fall back to a default when it is null.
	/// </summary>
	public static ReplaySystem instance = null;
	/// <summary>
	/// Lets callers test the replay state without holding a reference, and reports NONE when no
	/// ReplaySystem exists.
	/// </summary>
	public static ReplaySystem.Mode mode
	{
		get
		{
			if	(instance == null) return ReplaySystem.Mode.NONE;
			return instance.mode_;
		}
	}

	void Awake()
	{
		instance = this;
	}
	
	void OnDestroy()
	{
		// Clears the static reference only if it still points here, so destroying an older
		// component after a newer one has awoken leaves the newer one registered.
		if	(instance == this) instance = null;
		// Only incrementPlayTimeScale sets modifiedTimeScale, so the global time scale is put back
		// to normal only when the playback speed was changed.
		if	(modifiedTimeScale) Time.timeScale = 1.0f;
	}
	
	void Update()
	{
		if(enablePlayEvents)
		{
			// Slot 0 of the ReplayEvent list is the "eventData" array that loadReplayData stored
			// there.
			var eventList = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayEvent][0];
			// Sends out, in list order, every recorded event whose time has been reached.
			// playEventCount advances only when eventProc returns true, so an event whose objects
			// are not in the scene yet is retried on later frames and holds back every event after
			// it. Example: with playTime 3.2 and events at 1.0, 3.0 and 3.5, the first two run
			// this frame and the loop stops at 3.5.
			while(playEventCount < eventList.Count)
			{
				var eventData = eventList[playEventCount];
				// Times were written with float.ToString in the current culture, which is why they
				// are read back through parseFloat.
				float eventTime = parseFloat((string)eventData[EventParam.EVENT_TIME]);
				if	(playTime < eventTime) break;
				
				if	(!eventProc((string)eventData[EventParam.EVENT_TYPE], eventData))
				{
					break;
				}
				playEventCount++;
			}
			// Once every event has run, LateUpdate stops advancing playTime and this loop is no
			// longer entered.
			if	(eventList.Count <= playEventCount) enablePlayEvents = false;
		}
	}

	void LateUpdate()
	{
		// recordTime grows by the frame's scaled delta only while recording is on, so it measures
		// battle time from beginRecordEvents onward.
		if(mode_ == Mode.RECORDER && enableRecordEvents)
		{
			recordTime += Time.deltaTime;
		}

		if(mode_ == Mode.PLAYER)
		{
			// playTime uses the scaled Time.deltaTime, so a higher time scale speeds up the
			// simulation and the event clock alike, and event times stay matched to the objects
			// they act on.
			if(enablePlayEvents) playTime += Time.deltaTime;
			// Applied again every frame in player mode, so any other change to Time.timeScale is
			// overwritten on the next LateUpdate.
			Time.timeScale = playTimeScale;
		}
	}
	
	/// <summary>
	/// Cycles the playback speed through 1, 2 and 4: doubling 4 gives 8, which is above 4 and wraps
	/// to 1. Outside player mode the speed stays as it is and the current value is returned.
	/// </summary>
	public int incrementPlayTimeScale()
	{
		if	(mode_ == Mode.PLAYER) {
			playTimeScale = playTimeScale * 2;
			if	(4 < playTimeScale) playTimeScale = 1;
			modifiedTimeScale = true;
		}
		return playTimeScale;
	}
	
	public const int EVENT_COUNT_LIMIT = 2000;
	/// <summary>
	/// Set from outside this class; the static mode property reads it.
	/// </summary>
	public ReplaySystem.Mode mode_;
	/// <summary>
	/// Next id that generateUniqueID will return; setGenerateUniqueID seeds it.
	/// </summary>
	public int uniqueIDSeed;
	public bool enableRecordEvents;
	/// <summary>
	/// Battle seconds since recording began; every recorded event is stamped with it.
	/// </summary>
	public float recordTime;
	public bool enablePlayEvents;
	/// <summary>
	/// Battle seconds since playback began; Update compares it against each event's stored time.
	/// </summary>
	public float playTime;
	/// <summary>
	/// Index of the next event in the replay list that has not yet been applied.
	/// </summary>
	public int playEventCount;
	/// <summary>
	/// Playback speed multiplier, kept at 1, 2 or 4 by incrementPlayTimeScale and copied into
	/// Time.timeScale in LateUpdate.
	/// </summary>
	private int playTimeScale = 1;
	/// <summary>
	/// Root of the recording. Each record* setup method adds its own key with Dictionary.Add, which
	/// throws on a key that is already present, so each should run at most once per recording.
	/// </summary>
	public Dictionary<string,object> recordReplayData = new Dictionary<string,object>();
	/// <summary>
	/// Recorded events in the order they happened; endRecordEvents attaches this same list to
	/// recordReplayData.
	/// </summary>
	public List<object> recordEventData = new List<object>();
	bool modifiedTimeScale;

	public static void setGenerateUniqueID(int uniqueID)
	{
		    // Recorded events name objects by these ids, and playback finds them by exact string
		    // match, so recorded ids only line up if the seed and the order of id requests repeat
		    // during playback.
		    instance.uniqueIDSeed = uniqueID;
	}

	public static string generateUniqueID()
	{
		// Only a recorded battle has a ReplaySystem; other battles need no ids.
		if (instance == null) return string.Empty;
		// Returns the current seed as a decimal string and then advances it. A seed of 100 gives
		// "100", then "101", and so on.
		int id = instance.uniqueIDSeed;
		instance.uniqueIDSeed++;
		return id.ToString();
	}
	
	private static Status findStatusByUniqueID(string uniqueID)
	{
		// Linear scan that returns the first Status whose uniqueID equals the given string, or
		// null when none matches. eventProc treats null as an object that is not present yet.
		foreach(var item in Status.getAllStatusObject())
		{
			string id = item.uniqueID;
			if(id == uniqueID) return item;
		}
		return null;
	}
	
	/// <summary>
	/// Reads a recorded float whether it was written with a comma or a dot decimal separator.
	/// </summary>
	private static float parseFloat(string value)
	{
		// For example "1,5" and "1.5" both yield 1.5f. A string that still does not parse makes
		// float.Parse throw.
		return float.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);
	}

	public static void recordVersion()
	{
		instance.recordReplayData.Add("version", "2");
	}
	
	public static void recordDateTime(DateTime now)
	{
		// Stored under "dataTime", which loadReplayData reads to measure how long ago the battle
		// was recorded. This format must therefore stay one that TimeSystem.parseDateTime accepts.
		instance.recordReplayData.Add("dataTime", now.ToString("yyyy-MM-dd HH:mm:ss"));
	}
	
	public static void recordTitan()
	{
		// Copied for every battle, but loadReplayData restores these keys only when the enemy type
		// is "titanArea".
		instance.recordReplayData.Add("titanType", SceneSystem.DATA.titanAssaultSystem.currentTitanType);
		instance.recordReplayData.Add("titanAreaIndex", SceneSystem.DATA.titanAssaultSystem.currentAreaIndex);
		instance.recordReplayData.Add("titanAreaPoint", SceneSystem.DATA.titanAssaultSystem.currentAreaPoint);
		instance.recordReplayData.Add("titanAreaCurrentPoint", SceneSystem.DATA.titanAssaultSystem.currentAreaCurrentPoint);
		instance.recordReplayData.Add("titanAreaMapID", SceneSystem.DATA.titanAssaultSystem.currentAreaMapID);
		instance.recordReplayData.Add("titanAreaCameraRotate", SceneSystem.DATA.titanAssaultSystem.currentAreaCameraRotate);
	}

	/// <summary>
	/// Recursively turns a SimpleJSON tree into nested Dictionary&lt;string,object&gt; and
	/// List&lt;object&gt;; any node that is neither an object nor an array becomes its string
	/// Value. Example: {"a":[1,"b"]} gives a dictionary whose "a" entry is a list holding "1" and
	/// "b".
	/// </summary>
	public static object jsonToObject(JSONNode value)
	{
		if	(value == null) return null;
		if	(value.AsObject != null)
		{
			var hash = new Dictionary<string,object>();
			foreach(var item in value.AsObject)
			{
				var item_value = jsonToObject(item.Value);
				hash.Add(item.Key, item_value);
			}
			return hash;
		}

		if	(value.AsArray != null)
		{
			var hash = new List<object>();
			foreach(JSONNode item in value.AsArray)
			{
				var item_value = jsonToObject(item);
				hash.Add(item_value);
			}
			return hash;
		}
		return value.Value;
	}
	
	/// <summary>
	/// Builds "playerData" from the first Player record. Top-level scalar fields are copied as
	/// strings and nested objects and arrays are dropped; "layout" and "elementSystem" are then
	/// added back explicitly. loadReplayData later restores this entry into the ReplayPlayer slot,
	/// not the Player slot.
	/// </summary>
	public static void recordPlayerData()
	{
		Dictionary<String, object> player = new Dictionary<String, object>();
		foreach(KeyValuePair<string, JSONNode> item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0].AsObject)
		{
			if	(item.Value == null)
			{
				// A null field is logged and left out of the copy.
				Debug.Log("empty value " + item.Key);
			}
			else if	(item.Value.AsObject == null && item.Value.AsArray == null)
			{
				player.Add(item.Key, item.Value.Value);
			}
		}
		List<object> layout = new List<object>();
		// Each layout entry becomes a flat dictionary of its fields' string Values; nodes nested
		// inside an entry do not go through jsonToObject.
		foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["layout"].AsArray)
		{
			Dictionary<String, object> item = new Dictionary<String, object>();
			foreach(KeyValuePair<string, JSONNode> hashItem in arrayItem.AsObject)
			{
				if	(hashItem.Value == null)
				{
					Debug.Log("empty value " + hashItem.Key);
				}
				else
				{
					item.Add(hashItem.Key, hashItem.Value.Value);
				}
			}
			layout.Add(item);
		}
		player.Add("layout", layout);
		
		// elementSystem is optional, and when present it is kept as a full nested tree through
		// jsonToObject.
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["elementSystem"] != null)
		{
			var es = jsonToObject(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["elementSystem"]);
			player.Add("elementSystem", es);
		}

		instance.recordReplayData.Add("playerData", player);
	}

	public static void recordPlayerAlimentData()
	{
		// Aliment data is optional. loadReplayData sets this slot to null when a replay has none,
		// and both a null slot and an empty list leave "playerAlimentData" out of the recording.
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment] == null) return;
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment].Count == 0) return;

		var aliment = new Dictionary<String, object>();
		foreach(var item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment][0].AsObject)
		{
			if	(item.Value == null)
			{
				Debug.Log("empty value " + item.Key);
			}
			else if(item.Value.AsObject == null && item.Value.AsArray == null)
			{
				aliment.Add(item.Key, item.Value.Value);
			}
		}

		{
			// Unlike the player record, aliment records also keep their "rate" object, stored as a
			// flat key-to-string map.
			var rates = new Dictionary<String, object>();
			foreach(var item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment][0]["rate"].AsObject)
			{
				if	(item.Value == null)
				{
					Debug.Log("empty value " + item.Key);
				}
				else
				{
					rates.Add(item.Key, item.Value.Value);
				}
			}
			aliment.Add("rate", rates);
		}

		var layout = new List<object>();
		foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment][0]["layout"].AsArray)
		{
			var item = new Dictionary<String, object>();
			foreach(var hashItem in arrayItem.AsObject)
			{
				if	(hashItem.Value == null)
				{
					Debug.Log("empty value " + hashItem.Key);
				}
				else
				{
					item.Add(hashItem.Key, hashItem.Value.Value);
				}
			}
			layout.Add(item);
		}
		aliment.Add("layout", layout);
		
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment][0]["elementSystem"] != null)
		{
			var es = jsonToObject(SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment][0]["elementSystem"]);
			aliment.Add("elementSystem", es);
		}
		
		instance.recordReplayData.Add("playerAlimentData", aliment);
	}

	/// <summary>
	/// Same flattening as recordPlayerData, plus "rate", plus the optional "taStructuresLevel" map
	/// and "damages" list when the enemy record has them. Stored as "enemyData", which
	/// loadReplayData puts back into the Enemy slot.
	/// </summary>
	public static void recordEnemyData()
	{
		Dictionary<String, object> enemy = new Dictionary<String, object>();
		foreach(KeyValuePair<string, JSONNode> item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0].AsObject)
		{
			if	(item.Value == null)
			{
				Debug.Log("empty value " + item.Key);
			}
			else if	(item.Value.AsObject == null && item.Value.AsArray == null)
			{
				enemy.Add(item.Key, item.Value.Value);
			}
		}

		{
			var rates = new Dictionary<String, object>();
			foreach(var item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["rate"].AsObject)
			{
				if	(item.Value == null)
				{
					Debug.Log("empty value " + item.Key);
				}
				else
				{
					rates.Add(item.Key, item.Value.Value);
				}
			}
			enemy.Add("rate", rates);
		}

		List<object> layout = new List<object>();
		foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["layout"].AsArray)
		{
			Dictionary<String, object> item = new Dictionary<String, object>();
			foreach(KeyValuePair<string, JSONNode> hashItem in arrayItem.AsObject)
			{
				if	(hashItem.Value == null)
				{
					Debug.Log("empty value " + hashItem.Key);
				}
				else
				{
					item.Add(hashItem.Key, hashItem.Value.Value);
				}
			}
			layout.Add(item);
		}
		enemy.Add("layout", layout);

		// Optional; added only when the enemy record has this node, as a flat map of string values
		// with null entries skipped.
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"] != null)
		{
			Dictionary<String, object> taStructuresLevel = new Dictionary<String, object>();
			foreach(KeyValuePair<string, JSONNode> item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"].AsObject)
			{
				if	(item.Value == null)
				{
					Debug.Log("empty value " + item.Key);
					continue;
				}
				taStructuresLevel.Add(item.Key, item.Value.Value);
			}
			enemy.Add("taStructuresLevel", taStructuresLevel);
		}

		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["damages"] != null)
		{
			var damages = new List<object>();
			// Each damage entry is flattened the same way as a layout entry.
			foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["damages"].AsArray)
			{
				var item = new Dictionary<String, object>();
				foreach(var hashItem in arrayItem.AsObject)
				{
					if	(hashItem.Value == null)
					{
						Debug.Log("empty value " + hashItem.Key);
					}
					else
					{
						item.Add(hashItem.Key, hashItem.Value.Value);
					}
				}
				damages.Add(item);
			}
			enemy.Add("damages", damages);
		}
		
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["elementSystem"] != null)
		{
			var es = jsonToObject(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["elementSystem"]);
			enemy.Add("elementSystem", es);
		}
		
		instance.recordReplayData.Add("enemyData", enemy);
	}

	/// <summary>
	/// Mirrors recordPlayerAlimentData for the enemy side and stores the result under
	/// "enemyAlimentData".
	/// </summary>
	public static void recordEnemyAlimentData()
	{
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment] == null) return;
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment].Count == 0) return;

		var aliment = new Dictionary<String, object>();
		foreach(KeyValuePair<string, JSONNode> item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0].AsObject)
		{
			if	(item.Value == null)
			{
				Debug.Log("empty value " + item.Key);
			}
			else if	(item.Value.AsObject == null && item.Value.AsArray == null)
			{
				aliment.Add(item.Key, item.Value.Value);
			}
		}

		{
			var rates = new Dictionary<String, object>();
			foreach(var item in SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0]["rate"].AsObject)
			{
				if	(item.Value == null)
				{
					Debug.Log("empty value " + item.Key);
				}
				else
				{
					rates.Add(item.Key, item.Value.Value);
				}
			}
			aliment.Add("rate", rates);
		}

		var layout = new List<object>();
		foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0]["layout"].AsArray)
		{
			var item = new Dictionary<String, object>();
			foreach(var hashItem in arrayItem.AsObject)
			{
				if	(hashItem.Value == null)
				{
					Debug.Log("empty value " + hashItem.Key);
				}
				else
				{
					item.Add(hashItem.Key, hashItem.Value.Value);
				}
			}
			layout.Add(item);
		}
		aliment.Add("layout", layout);
		
		if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0]["elementSystem"] != null)
		{
			var es = jsonToObject(SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0]["elementSystem"]);
			aliment.Add("elementSystem", es);
		}
		
		instance.recordReplayData.Add("enemyAlimentData", aliment);
	}
	
	public static void beginRecordEvents()
	{
		// Event recording starts only here. Before this call, and again after endRecordEvents, the
		// event record methods that check this flag log a warning and drop the event.
		instance.enableRecordEvents = true;
	}

	public static bool isRecordingEvents()
	{
		if	(instance == null) return false;
		return instance.enableRecordEvents;
	}
	
	public class EventParam
	{
		/// <summary>
		/// Keys shared by every event dictionary: the time stamp that Update compares with
		/// playTime, and the kind that eventProc branches on.
		/// </summary>
		public const string EVENT_TIME =
			"time";
		public const string EVENT_TYPE =
			"type";
	}
	
	/// <summary>
	/// Event kind strings. The recorders write them and eventProc compares against them, so
	/// changing a value stops stored replays from matching that kind.
	/// </summary>
	public class EventType
	{
		public const string TARGETING_MODE =
			"targetingMode";
		public const string LAUNCH_CAPITAL =
			"launchCapital";
		public const string LAUNCH_ALIMENT =
			"launchAliment";
		public const string SET_TARGET =
			"setTarget";
		public const string SET_WAYPOINT =
			"setWaypoint";
		public const string TOUCH_TARGET =
			"touchTarget";
		public const string TOUCH_POINT =
			"touchPoint";
		public const string DROP_DRONES =
			"dropDrones";
		public const string SET_ENEMY_DRONE =
			"setEnemyDrone";
		public const string USE_SKILL =
			"useSkiil";
		public const string SET_CAVALRY_ALERT =
			"setCavalryAlert";
		public const string SET_CAVALRY_CAPITAL =
			"setCavalryCapital";
		public const string RETREAT =
			"retreat";
		public const string ACQUIRE_MINE =
			"acquireMine";
		public const string LOCK_ON_MINE =
			"lockOnMine";
		public const string ACQUIRE_DROP_TARGET =
			"acquireDropTarget";
		public const string DROP_REACHED =
			"dropReached";
		public const string MINE_ATTACK =
			"mineAttack";
		public const string LAUNCH_BARRIER =
			"launchBarrier";
		public const string DESTRUCT =
			"destruct";
		public const string END_BATTLE =
			"endBattle";
	}
	
	//
	// 戦いの進行を記録する
	//
	public static void recordTargetingModeEvent(int mode)
	{
		// Most event recorders follow this pattern: drop the event with a warning unless recording
		// is on, then append a dictionary with the time, the type and the fields that eventProc
		// parses back. recordTime.ToString uses the current culture, which is why playback reads
		// times through parseFloat.
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.TARGETING_MODE);
		// Numbers are stored as strings because eventProc reads them back with int.Parse on the
		// string.
		eventData.Add("mode", mode.ToString());
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordLaunchCapitalEvent(int dropShipID, string uniqueID, float x, float z)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.LAUNCH_CAPITAL);
		// Stored as a number, unlike the other ids, and read back in eventProc with AsInt.
		eventData.Add("dropShipID", dropShipID);
		eventData.Add("uniqueID", uniqueID);
		// Only x and z are kept; playback rebuilds the point with y set to 0.
		eventData.Add("x", x.ToString());
		eventData.Add("z", z.ToString());
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordLaunchAlimentEvent(string uniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.LAUNCH_ALIMENT);
		eventData.Add("uniqueID", uniqueID);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordTouchTargetEvent(string targetUniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.TOUCH_TARGET);
		eventData.Add("uniqueID", targetUniqueID);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordTouchPointEvent(float x, float z)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.TOUCH_POINT);
		eventData.Add("x", x.ToString());
		eventData.Add("z", z.ToString());
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordSetTargetEvent(string uniqueID, string targetUniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.SET_TARGET);
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("targetUniqueID", targetUniqueID);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordSetWaypointEvent(string uniqueID, float x, float z, string targetUniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.SET_WAYPOINT);
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("x", x.ToString());
		eventData.Add("z", z.ToString());
		// May be empty; playback then sets the waypoint with no target object.
		eventData.Add("targetUniqueID", targetUniqueID);
		instance.recordEventData.Add(eventData);
	}

	public static void recordDropDronesEvent(string uniqueID, int droneID, string droneUniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.DROP_DRONES);
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("droneID", droneID.ToString());
		// Both drone ids are recorded so that playback can place them on the DroneCarriable before
		// dropDrones runs.
		eventData.Add("droneUniqueID", droneUniqueID);
		instance.recordEventData.Add(eventData);
	}

	public static void recordUseSkiilEvent(string uniqueID, int skillID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.USE_SKILL);
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("skillID", skillID.ToString());
		instance.recordEventData.Add(eventData);
	}

	public static void recordRetreatEvent()
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.RETREAT);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordSetEnemyDroneEvect(int droneID, float x, float y, float z, string uniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.SET_ENEMY_DRONE);
		eventData.Add("droneID", droneID.ToString());
		eventData.Add("x", x.ToString());
		// This event keeps y, and on playback the point goes through
		// SceneSystem.localToWorldPosition.
		eventData.Add("y", y.ToString());
		eventData.Add("z", z.ToString());
		eventData.Add("uniqueID", uniqueID);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordSetCavalryAlertEvect(float x, float z)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.SET_CAVALRY_ALERT);
		eventData.Add("x", x.ToString());
		eventData.Add("z", z.ToString());
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordSetCavalryCapitalEvect(int capitalID, string uniqueID, float x, float z)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.SET_CAVALRY_CAPITAL);
		eventData.Add("capitalID", capitalID.ToString());
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("x", x.ToString());
		eventData.Add("z", z.ToString());
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordAcquireMineEvent(string uniqueID, string targetUniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.ACQUIRE_MINE);
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("targetUniqueID", targetUniqueID);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordLockOnMineEvent(string uniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.LOCK_ON_MINE);
		eventData.Add("uniqueID", uniqueID);
		instance.recordEventData.Add(eventData);
	}

	public static void recordAcquireDropTargetEvent(string uniqueID, string targetUniqueID, bool isPickedMine)
	{
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.ACQUIRE_DROP_TARGET);
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("targetUniqueID", targetUniqueID);
		eventData.Add("isPickedMine", isPickedMine);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordDropReachedEvent(string uniqueID)
	{
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.DROP_REACHED);
		eventData.Add("uniqueID", uniqueID);
		instance.recordEventData.Add(eventData);
	}
	
	public static void recordMineAttackEvect(string uniqueID, string targetUniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.MINE_ATTACK);
		eventData.Add("uniqueID", uniqueID);
		eventData.Add("targetUniqueID", targetUniqueID);
		instance.recordEventData.Add(eventData);
	}

	public static void recordLaunchBarrierEvect(string uniqueID, float x, float y, float z)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.LAUNCH_BARRIER);
		eventData.Add("x", x.ToString());
		eventData.Add("y", y.ToString());
		eventData.Add("z", z.ToString());
		eventData.Add("uniqueID", uniqueID);
		instance.recordEventData.Add(eventData);
	}

	public static void recordDestructEvect(string uniqueID)
	{
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}

		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.DESTRUCT);
		eventData.Add("uniqueID", uniqueID);
		instance.recordEventData.Add(eventData);
	}

	public static void recordEndBattle(int result, GameObject[] enemyBases)
	{
		if	(enemyBases != null) {
			// Before the end marker, a destruct event is recorded for each enemy base whose health
			// is at or below zero. These events carry the same time as the end event but come
			// earlier in the list, so Update applies them before END_BATTLE.
			foreach(var it in enemyBases) {
				// Null entries are skipped; each remaining base is expected to carry both
				// HealthSystem and Status components.
				if	(it != null && it.GetComponent<HealthSystem>().health <= 0) {
					recordDestructEvect(it.GetComponent<Status>().uniqueID);
				}
			}
		}
		
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		var eventData = new Dictionary<String, object>();
		eventData.Add(EventParam.EVENT_TIME, instance.recordTime.ToString());
		eventData.Add(EventParam.EVENT_TYPE, EventType.END_BATTLE);
		eventData.Add("result", result.ToString());
		instance.recordEventData.Add(eventData);
	}
	
	public static void endRecordEvents()
	{
		// A second call finds recording already off and returns early, so "eventData" is added
		// only once.
		if	(!instance.enableRecordEvents) {
			Debug.LogWarning("not in the record");
			return;
		}
		
		instance.enableRecordEvents = false;
		// Attaches the live list, not a copy, so events added to recordEventData later would
		// appear in the recording too.
		instance.recordReplayData.Add("eventData", instance.recordEventData);
		Debug.Log("record event count : " + instance.recordEventData.Count);
	}

	public static Dictionary<String, object> getRecordReplayData()
	{
		// Returns the live dictionary that the record* methods filled, not a snapshot.
		return instance.recordReplayData;
	}
	
	public enum Mode
	{
		NONE = 0,
		RECORDER = 1,
		PLAYER = 2,
	}
	
	/// <summary>
	/// Puts a replay back into SceneSystem.DATA. Player setup goes to the ReplayPlayer slot and
	/// enemy setup to Enemy; the optional aliment records go to their slots or become null; the
	/// event array goes to slot 0 of ReplayEvent for Update. Build timestamps are moved forward by
	/// the time passed since recording, so their age relative to now matches their age at recording
	/// time.
	/// </summary>
	public static void loadReplayData(JSONNode json)
	{
		DateTime serverTime = TimeSystem.UtcNow;
		TimeSpan deltaTime = TimeSpan.Zero;
		// deltaTime stays zero unless the recording time is in the past. Example: recorded at
		// 10:00 and loaded at 15:00 gives five hours, so a building stamped 09:30 becomes 14:30
		// and is still thirty minutes old.
		if	(TimeSystem.timeInPast((string)json["dataTime"])) {
			DateTime dateTime = TimeSystem.parseDateTime(json["dataTime"].Value);
			deltaTime = serverTime - dateTime;
		}
	
		SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayPlayer] = new JSONArray();
		SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayPlayer].Add(json["playerData"]);
		SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy] = new JSONArray();
		SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy].Add(json["enemyData"]);
		
		string enemyType = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["type"].Value;
		// Titan state is restored only for this enemy type, and the area level comes from the
		// enemy record rather than from a titan key.
		if	(enemyType == "titanArea") {
			SceneSystem.DATA.titanAssaultSystem.currentTitanType = json["titanType"].AsInt;
			SceneSystem.DATA.titanAssaultSystem.currentAreaIndex = json["titanAreaIndex"].AsInt;
			SceneSystem.DATA.titanAssaultSystem.currentAreaPoint = json["titanAreaPoint"].AsInt;
			SceneSystem.DATA.titanAssaultSystem.currentAreaCurrentPoint = json["titanAreaCurrentPoint"].AsInt;
			SceneSystem.DATA.titanAssaultSystem.currentAreaMapID = json["titanAreaMapID"].AsInt;
			SceneSystem.DATA.titanAssaultSystem.currentAreaCameraRotate = json["titanAreaCameraRotate"].AsInt;
			SceneSystem.DATA.titanAssaultSystem.currentAreaLevel = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["level"].AsInt;
		}

		foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayPlayer][0]["layout"].AsArray)
		{
			foreach(KeyValuePair<string, JSONNode> hashItem in arrayItem.AsObject)
			{
				string key = hashItem.Key;
				JSONNode value = hashItem.Value;
				// Only timestamps already in the past are shifted. Values are rewritten in place
				// inside the JSON tree, in the same format recordDateTime writes.
				if	("built" == key || "subSystemBuilt" == key) {
					if	(TimeSystem.timeInPast(value.Value)) {
						DateTime dateTime = TimeSystem.parseDateTime(value.Value) + deltaTime;
						value.Value = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
					}
				}
			}
		}

		// 介入システムノードは Optional
		if	(json["playerAlimentData"] == null)
		{
			// A null slot is what recordPlayerAlimentData treats as having no aliment data.
			SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment] = null;
		}
		else
		{
			SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment] = new JSONArray();
			SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment].Add(json["playerAlimentData"]);
			
			if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment] != null) {
				foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment][0]["layout"].AsArray)
				{
					foreach(KeyValuePair<string, JSONNode> hashItem in arrayItem.AsObject)
					{
						string key = hashItem.Key;
						JSONNode value = hashItem.Value;
						if	("built" == key || "subSystemBuilt" == key) {
							if	(TimeSystem.timeInPast(value.Value)) {
								DateTime dateTime = TimeSystem.parseDateTime(value.Value) + deltaTime;
								value.Value = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
							}
						}
					}
				}
			}
		}

		foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["layout"].AsArray)
		{
			foreach(KeyValuePair<string, JSONNode> hashItem in arrayItem.AsObject)
			{
				string key = hashItem.Key;
				JSONNode value = hashItem.Value;
				if	("built" == key || "subSystemBuilt" == key) {
					if	(TimeSystem.timeInPast(value.Value)) {
						DateTime dateTime = TimeSystem.parseDateTime(value.Value) + deltaTime;
						value.Value = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
					}
				}
			}
		}

		// 介入システムノードは Optional
		if	(json["enemyAlimentData"] == null)
		{
			SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment] = null;
		}
		else
		{
			SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment] = new JSONArray();
			SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment].Add(json["enemyAlimentData"]);
			
			if	(SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0]["layout"] != null) {
				foreach(JSONNode arrayItem in SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0]["layout"].AsArray)
				{
					foreach(KeyValuePair<string, JSONNode> hashItem in arrayItem.AsObject)
					{
						string key = hashItem.Key;
						JSONNode value = hashItem.Value;
						if	("built" == key || "subSystemBuilt" == key) {
							if	(TimeSystem.timeInPast(value.Value)) {
								DateTime dateTime = TimeSystem.parseDateTime(value.Value) + deltaTime;
								value.Value = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
							}
						}
					}
				}
			}
		}

		// Update and beginPlayEvents read the events from slot 0 of this list.
		SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayEvent] = new JSONArray();
		SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayEvent].Add(json["eventData"]);
	}
	
	public static void beginPlayEvents()
	{
		// Starts playback. The battle's time limit is taken from the last event's time stamp, the
		// war background is added, the phase is switched to attacking, and Update begins sending
		// out events.
		JSONNode eventList = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayEvent][0];
		// Reads index Count-1, so the event list must hold at least one entry.
		JSONNode lastEvent = eventList[eventList.Count-1];
		float time = parseFloat((string)lastEvent[EventParam.EVENT_TIME]);
		var battleSystem = BattleSystem.instance;
		battleSystem.setTimeLimit(time);
		battleSystem.beginAttack = true;
		battleSystem.beginTimeCount();
		
		SceneSystem.addWarBackground();
		instance.enablePlayEvents = true;
		SceneSystem.PHASE = SceneSystem.PHASE_ATTACK_ENEMY;
	}
	
	public static bool isPlayingEvents()
	{
		if	(instance == null) return false;
		return instance.enablePlayEvents;
	}
	
	public static void endPlayEvents()
	{
		instance.enablePlayEvents = false;

		// Removes every Warpable component in the scene, including those that SET_ENEMY_DRONE
		// events added to SceneSystem.WORLD; the components are destroyed, not their GameObjects.
		var sources = GameObject.FindObjectsOfType(typeof(Warpable)) as Warpable[];
		for (int i=0; i<sources.Length; i++) {
			GameObject.Destroy(sources[i]);
		}
	}
	
	/// <summary>
	/// Applies one recorded event to the live scene. Returning false leaves the event unconsumed so
	/// that Update retries it next frame; that happens when a unique-id lookup, the
	/// ShipNavigationSystem lookup for targeting mode or the skill lookup finds nothing. Unknown
	/// kinds are logged and still count as handled, so they never stall playback.
	/// </summary>
	private bool eventProc(string eventType, JSONNode jsonNode)
	{
		if	(eventType == EventType.TARGETING_MODE) {
			int mode = int.Parse((string)jsonNode["mode"]);
			var shipNavigationSystem = UnityEngine.Object.FindObjectOfType<ShipNavigationSystem>();
			if	(shipNavigationSystem == null) {
				Debug.LogWarning("ShipNavigationSystem is not found");
				return false;
			}
			shipNavigationSystem.setTargetingMode(mode);

		} else if	(eventType == EventType.LAUNCH_CAPITAL) {
			string uniqueID = (string)jsonNode["uniqueID"];
			float x = parseFloat((string)jsonNode["x"]);
			float z = parseFloat((string)jsonNode["z"]);
			int dropShipID = jsonNode["dropShipID"].AsInt;
			BattleSystem battleSystem = BattleSystem.instance;
			// Sets the drop point on launchCapital before calling launch; y is 0 because only x
			// and z were recorded.
			battleSystem.launchCapital.dropShipTouchPoint = new Vector3(x, 0, z);
			battleSystem.launchCapital.launch(dropShipID, uniqueID);

		} else if	(eventType == EventType.LAUNCH_ALIMENT) {
			string uniqueID = (string)jsonNode["uniqueID"];
			BattleSystem battleSystem = BattleSystem.instance;
			battleSystem.launchCapital.launchAliment(uniqueID);

		} else if	(eventType == EventType.SET_TARGET) {
			string uniqueID = (string)jsonNode["uniqueID"];
			string targetUniqueID = (string)jsonNode["targetUniqueID"];
			// Both the acting ship and its target must already exist; if either is absent, the
			// event waits.
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}
			var targetStatus = findStatusByUniqueID(targetUniqueID);
			if	(targetStatus == null) {
				Debug.LogWarning("status is not found : " + targetUniqueID);
				return false;
			}
			var aiShipBehaviour = status.gameObject.GetComponent<AIShipBehaviour>();
			aiShipBehaviour.setTarget(targetStatus.gameObject);

		} else if	(eventType == EventType.SET_WAYPOINT) {
			string uniqueID = (string)jsonNode["uniqueID"];
			float x = parseFloat((string)jsonNode["x"]);
			float z = parseFloat((string)jsonNode["z"]);
			string targetUniqueID = (string)jsonNode["targetUniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}
			Status targetStatus = null;
			// An empty target id means a waypoint with no target object, while a non-empty id that
			// is not found yet makes the whole event wait.
			if	(!String.IsNullOrEmpty(targetUniqueID)) {
				targetStatus = findStatusByUniqueID(targetUniqueID);
				if	(targetStatus == null) {
					Debug.LogWarning("status is not found : " + targetUniqueID);
					return false;
				}
			}
			var movable = status.gameObject.GetComponent<Movable>();
			movable.setWaypoint(new Vector3(x, 0, z), (targetStatus == null) ? null : targetStatus.gameObject);
			
		} else if	(eventType == EventType.TOUCH_TARGET) {
			string uniqueID = (string)jsonNode["uniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found: " + uniqueID);
				return false;
			}
			var shipNavigationSystem = UnityEngine.Object.FindObjectOfType<ShipNavigationSystem>();
			shipNavigationSystem.touchStructure(status.gameObject);
			
		} else if	(eventType == EventType.TOUCH_POINT) {
			float x = parseFloat((string)jsonNode["x"]);
			float z = parseFloat((string)jsonNode["z"]);
			var shipNavigationSystem = UnityEngine.Object.FindObjectOfType<ShipNavigationSystem>();
			shipNavigationSystem.touchPanCollider(x, z);

		} else if	(eventType == EventType.DROP_DRONES) {
			string uniqueID = (string)jsonNode["uniqueID"];
			int droneID = int.Parse((string)jsonNode["droneID"]);
			string droneUniqueID = (string)jsonNode["droneUniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}
			// The recorded drone ids are placed on the DroneCarriable before dropDrones is called,
			// so the values from the recording are in place when it runs.
			var dcs = status.gameObject.GetComponent<DroneCarriable>();
			dcs.droneID = droneID;
			dcs.uniqueID = droneUniqueID;
			dcs.dropDrones();

		} else if	(eventType == EventType.SET_ENEMY_DRONE) {
			int droneID = int.Parse((string)jsonNode["droneID"]);
			float x = parseFloat((string)jsonNode["x"]);
			float y = parseFloat((string)jsonNode["y"]);
			float z = parseFloat((string)jsonNode["z"]);
			string uniqueID = (string)jsonNode["uniqueID"];
			// Recorded coordinates are local and are converted to world space. The added Warpable
			// carries the drone's id and unique id, and endPlayEvents later removes these
			// components.
			var location = SceneSystem.localToWorldPosition(new Vector3(x,y,z));
			var warpable = SceneSystem.WORLD.AddComponent<Warpable>();
			warpable.uniqueID = uniqueID;
			warpable.shipIndex = -1;
			warpable.shipID = droneID;
			warpable.shipAlliance = 1;
			warpable.location = location;

		} else if	(eventType == EventType.USE_SKILL) {
			string uniqueID = (string)jsonNode["uniqueID"];
			int skillID = int.Parse((string)jsonNode["skillID"]);
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}
			var skillCharges = status.gameObject.GetComponents<SkillCharge>();
			SkillCharge skillCharge = null;
			// Takes the first SkillCharge on the object whose id matches; if none matches, the
			// event waits.
			for	(int index=0; index<skillCharges.Length; ++index) {
				if	(skillCharges[index].id == skillID) {
					skillCharge = skillCharges[index];
					break;
				}
			}
			if	(skillCharge == null) {
				Debug.LogWarning("skill is not found : " + skillID);
				return false;
			}
			skillCharge.use();

		} else if	(eventType == EventType.SET_CAVALRY_ALERT) {
			float x = parseFloat((string)jsonNode["x"]);
			float z = parseFloat((string)jsonNode["z"]);
			Beacon beacon = UnityEngine.Object.FindObjectOfType(typeof(Beacon)) as Beacon;
			// Without a Beacon in the scene the event is consumed and nothing happens; the capital
			// event below behaves the same way.
			if	(beacon != null) {
				beacon.setCavalryAlert(new Vector3(x, 0, z));
			}
			
		} else if	(eventType == EventType.SET_CAVALRY_CAPITAL) {
			int capitalID = int.Parse((string)jsonNode["capitalID"]);
			string uniqueID = (string)jsonNode["uniqueID"];
			Beacon beacon = UnityEngine.Object.FindObjectOfType(typeof(Beacon)) as Beacon;
			if	(beacon != null) {
				beacon.setCavalryCapital(capitalID, uniqueID);
			}
			
		} else if	(eventType == EventType.RETREAT) {
			BattleSystem battleSystem = BattleSystem.instance;
			battleSystem.RetreatPlayer();
			
		} else if	(eventType == EventType.ACQUIRE_MINE) {
			string uniqueID = (string)jsonNode["uniqueID"];
			string targetUniqueID = (string)jsonNode["targetUniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}
			Status targetStatus = null;
			// As with waypoints, an empty target id passes null to acquireMine, while an unknown
			// one makes the event wait.
			if	(!String.IsNullOrEmpty(targetUniqueID)) {
				targetStatus = findStatusByUniqueID(targetUniqueID);
				if	(targetStatus == null) {
					Debug.LogWarning("status is not found : " + targetUniqueID);
					return false;
				}
			}
			var aiSweeperDrone = status.gameObject.GetComponent<AISweeperDrone>();
			aiSweeperDrone.acquireMine((targetStatus == null) ? null : targetStatus.gameObject);

		} else if	(eventType == EventType.LOCK_ON_MINE) {
			string uniqueID = (string)jsonNode["uniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}
			var aiSweeperDrone = status.gameObject.GetComponent<AISweeperDrone>();
			aiSweeperDrone.lockedOnMine();

		} else if	(eventType == EventType.ACQUIRE_DROP_TARGET) {
			string uniqueID = (string)jsonNode["uniqueID"];
			string targetUniqueID = (string)jsonNode["targetUniqueID"];
			bool isPickedMine = bool.Parse((string)jsonNode["isPickedMine"]);
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}
			Status targetStatus = null;
			// Same optional-target rule as acquireMine; isPickedMine is passed on with the target.
			if	(!String.IsNullOrEmpty(targetUniqueID)) {
				targetStatus = findStatusByUniqueID(targetUniqueID);
				if	(targetStatus == null) {
					Debug.LogWarning("status is not found : " + targetUniqueID);
					return false;
				}
			}
			var aiSweeperDrone = status.gameObject.GetComponent<AISweeperDrone>();
			aiSweeperDrone.acquireDropTarget((targetStatus == null) ? null : targetStatus.gameObject, isPickedMine);

		} else if	(eventType == EventType.DROP_REACHED) {
			string uniqueID = (string)jsonNode["uniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found");
				return false;
			}
			var aiSweeperDrone = status.gameObject.GetComponent<AISweeperDrone>();
			aiSweeperDrone.dropReached();

		} else if	(eventType == EventType.MINE_ATTACK) {
			string uniqueID = (string)jsonNode["uniqueID"];
			string targetUniqueID = (string)jsonNode["targetUniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found");
				return false;
			}
			Status targetStatus = null;
			// Unlike the acquire events, the target is always looked up here, and an unknown
			// target makes the event wait.
			targetStatus =findStatusByUniqueID(targetUniqueID);
			if	(targetStatus == null) {
				Debug.LogWarning("status is not found : " + targetUniqueID);
				return false;
			}
			var mine = status.gameObject.GetComponent<Mine>();
			mine.attack(targetStatus.gameObject);

		} else if	(eventType == EventType.LAUNCH_BARRIER) {
			string uniqueID = (string)jsonNode["uniqueID"];
			var x = parseFloat((string)jsonNode["x"]);
			var y = parseFloat((string)jsonNode["y"]);
			var z = parseFloat((string)jsonNode["z"]);
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found");
				return false;
			}
			var barrierDeployable = status.GetComponent<BarrierDeployable>();
			barrierDeployable.launchBarrier(new Vector3(x, y, z));

		} else if	(eventType == EventType.DESTRUCT) {
			string uniqueID = (string)jsonNode["uniqueID"];
			var status = findStatusByUniqueID(uniqueID);
			if	(status == null) {
				Debug.LogWarning("status is not found : " + uniqueID);
				return false;
			}

			var healthSystem = status.gameObject.GetComponent<HealthSystem>();
			// Objects with a positive taPoint add it to the point total and show the point effect
			// before self-destruct starts; other objects only self-destruct.
			if	(0 < status.taPoint) {
				// 加算表示する TAポイント を登録する
				TABattleSystem.addPoint(status.taPoint);
				// 拠点消滅文字演出を表示する
				healthSystem.playTAPointEffect();
			}

			healthSystem.startSelfDestruct();

		} else if	(eventType == EventType.END_BATTLE) {
			int result = int.Parse((string)jsonNode["result"]);
			// The result panel is found by its GameObject name, so renaming that object stops
			// replays from reaching the battle result.
			BattleResultSystem battleResultSystem = GameObject.Find("Panel (uiElements)").GetComponent<BattleResultSystem>();
			battleResultSystem.replayEndBattle(result);
			
		} else {
			Debug.LogWarning("skip unknown event");
		}
		return true;
	}
}
