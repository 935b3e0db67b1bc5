/*
 * Holds the per-battle state for a Unity scene as a static singleton. On Awake it loads the
 * player, enemy and aliment element boards from scene data, and getElementBoard returns one of
 * them by alliance and aliment flag. It counts elapsed battle time against a limit and finds key
 * units by scanning Status components. Capital, star command and alliance hall lookups are cached
 * after the first match, while drone lists are rebuilt on every read. RetreatPlayer flags the
 * result panel, switches navigation to retreat targeting, marks player AI ships as retreating,
 * makes player units Retreatable and makes non-aliment player weapons stop engaging.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class BattleSystem : MonoBehaviour
{
	public bool beginAttack = false;

	public bool didWarpOutCapital = false;

	/// <summary>
	/// Limit in seconds; Update clamps timeCount to it, so elapsed time stops at this value.
	/// </summary>
	public SafeFloat timeLimit = 240.0f;
	public float timeCount = 0;
	public bool enableTimeCount = false;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object, so
	/// destroying an older copy leaves a newer instance in place.
	/// </summary>
	public static BattleSystem instance = null;

	private GameObject enemyStarCommand_ = null;
	private GameObject enemyAllianceHall_ = null;
	private GameObject playerCapital_ = null;

	public ElementBoard playerElementBoard = new ElementBoard();
	public ElementBoard enemyElementBoard = new ElementBoard();
	public ElementBoard playerAlimentElementBoard = new ElementBoard();
	public ElementBoard enemyAlimentElementBoard = new ElementBoard();

	public bool isPlayerRetreating = false;

	public LaunchCapital launchCapital;

	void Awake()
	{
		instance = this;

		launchCapital = new LaunchCapital(this);
		
		// In replays the player board comes from replay data instead of live player data, while
		// the enemy board always comes from enemy data; only entry 0 of each list is read.
		if (SceneSystem.isReplay)
		{
			playerElementBoard.setFromJson(SceneSystem.DATA.dataList[(int)DataSystem.DataType.ReplayPlayer][0]["elementSystem"]["elements"]);
		}
		else
		{
			playerElementBoard.setFromJson(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["elementSystem"]["elements"]);
		}
		enemyElementBoard.setFromJson(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["elementSystem"]["elements"]);
		
		// Aliment boards load only when their list exists and has entries; otherwise they stay the
		// empty boards created with the fields.
		if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment].Count > 0){
			JSONNode json20 = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment][0];
			playerAlimentElementBoard.setFromJson(json20["elementSystem"]["elements"]);
		}

		if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment].Count > 0){
			JSONNode json3 = SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0];
			enemyAlimentElementBoard.setFromJson(json3["elementSystem"]["elements"]);
		}
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	void Update()
	{
		if (enableTimeCount) {
			timeCount += Time.deltaTime;
			// For example, with a limit of 240, a count of 239.9 and a delta of 0.2, the count
			// becomes 240.1 and is set back to 240, so getTimeLeftInt reports 0 rather than -1.
			if (timeLimit < timeCount) {
				timeCount = timeLimit;
			}
		}
	}

	public void setTimeLimit(float sec)
	{
		timeLimit = sec;
	}

	public void beginTimeCount()
	{
		enableTimeCount = true;
	}

	public void endTimeCount()
	{
		enableTimeCount = false;
	}

	public int getTimeLeftInt()
	{
		// Each value is truncated before subtracting: a limit of 240 and a count of 10.7 give 240
		// - 10 = 230.
		return ((int)timeLimit) - ((int)timeCount);
	}

	public GameObject playerCapital
	{
		get{
			// A destroyed Unity object compares equal to null, so a destroyed capital triggers a
			// fresh scan on the next read.
			if (playerCapital_ == null) {
				Status[] statuses = FindObjectsOfType (typeof(Status)) as Status[];
				for (int i = 0; i < statuses.Length; i++) {
					if (statuses [i].GetComponent<HealthSystem>() != null && statuses [i].idType == Status.ID_TYPE_CAPITAL && statuses [i].alliance == Status.TYPE_PLAYER && statuses [i].isAliment == false) {
						playerCapital_ = statuses [i].gameObject;
						break;
					}
				}
			}
			return playerCapital_;
		}
	}

	public List<GameObject> playerDrones
	{
		get{
			// No cache: every read scans all Status objects and allocates a new list.
			Status[] statuses = FindObjectsOfType (typeof(Status)) as Status[];
			List<GameObject> droneList = new List<GameObject> (statuses.Length);
			
			for (int i = 0; i < statuses.Length; i++) {
				if (statuses [i].idType == Status.ID_TYPE_DRONE && statuses [i].alliance == Status.TYPE_PLAYER) {
					droneList.Add(statuses [i].gameObject);
				}
			}
			
			return droneList;
		}
	}
	
	
	public GameObject enemyStarCommand
	{
		get{
			if (enemyStarCommand_ == null) {
				Status[] statuses = FindObjectsOfType (typeof(Status)) as Status[];
				for (int i = 0; i < statuses.Length; i++) {
					// Matched by id rather than idType; the first match wins.
					if (statuses [i].id == 0 && statuses [i].alliance == Status.TYPE_ENEMY) {
						enemyStarCommand_ = statuses [i].gameObject;
						break;
					}
				}
			}
			return enemyStarCommand_;
		}
	}

	public GameObject enemyAllianceHall
	{
		get{
			if (enemyAllianceHall_ == null) {
				Status[] statuses = FindObjectsOfType (typeof(Status)) as Status[];
				for (int i = 0; i < statuses.Length; i++) {
					if (statuses [i].id == 50 && statuses [i].alliance == Status.TYPE_ENEMY) {
						enemyAllianceHall_ = statuses [i].gameObject;
						break;
					}
				}
			}
			return enemyAllianceHall_;
		}
	}

	public ElementBoard getElementBoard(int alliance, bool isAliment)
	{
		// Any alliance other than player or enemy yields null.
		if (alliance == Status.TYPE_PLAYER && !isAliment)
			return playerElementBoard;
		else if (alliance == Status.TYPE_PLAYER && isAliment)
			return playerAlimentElementBoard;
		else if (alliance == Status.TYPE_ENEMY && !isAliment)
			return enemyElementBoard;
		else if (alliance == Status.TYPE_ENEMY && isAliment)
			return enemyAlimentElementBoard;
		else
			return null;
	}

	public void RetreatPlayer()
	{
		// Makes repeated calls do nothing; nothing here resets the flag.
		if (isPlayerRetreating) {
			return;
		}

		isPlayerRetreating = true;

		//退却ボタンを押してバトルリザルトOpen済みの場合は、バトルリザルトのChallengeを削除
		GameObject gameobj = GameObject.Find("Panel (uiElements)");
		if (gameobj != null) {
			BattleResultSystem resultSystem = gameobj.GetComponent<BattleResultSystem>();
			if(resultSystem != null){
				resultSystem.retreat = true;
			}
		}

		ShipNavigationSystem shipNavigationSystem = FindObjectOfType<ShipNavigationSystem>();
		if (shipNavigationSystem != null) {
			shipNavigationSystem.setRetreatTargetingMode();
		}

		//迎撃中を無視してリタイア対象とする
		AIShipBehaviour[] behaviours = FindObjectsOfType (typeof(AIShipBehaviour)) as AIShipBehaviour[];
		for (int i=0; i<behaviours.Length; i++) {
			if (behaviours[i].alliance == Status.TYPE_PLAYER) {
				behaviours[i].retreating = true;
			}
		}
		
		//退却可能に
		Status[] statuses = FindObjectsOfType (typeof(Status)) as Status[];
		foreach (Status status in statuses) {
			if (status.GetComponent<HealthSystem> () != null && status.alliance == Status.TYPE_PLAYER) {
				//コロニー船などは上に影響がないので影響なし
				if (status.idType == Status.ID_TYPE_CAPITAL && status.isAliment) {
					continue;
				}
				// The check keeps a unit from getting a second Retreatable component.
				if (status.gameObject.GetComponent<Retreatable> () == null) {
					status.gameObject.AddComponent<Retreatable> ();
				}
			}
		}

		Weapon[] weapons = FindObjectsOfType (typeof(Weapon)) as Weapon[];
		for (int i=0; i<weapons.Length; i++) {
			Status tStatus = weapons[i].gameObject.GetComponent<Status>();
			// Aliment weapons keep fighting; the others stop engaging enemies and lose their
			// current AI target.
			if(tStatus.alliance == Status.TYPE_PLAYER && !tStatus.isAliment){
				weapons[i].ignoreEnemy = true;
				AIShipBehaviour tBehaviour = weapons[i].gameObject.GetComponent<AIShipBehaviour>();
				tBehaviour.setTarget(null);
			}
		}
	}
}
