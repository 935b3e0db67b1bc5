/*
 * Decides when a battle ends and with what outcome, reports that outcome to the server and then
 * shows the result screen. Each frame Update checks three things: the enemy bases found once the
 * layout exists, the registered player ships and the registered enemies. The first end condition
 * met sets result and targetType and starts the endBattle coroutine. That coroutine freezes
 * combat, waits for dying bases to be removed, may save a replay, and then sends the result
 * through sendSaveBattleResult or sendSaveTitanBattleResult. A one-shot event handler stores the
 * server reply in resultData; once endBattle sets didEnd after its delay, Update shows the result
 * UI, possibly after a noise character's messages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
public class BattleResultSystem : MonoBehaviour
{
    /// <summary>
    /// Result codes kept in result and sent to the server as "didWin"; NON_RESULT marks a battle
    /// that has not ended yet.
    /// </summary>
    public const int NON_RESULT = -1;
    public const int LOSE = 0;
    public const int WIN = 1;

    /// <summary>
    /// Records what a win was against, and is added to resultData as "targetType": command center
    /// when every base dies, enemy ship when every registered enemy is gone, titan after a titan
    /// assault win.
    /// </summary>
    public const int TARGET_TYPE_NONE = 0;
    public const int TARGET_TYPE_COMMAND_CENTER = 1;
    public const int TARGET_TYPE_ENEMY_SHIP = 2;
    public const int TARGET_TYPE_ENEMY_TITAN = 3;

    /// <summary>
    /// Set by registerPlayerShip when the player's own non-aliment capital spawns; an empty fleet
    /// counts as a loss only after this or during a retreat.
    /// </summary>
    public bool didDropCapital = false;
    /// <summary>
    /// Enemy objects whose Status id matches one of findBaseObject's base ids; stays null until at
    /// least one is found.
    /// </summary>
    public GameObject[] enemyBases;
    /// <summary>
    /// Accumulates frame time so the enemy-list check in Update runs about once per second.
    /// </summary>
    public float time = 0.0f;
    /// <summary>
    /// Set only at the very end of endBattle, after the post-battle wait, and required before
    /// Update shows any result.
    /// </summary>
    bool didEnd = false;
    /// <summary>
    /// Set as soon as a display path is taken, so Update does not show the result twice.
    /// </summary>
    public bool didUpdateDisplay = false;
    /// <summary>
    /// Keyed by drone id; each value is a Hashtable with id, level and amount, built by setUseDrone
    /// and sent as "useUnits". useSkills has the same shape and is filled by setUseSkill.
    /// </summary>
    public Hashtable useUnits;
    public Hashtable useSkills;
    /// <summary>
    /// Set when endBattle starts, so that neither Update nor timeUp starts a second end while the
    /// first is running.
    /// </summary>
    bool awaitingEnd = false;
    public bool didFindEnemyBase = false;
    /// <summary>
    /// JSON array of per-structure health, built by getStructureDamages when the battle ends and
    /// sent as "damages".
    /// </summary>
    JSONNode structureDamages;
    /// <summary>
    /// Aliment capital details from setAlliance; getStructureDamages fills its capitalHP, and the
    /// table is sent only when cavalryLaunched is set.
    /// </summary>
    Hashtable alliance;

    /// <summary>
    /// The player's capital and its last known health, set by registerPlayerShip and startBattle;
    /// the save methods re-read them from the HealthSystem while the capital object still exists.
    /// </summary>
    public GameObject capital;
    public float capitalHealth;
    public float capitalMaxHealth;

	/// <summary>
	/// Spawned player units. Update prunes destroyed entries each frame, and during a retreat it
	/// also prunes drones.
	/// </summary>
	public List<GameObject> playerShips = new List<GameObject>();
	public List<GameObject> enemies = new List<GameObject>();
    /// <summary>
    /// These three lists run in parallel and share one index: Status id, Status _id and the object
    /// itself. getStructuresAtStart and registerEnemy fill them; getStructureDamages and
    /// sendSaveTitanBattleResult read them index by index.
    /// </summary>
    public List<int> structuresIDs = new List<int>();
    public List<string> structuresObjectIDs = new List<string>();
    public List<GameObject> structuresObjects = new List<GameObject>();

    /// <summary>
    /// When true, the save reports enemyBaseHealth as 100 whatever the bases' actual health.
    /// </summary>
    public bool retreat = false;
    /// <summary>
    /// When true, the save adds "cavalryLaunched" and the alliance table.
    /// </summary>
    public bool cavalryLaunched = false;

    /// <summary>
    /// The server's save reply plus locally added fields; Update waits for this to be non-null
    /// before showing the result.
    /// </summary>
    JSONNode resultData;
    /// <summary>
    /// Capital health percent taken by startBattle before any fighting; it is sent rounded and also
    /// added to resultData.
    /// </summary>
    float beforeCapitalShipHP = 0.0f;
    //0 : LOSE , 1 : WIN
    public int result { get; private set; }
    public int targetType { get; private set; }
    /// <summary>
    /// Cached lazily by Update; the save methods read its timeCount and element boards, so Update
    /// must have run at least once first.
    /// </summary>
    BattleSystem battleSystem;

    void Awake()
    {
        // A NON_RESULT outcome keeps the display logic in Update from acting until an end
        // condition sets a real result.
        result = BattleResultSystem.NON_RESULT;
        targetType = TARGET_TYPE_NONE;
        structureDamages = new JSONNode();
    }
    void OnDestroy()
    {
        // Unhooks addResultUI so the noise character's destroy event cannot call into this
        // destroyed component.
        if (noiseCharacter != null)
        {
            noiseCharacter.DESTROY_EVENT -= this.addResultUI;
        }
    }
    // Use this for initialization
    IEnumerator Start()
    {
        // Structure collection runs as its own coroutine and waits for the layout, while this one
        // loads the loading panel.
        StartCoroutine(this.getStructuresAtStart());

        var resourceLoad = Resources.LoadAsync<GameObject>("Prefabs/ui/Panel (loadingBattle)");
        yield return resourceLoad;
        var prefab = resourceLoad.asset as GameObject;
        // The panel is parented to the UI root and hidden; Update toggles it from the WebSocket
        // send state.
        this.loadingUI = GameObject.Instantiate(prefab) as GameObject;
        this.loadingUI.transform.parent = UISystem.instance.transform;
        this.loadingUI.transform.ResetLocalRTS();
        this.loadingUI.SetActive(false);
    }

    /// <summary>
    /// Collects enemy objects whose Status id is one of the listed base ids. It returns null rather
    /// than an empty array when nothing matches, so callers must check for null.
    /// </summary>
    GameObject[] findBaseObject()
    {
        List<GameObject> list = new List<GameObject>();
        Status[] allStatus = new List<Status>(Status.getAllStatusObject()).ToArray();
        foreach (Status st in allStatus)
        {
            if (st.alliance == Status.TYPE_ENEMY)
            {
                switch ((int)st.id)
                {
                case 500: //SLT-Ⅰ
                case 501: //CMD-Ⅰ
                case 0:
                case 600: //TASP-Ⅰ
                    list.Add(st.gameObject);
                    break;
                }
            }
        }
        if (0 < list.Count)
        {
            return list.ToArray();
        }
        return null;
    }

    GameObject loadingUI;
    // Update is called once per frame
    public CharacterActionable noiseCharacter;
    /// <summary>
    /// Runs in order: loading-panel toggle, the wait for the attack to begin, base discovery,
    /// one-time result display, and end detection. Because display comes before detection, a result
    /// is shown on a later frame than the one that ended the battle.
    /// </summary>
    void Update()
    {
        if (this.loadingUI != null)
        {
            // The panel stays visible while any WebSocket message, such as the save request, is
            // still unsent.
            if (WebSocketSystem.isSentAll())
            {
                this.loadingUI.SetActive(false);
            }
            else
            {
                this.loadingUI.SetActive(true);
            }
        }

        if (battleSystem == null)
        {
            battleSystem = BattleSystem.instance;
        }
        // Nothing below runs until the attack begins, so no win or loss can be detected during
        // setup.
        if (!battleSystem.beginAttack)
        {
            return;
        }
        // Bases are searched for only after the layout exists, and the search repeats every frame
        // until one is found. If no base is ever found, only the fleet and enemy checks can end
        // the battle.
        if (!didFindEnemyBase && LayoutSystem.instance.isCreatedLayout)
        {
            enemyBases = findBaseObject();
            if (enemyBases != null)
            {
                if (0 < enemyBases.Length)
                {
                    didFindEnemyBase = true;
                }
            }
        }
        // Runs only after endBattle has finished its wait and the save reply has filled
        // resultData.
        if (didEnd && !didUpdateDisplay && resultData != null)
        {
            // noiseProgress is the stored progress minus one; for example, progress 3 becomes 2
            // and picks the second message. With no noiseStatus it stays 0, which matches no case,
            // so no message is returned.
            int noiseProgress = 0;
            if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["noiseStatus"] != null)
            {
                JSONNode noiseStatus = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["noiseStatus"];
                noiseProgress = noiseStatus["progress"].AsInt;
                noiseProgress--;
            }
            if (SceneSystem.isNoise)
            {
                this.didUpdateDisplay = true;
                var message = BattleResultSystem.getNoiseMessage(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["event"].AsInt, noiseProgress, SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["level"].AsInt);
                // On a noise win that has a message, the result UI is deferred: the message
                // character's DESTROY_EVENT calls addResultUI when that character is removed.
                if (this.result == BattleResultSystem.WIN && message != null)
                {
                    this.noiseCharacter = CharacterActionable.addCharacterMessagesWithDelay(message, 2, 1, 1.0f);
                    this.noiseCharacter.DESTROY_EVENT += this.addResultUI;
                }
                else
                {
                    this.addResultUI();
                }
            }
            else if (BossShipSystem.PHASE == BossShipSystem.PHASE_BATTLING)
            {
                this.didUpdateDisplay = true;
                // A boss battle win only advances the boss phase and shows no result UI here. A
                // NON_RESULT in this phase shows nothing.
                if (this.result == BattleResultSystem.WIN)
                {
                    BossShipSystem.PHASE = BossShipSystem.PHASE_PLAYER_WINS;
                }
                else if (this.result == BattleResultSystem.LOSE)
                {
                    this.addResultUI();
                }
            }
            else
            {
                this.addResultUI();
            }
        }
        // End conditions are tested only while no end is pending or finished.
        if (!didEnd && !awaitingEnd)
        {
            int baseCount = 0;
            if (didFindEnemyBase)
            {
                foreach (GameObject baseShip in enemyBases)
                {
                    // A base still counts only if it exists and has health above zero; destroyed
                    // objects compare equal to null.
                    if (baseShip != null && 0 < baseShip.GetComponent<HealthSystem>().health)
                    {
                        baseCount++;
                    }
                }
            }

            // Checked first, so destroying every base counts as a win even if the player's fleet
            // is also gone in the same frame.
            if (didFindEnemyBase && baseCount == 0)
            {
                // During replay playback the outcome is not decided here; replayEndBattle supplies
                // it from the recording.
                if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER)
                {
                    result = WIN;
                    targetType = TARGET_TYPE_COMMAND_CENTER;

                    // Only a command-center win sets this flag.
                    GalaxySystem.ATTACK_WIN = true;
                    if (ReplaySystem.isRecordingEvents())
                    {
                        ReplaySystem.recordEndBattle(result, enemyBases);
                        ReplaySystem.endRecordEvents();
                    }
                    StartCoroutine(endBattle());
                }
            }
            else
            if ((playerShips == null || playerShips.Count <= 0) && (didDropCapital || battleSystem.isPlayerRetreating))
            {
                if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER)
                {
                    result = LOSE;
                    if (ReplaySystem.isRecordingEvents())
                    {
                        ReplaySystem.recordEndBattle(result, enemyBases);
                        ReplaySystem.endRecordEvents();
                    }
                    StartCoroutine(endBattle());
                }
            }
            else
            {
                // Drops destroyed units and, during a retreat, drones, so a retreating fleet
                // counts as empty once only non-drone survivors are gone.
                for (int i = 0; i < this.playerShips.Count; i++)
                {
                    if (this.playerShips[i] == null || (battleSystem.isPlayerRetreating && Status.getIDType((int)this.playerShips[i].gameObject.GetComponent<Status>().id) == Status.ID_TYPE_DRONE))
                    {
                        this.playerShips.RemoveAt(i);
                    }
                }
                time += Time.deltaTime;
                // At 60 frames per second this branch runs roughly every 60 frames, which resets
                // the timer and re-checks the enemy list.
                if (time >= 1.0f)
                {
                    time = 0.0f;
                    for (int i = 0; i < this.enemies.Count; i++)
                    {
                        if (this.enemies[i] == null)
                        {
                            this.enemies.RemoveAt(i);
                        }
                    }
                    // Reaching zero registered enemies is a win against enemy ships. A list that
                    // never received an enemy also passes this check once a second has passed.
                    if (enemies.Count <= 0)
                    {
                        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER)
                        {
                            result = BattleResultSystem.WIN;
                            targetType = TARGET_TYPE_ENEMY_SHIP;

                            if (ReplaySystem.isRecordingEvents())
                            {
                                ReplaySystem.recordEndBattle(result, enemyBases);
                                ReplaySystem.endRecordEvents();
                            }
                            StartCoroutine(endBattle());
                        }
                    }
                }
            }
        }
    }



    /// <summary>
    /// Creates the result panel under the UI root, gives it the result code and resultData, and
    /// registers its buttons. It is called directly from Update or through the noise character's
    /// destroy event.
    /// </summary>
    public void addResultUI()
    {
        this.didUpdateDisplay = true;

        var ui = UISystem.instance;
        UIBattleResult result = UIBattleResult.createInstance(ui.transform);
        result.setResultData(this.result, resultData);
        ui.setButtonCallback(result.gameObject);
    }



    /// <summary>
    /// Freezes combat on every object that has a HealthSystem, then makes every Weapon ignore
    /// enemies and removes the Beacon component if one exists. On a win it also sends player units
    /// off the field.
    /// </summary>
    void stopBattle()
    {
        if (result == WIN)
        {
            // After a win, ship navigation switches to retreat targeting so the surviving units
            // can be steered away.
            var shipNavi = FindObjectOfType(typeof (ShipNavigationSystem)) as ShipNavigationSystem;
            if (shipNavi != null)
            {
                shipNavi.setRetreatTargetingMode();
            }
        }
        HealthSystem[] healthSystems = FindObjectsOfType(typeof (HealthSystem)) as HealthSystem[];
        for (int i = 0; i < healthSystems.Length; i++)
        {
            healthSystems[i].ignoreDamage = true;
            if (result == WIN)
            {
                Status stat = healthSystems[i].gameObject.GetComponent<Status>();
                // Every object with a HealthSystem must also have a Status, or GetComponent returns
                // null and this throws.
                if (stat.alliance == Status.TYPE_PLAYER)
                {
                    // Every player unit except an aliment capital gets a Retreatable, is hidden
                    // and has its AI set to retreating; the null check avoids adding a second
                    // Retreatable.
                    if (stat.idType != Status.ID_TYPE_CAPITAL || !stat.isAliment)
                    {
                        if (healthSystems[i].gameObject.GetComponent<Retreatable>() == null)
                        {
                            healthSystems[i].gameObject.AddComponent<Retreatable>();
                            stat.isHidden = true;
                            AIShipBehaviour ai = healthSystems[i].gameObject.GetComponent<AIShipBehaviour>();
                            if (ai != null)
                            {
                                ai.retreating = true;
                            }
                        }
                    }
                }
            }
        }
        Weapon[] weapons = FindObjectsOfType(typeof(Weapon)) as Weapon[];
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].ignoreEnemy = true;
        }
        Beacon beacon = FindObjectOfType(typeof(Beacon)) as Beacon;
        if (beacon != null)
        {
            Destroy(beacon);
        }
    }

    /// <summary>
    /// Builds the battle-result Hashtable from enemy data, capital health, usage tables, structure
    /// damages, replay id and element bonuses, then hands it to the data system.
    /// </summary>
    void sendSaveBattleResult()
    {
        int stolenWood = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["stealableResource1"].AsInt; //たまたま切り替わるのが保存直前
        int stolenIron = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["stealableResource2"].AsInt;
        int stolenOil = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["stealableResource3"].AsInt;

        Hashtable send = new Hashtable();
        send["stolenResource1"] = stolenWood;
        send["stolenResource2"] = stolenIron;
        send["stolenResource3"] = stolenOil;
        if (capital != null)
        {
            capitalHealth = capital.GetComponent<HealthSystem>().health;
            capitalMaxHealth = capital.GetComponent<HealthSystem>().maxHealth;
        }
        send["repairDate"] = CapitalRepairsSystem.setCapitalRepairDate(capitalHealth, capitalMaxHealth);
        send["capital"] = ShipSelectable.SELECTED_CAPITAL;
        // The capital health is sent as a rounded percent; for example, 450 of 600 gives 75.
        send["capitalHealth"] = Mathf.Round((capitalHealth / capitalMaxHealth) * 100);
        // On a loss, reports the highest rounded health percent among the surviving bases. If none
        // survive, or no base was found, the key is not set at all.
        if (result == LOSE && enemyBases != null)
        {
            // Starting at negative infinity lets the first surviving base set the key even at 0%.
            // For example, bases at 40.4% and 72.6% round to 40 and then 73, so 73 is sent.
            float baseHP = Mathf.NegativeInfinity;
            foreach (GameObject baseObject in enemyBases)
            {
                if (baseObject != null)
                {
                    float hp = Mathf.Round(baseObject.GetComponent<HealthSystem>().percent);
                    if (baseHP < hp)
                    {
                        send["enemyBaseHealth"] = hp;
                        baseHP = hp;
                    }
                }
            }
        }
        if (this.retreat)
        {
            send["enemyBaseHealth"] = 100;
        }
        send["useUnits"] = useUnits;
        send["useSkills"] = useSkills;
        send["playedLevel"] = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["level"].AsInt; //このタイミングでプレイヤーレベルは更新されてないはずだからセーブされたデータを入れる
        send["didWin"] = result;
        send["damages"] = structureDamages;
        send["capitalLevel"] = SceneSystem.DATA.getCapitalLevel(ShipSelectable.SELECTED_CAPITAL);
        send["beforeShipHP"] = Mathf.Round(this.beforeCapitalShipHP);
        // A captured capital is reported only on a win, and only when the enemy data names a boss
        // that is a capital type with shipRewardable equal to 1.
        if (result == WIN)
        {
            int boss = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["boss"].AsInt; //戦闘開始前にボスIDは一回クリアしていたら空になるのでこのタイミグで取る
            if (boss != 0 && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["shipRewardable"].AsInt == 1 && Status.getIDType(boss) == Status.ID_TYPE_CAPITAL)
            {
                send["capitalUnlocked"] = boss;
            }
        }
        send["destroyAvgTime"] = battleSystem.timeCount;
        if (cavalryLaunched)
        {
            send["cavalryLaunched"] = true;
            send["alliance"] = alliance;
        }
        // Null when no replay was saved by endBattle.
        send["replay_id"] = savedReplayID;
        if (SceneSystem.isNoise)
        {
            send["isNoise"] = true;
        }

        // Player bonuses come from the player element board, and the Aliment entries come from the
        // enemy aliment board.
        send["elementBonusDroneAttackUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.DroneAttackUp);
        send["elementBonusDroneHPUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.DroneHPUp);
        send["elementBonusCapitalShipAttackUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.CapitalShipAttackUp);
        send["elementBonusCapitalShipHPUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.CapitalShipHPUp);
        send["elementBonusAlimentDroneAttackUp"] = this.battleSystem.enemyAlimentElementBoard.getElementPower(ElementType.DroneAttackUp);
        send["elementBonusAlimentDroneHPUp"] = this.battleSystem.enemyAlimentElementBoard.getElementPower(ElementType.DroneHPUp);
        send["elementBonusAlimentCapitalShipAttackUp"] = this.battleSystem.enemyAlimentElementBoard.getElementPower(ElementType.CapitalShipAttackUp);
        send["elementBonusAlimentCapitalShipHPUp"] = this.battleSystem.enemyAlimentElementBoard.getElementPower(ElementType.CapitalShipHPUp);

        //ボス戦の時
        SceneSystem.DATA.SAVE_BATTLE_RESULT_LOADED_EVENT += this.recivedSaveBattleResultResponse;
        // The handler is subscribed first so the reply is not missed. In the boss scene phase the
        // handler is still subscribed, but no save is sent from here.
        if (SceneSystem.PHASE != SceneSystem.BOSS)
        {
            SceneSystem.DATA.saveBattleResult(send);
        }
    }
    /// <summary>
    /// Stores the server reply and adds the selected capital id, the before and current health
    /// percents and targetType for the result panel. It then unsubscribes so it handles only one
    /// reply.
    /// </summary>
    private void recivedSaveBattleResultResponse(JSONNode retData)
    {
        float capitalHealthPercent = Mathf.Round(CapitalRepairsSystem.getCapitalHealthPercent(ShipSelectable.SELECTED_CAPITAL));
        this.resultData = retData;
        this.resultData.Add("selectShipID", new JSONData(ShipSelectable.SELECTED_CAPITAL));
        this.resultData.Add("beforeShipHP", new JSONData(this.beforeCapitalShipHP));
        this.resultData.Add("currentShipHP", new JSONData(capitalHealthPercent));
        this.resultData.Add("targetType", new JSONData(this.targetType));
        SceneSystem.DATA.SAVE_BATTLE_RESULT_LOADED_EVENT -= this.recivedSaveBattleResultResponse;
    }
    /// <summary>
    /// Titan-assault version of the save: no stolen resources or enemy base health, but it adds the
    /// current area index and a healthPercent.
    /// </summary>
    private void sendSaveTitanBattleResult()
    {
        Hashtable send = new Hashtable();
        if (capital != null)
        {
            capitalHealth = capital.GetComponent<HealthSystem>().health;
            capitalMaxHealth = capital.GetComponent<HealthSystem>().maxHealth;
        }
        send["repairDate"] = CapitalRepairsSystem.setCapitalRepairDate(capitalHealth, capitalMaxHealth);
        send["capital"] = ShipSelectable.SELECTED_CAPITAL;
        send["capitalLevel"] = SceneSystem.DATA.getCapitalLevel(ShipSelectable.SELECTED_CAPITAL);
        send["capitalHealth"] = Mathf.Round((capitalHealth / capitalMaxHealth) * 100);
        send["useUnits"] = useUnits;
        send["useSkills"] = useSkills;
        send["didWin"] = result;
        send["damages"] = this.structureDamages;
        send["beforeShipHP"] = Mathf.Round(this.beforeCapitalShipHP);
        send["area"] = SceneSystem.DATA.titanAssaultSystem.currentAreaIndex;
        send["replay_id"] = savedReplayID;

        send["elementBonusDroneAttackUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.DroneAttackUp);
        send["elementBonusDroneHPUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.DroneHPUp);
        send["elementBonusCapitalShipAttackUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.CapitalShipAttackUp);
        send["elementBonusCapitalShipHPUp"] = this.battleSystem.playerElementBoard.getElementPower(ElementType.CapitalShipHPUp);

        send["healthPercent"] = 0.0f;
        // On a loss, healthPercent is the raw health percent of the first structure with id 501;
        // for example, 300 of 1200 gives 25. On a win it stays 0.
        if (this.result == BattleResultSystem.LOSE)
        {
            for (int i = 0; i < this.structuresObjects.Count; i++)
            {
                if (this.structuresIDs[i] == 501)
                {
                    var healthSystem = this.structuresObjects[i].GetComponent<HealthSystem>();
                    send["healthPercent"] = healthSystem.health / healthSystem.maxHealth * 100f;
                    break;
                }
            }
        }

        SceneSystem.DATA.SAVE_BATTLE_RESULT_LOADED_EVENT += this.recivedSaveTitanBattleResultResponse;
        SceneSystem.DATA.saveTitanBattleResult(send);
    }
    private void recivedSaveTitanBattleResultResponse(JSONNode retData)
    {
        // For titan battles targetType is set from the reply handler rather than in Update,
        // replacing whatever end detection set.
        if (this.result == BattleResultSystem.WIN)
        {
            this.targetType = BattleResultSystem.TARGET_TYPE_ENEMY_TITAN;
        }
        else
        {
            this.targetType = BattleResultSystem.TARGET_TYPE_NONE;
        }
        float capitalHealthPercent = Mathf.Round(CapitalRepairsSystem.getCapitalHealthPercent(ShipSelectable.SELECTED_CAPITAL));
        this.resultData = retData;
        this.resultData.Add("selectShipID", new JSONData(ShipSelectable.SELECTED_CAPITAL));
        this.resultData.Add("beforeShipHP", new JSONData(this.beforeCapitalShipHP));
        this.resultData.Add("currentShipHP", new JSONData(capitalHealthPercent));
        this.resultData.Add("targetType", new JSONData(this.targetType));
        SceneSystem.DATA.SAVE_BATTLE_RESULT_LOADED_EVENT -= this.recivedSaveTitanBattleResultResponse;
    }

    /// <summary>
    /// Static so the replay save can report back. endBattle clears it and then polls until
    /// something sets it; both save methods send it as "replay_id".
    /// </summary>
    public static string savedReplayID = null;
    /// <summary>
    /// Ends the battle in order: freeze combat, hide the drop-ship panel, snapshot structure
    /// damages, wait for dying bases, save the replay, send the result, start enemy
    /// self-destruction, wait, and then set didEnd so Update can show the result.
    /// </summary>
    IEnumerator endBattle()
    {
        stopBattle();
        GameObject gObj = GameObject.Find("Panel (dropShipUI)");
        if (gObj != null)
        {
            UIDropShipSystem dropShipUI = gObj.GetComponent<UIDropShipSystem>();
            dropShipUI.deactivate();
        }
        awaitingEnd = true;
        Debug.Log("battle end wait start" + System.DateTime.Now.Second);
        // The damage snapshot is taken right after combat freezes and before the base wait, so it
        // reflects health at the moment the battle ended.
        structureDamages = getStructureDamages();
        // Yields frame by frame while any found base sits at zero health but still exists, and
        // continues once each base is either gone or still alive.
        while (didFindEnemyBase)
        {
            int deletingCount = 0;
            foreach (GameObject baseShip in enemyBases)
            {
                if (baseShip != null)
                {
                    if (baseShip.GetComponent<HealthSystem>().health <= 0.0f)
                    {
                        deletingCount++;
                    }
                }
            }
            if (0 < deletingCount)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }

        savedReplayID = null;

        if (ReplaySystem.mode == ReplaySystem.Mode.RECORDER)
        {
            // Recordings with 2000 or more events are not saved. Otherwise the coroutine blocks
            // until savedReplayID arrives, so the result save can include it.
            if (ReplaySystem.instance.recordEventData.Count < 2000)
            {
                var replayData = ReplaySystem.getRecordReplayData();
                if (replayData != null)
                {
                    SceneSystem.DATA.saveReplay(replayData);
                    while (savedReplayID == null)
                    {
                        yield return null;
                    }
                    Debug.Log("replay_id:" + savedReplayID);


                }
            }
            else
            {
                Debug.Log("recording capacity is too large");
            }
        }

        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER)
        {
			if (SceneSystem.isTitanAssault)
            {
				// If the area's stored point is behind this battle's current point, an area
				// explosion is requested before the titan result is saved.
				if (SceneSystem.DATA.titanAssaultSystem.currentAreaCurrentPoint < TABattleSystem.instance.currentPoint)
                {
					SceneSystem.DATA.titanAssaultSystem.requestCurrentAreaExplosion = true;
                }
                this.sendSaveTitanBattleResult();
            }
            else
            {
                this.sendSaveBattleResult();
            }
        }

        Destroy(SceneSystem.WORLD.GetComponent<CameraFlashable>());

        // After a win, the enemy structures that remain are destroyed on a timer.
        if (result == WIN) //WIN => 1
        {
            addTimedDestructionToRemainingStructures();
        }

        // Playback ends the replay UI after one second and stops here, so didEnd is never set and
        // no result panel appears.
        if (ReplaySystem.mode == ReplaySystem.Mode.PLAYER)
        {
            yield return new WaitForSeconds(1.0f);
            FindObjectOfType<UIReplay>().onEndReplay();
            yield break;
        }
        // Waits 3 seconds after a win and 1 second otherwise; then didEnd releases the display
        // code in Update and tells the battle timer the battle is over.
        float delay = this.result == BattleResultSystem.WIN ? 3 : 1;
        yield return new WaitForSeconds(delay);




        Debug.Log("battle end wait end" + System.DateTime.Now.Second);
        // Incremented on every non-playback end that reaches this point, win or loss.
        LocalSaveData.winCountForReview++;
        this.didEnd = true;
        gameObject.GetComponent<UIBattleTimable>().didEnd = true;
    }
    //スポーンされたプレイヤーのユニットを登録
    public void registerPlayerShip(GameObject ship)
    {
        if (this.playerShips == null)
            this.playerShips = new List<GameObject>();

        this.playerShips.Add(ship);
        if (Status.getIDType((int)ship.GetComponent<Status>().id) == Status.ID_TYPE_CAPITAL)
        {
            if (!ship.GetComponent<Status>().isAliment)
            {
                this.capital = ship;
                this.capitalHealth = ship.GetComponent<HealthSystem>().health;
                this.capitalMaxHealth = ship.GetComponent<HealthSystem>().maxHealth;
                this.didDropCapital = true;
            }
        }
    }
    /// <summary>
    /// Called for each enemy capital that registerEnemy sees, so the last call wins. capitalHP
    /// starts at 0 and is filled in by getStructureDamages.
    /// </summary>
    public void setAlliance(string id, int level, string name, int capitalID, int capitalLevel, float beforeCapitalHP)
    {
        if (this.alliance == null)
        {
            this.alliance = new Hashtable();
        }
        this.alliance["playerID"] = id;
        this.alliance["playerLevel"] = level;
        this.alliance["playerName"] = name;
        this.alliance["capitalID"] = capitalID;
        this.alliance["capitalLevel"] = capitalLevel;
        this.alliance["capitalHP"] = 0;
        this.alliance["beforeCapitalHP"] = beforeCapitalHP;
    }
    /// <summary>
    /// Counts launches per drone id. The first launch looks up the level in the layout of the
    /// player, or of the replay player during replays. For example, launching ids 3, 3 and 5 gives
    /// amount 2 for id 3 and amount 1 for id 5.
    /// </summary>
    public void setUseDrone(int id)
    {
        if (this.useUnits == null)
            this.useUnits = new Hashtable();

        if (this.useUnits.ContainsKey(id))
        {
            Hashtable drone = (Hashtable)this.useUnits[id];
            drone["amount"] = (int)drone["amount"] + 1;
        }
        else
        {
            Hashtable ship = new Hashtable();
            int listIndex;
            if (SceneSystem.isReplay)
            {
                listIndex = (int)DataSystem.DataType.ReplayPlayer;
            }
            else
            {
                listIndex = (int)DataSystem.DataType.Player;
            }
            JSONNode usableDrone = SceneSystem.DATA.dataList[listIndex][0]["layout"].AsArray;
            for (int i = 0; i < usableDrone.Count; i++)
            {
                if (usableDrone[i]["id"].AsInt == id)
                {
                    ship.Add("id", id);
                    ship.Add("level", usableDrone[i]["level"].AsInt);
                    ship.Add("amount", 1);
                    break;
                }
                else if (i >= usableDrone.Count - 1)
                {
                    Debug.LogError("Missing id:" + id + " in player layout");
                }
            }
            this.useUnits.Add(id, ship);
        }
    }
    /// <summary>
    /// Counts skill uses per id the same way as setUseDrone, looking the level up in the same
    /// layout, but logs nothing when the id is missing.
    /// </summary>
    public void setUseSkill(int id)
    {
        if (this.useSkills == null)
            this.useSkills = new Hashtable();

        if (useSkills.ContainsKey(id))
        {
            Hashtable drone = (Hashtable)this.useSkills[id];
            drone["amount"] = (int)drone["amount"] + 1;
        }
        else
        {
            Hashtable ship = new Hashtable();
            int listIndex;
            if (SceneSystem.isReplay)
            {
                listIndex = (int)DataSystem.DataType.ReplayPlayer;
            }
            else
            {
                listIndex = (int)DataSystem.DataType.Player;
            }
            JSONNode usableDrone = SceneSystem.DATA.dataList[listIndex][0]["layout"].AsArray;
            for (int i = 0; i < usableDrone.Count; i++)
            {
                if (usableDrone[i]["id"].AsInt == id)
                {
                    ship.Add("id", id);
                    ship.Add("level", usableDrone[i]["level"].AsInt);
                    ship.Add("amount", 1);
                    break;
                }
            }
            this.useSkills.Add(id, ship);
        }
    }
    /// <summary>
    /// Replay playback supplies the recorded outcome; endBattle then skips saving and closes the
    /// replay UI.
    /// </summary>
    public void replayEndBattle(int result_)
    {
        result = result_;
        StartCoroutine(endBattle());
    }
    /// <summary>
    /// Running out of time is a loss unless an end is already under way; during playback it is
    /// ignored.
    /// </summary>
    public void timeUp()
    {
        if (awaitingEnd || didEnd)
        {
            return;
        }
        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER)
        {
            result = BattleResultSystem.LOSE;
            if (ReplaySystem.isRecordingEvents())
            {
                ReplaySystem.recordEndBattle(result, enemyBases);
                ReplaySystem.endRecordEvents();
            }
            StartCoroutine(endBattle());
        }
    }
    /// <summary>
    /// Enemy capitals are also added to the structure lists and to the alliance table, using the
    /// first aliment entry in the enemy data.
    /// </summary>
    public void registerEnemy(GameObject enemy)
    {
        if (this.enemies == null)
            this.enemies = new List<GameObject>();

        this.enemies.Add(enemy);
        if (Status.getIDType((int)enemy.GetComponent<Status>().id) == Status.ID_TYPE_CAPITAL)
        {
            this.structuresIDs.Add((int)enemy.GetComponent<Status>().id);
            this.structuresObjectIDs.Add(enemy.GetComponent<Status>()._id);
            this.structuresObjects.Add(enemy);
            this.setAlliance(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["aliment"][0]["playerID"],
                             SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["aliment"][0]["playerLevel"].AsInt,
                             SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["aliment"][0]["playerName"],
                             (int)enemy.GetComponent<Status>().id,
                             (int)enemy.GetComponent<Status>().level,
                             Mathf.Round(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["aliment"][0]["capitalHealth"].AsFloat));

        }
    }
    /// <summary>
    /// Scales the capital's stored health and max health by the player's capital HP bonus, for
    /// example 1000 with a factor of 0.2 gives 1200. beforeCapitalShipHP keeps the unscaled
    /// percent.
    /// </summary>
    public void startBattle()
    {
        ElementBoard board = BattleSystem.instance.getElementBoard(Status.TYPE_PLAYER, false);
        float upFactor = board.getElementPower(ElementType.CapitalShipHPUp);
        this.beforeCapitalShipHP = CapitalRepairsSystem.getCapitalHealthPercent(ShipSelectable.SELECTED_CAPITAL);
        float hp = CapitalRepairsSystem.getCapitalHealth(ShipSelectable.SELECTED_CAPITAL);
        this.capitalHealth = hp + hp * upFactor;
        hp = CapitalRepairsSystem.getCapitalMaxHealth(ShipSelectable.SELECTED_CAPITAL);
        this.capitalMaxHealth = hp + hp * upFactor;
    }
    /// <summary>
    /// Enemy capitals are skipped. Turrets all self-destruct after 0.5 seconds, while other enemy
    /// structures are staggered at 1.0, 1.5, 2.0 seconds and so on, in the order FindObjectsOfType
    /// returns them.
    /// </summary>
    void addTimedDestructionToRemainingStructures()
    {
        HealthSystem[] healthSystems = FindObjectsOfType(typeof (HealthSystem)) as HealthSystem[];
        float delay = 1.0f;
        for (int i = 0; i < healthSystems.Length; i++)
        {
            Status st = healthSystems[i].gameObject.GetComponent<Status>();
            if (st.alliance != Status.TYPE_ENEMY)
                continue;

            if (st.idType == Status.ID_TYPE_CAPITAL)
            {
                continue;
            }
            else
            {
                if (st.idType == Status.ID_TYPE_TURRET)
                {
                    healthSystems[i].selfDestructDelay(0.5f);
                }
                else
                {
                    healthSystems[i].selfDestructDelay(delay);
                    delay += 0.5f;
                }
            }
        }
    }
    /// <summary>
    /// Waits until a LayoutSystem exists and has built its layout, then records every HealthSystem
    /// object, player and enemy alike, into the three parallel structure lists.
    /// </summary>
    IEnumerator getStructuresAtStart()
    {
        while (LayoutSystem.instance == null || !LayoutSystem.instance.isCreatedLayout)
        {
            yield return 0;
        }
        HealthSystem[] healthSystems = FindObjectsOfType(typeof (HealthSystem)) as HealthSystem[];
        for (int i = 0; i < healthSystems.Length; i++)
        {
            if (healthSystems[i] == null)
                continue;

            this.structuresIDs.Add((int)healthSystems[i].gameObject.GetComponent<Status>().id);
            this.structuresObjectIDs.Add((string)healthSystems[i].gameObject.GetComponent<Status>()._id);
            this.structuresObjects.Add(healthSystems[i].gameObject);
        }
    }

    /// <summary>
    /// Builds a JSON array as text and parses it, with one entry per tracked structure in list
    /// order. A destroyed structure, or any structure after a win, reports 0 health unless it is a
    /// surviving capital. After a loss a surviving structure reports its rounded percent, for
    /// example 37.6 gives 38.
    /// </summary>
    JSONNode getStructureDamages()
    {
        string data = "[";
        for (int i = 0; i < structuresObjects.Count; i++)
        {
            if (0 < i)
            {
                data += ",";
            }
            if (result == WIN || structuresObjects[i] == null)
            {
                if (structuresObjects[i] != null && Status.getIDType(this.structuresIDs[i]) == Status.ID_TYPE_CAPITAL)
                {
                    var healthSystem = structuresObjects[i].GetComponent<HealthSystem>();
                    data += "{_id:" + this.structuresObjectIDs[i] + ", id:" + this.structuresIDs[i] + ", health:" + Mathf.Round(healthSystem.percent) + ", realHealth:" + healthSystem.health + "}";
                    // Capital entries also copy the rounded percent into the alliance table, which
                    // is sent with cavalry data.
                    this.alliance["capitalHP"] = Mathf.Round(healthSystem.percent);
                }
                else
                {
                    data += "{_id:" + this.structuresObjectIDs[i] + ", id:" + this.structuresIDs[i] + ", health:0, realHealth:0}";
                }
            }
            else
            {
                var healthSystem = structuresObjects[i].GetComponent<HealthSystem>();
                data += "{_id:" + this.structuresObjectIDs[i] + ", id:" + this.structuresIDs[i] + ", health:" + Mathf.Round(healthSystem.percent) + ", realHealth:" + healthSystem.health + "}";
                if (Status.getIDType(this.structuresIDs[i])  == Status.ID_TYPE_CAPITAL)
                {
                    this.alliance["capitalHP"] = Mathf.Round(healthSystem.percent);
                }
            }
        }
        data += "]";
        return JSONNode.Parse(data);
    }

    /// <summary>
    /// Returns the localized message for this noise type and progress step, but only while the
    /// player level is at or below that step's limit. Step 6 ignores the level, and anything else
    /// returns null. For example, PARTROL step 2 at level 12 gives MSG_NOISE_01_2, while at level
    /// 20 it gives null.
    /// </summary>
    static string getNoiseMessage(int noiseType, int noiseProgress, int playerLevel)
    {
        if (noiseType == CommonNoiseType.PARTROL)
        {
            switch (noiseProgress)
            {
            case 1:
                if (playerLevel <= 10)
                {
                    return Localizable.parse("MSG_NOISE_01_1");
                }
                break;
            case 2:
                if (playerLevel <= 15)
                {
                    return Localizable.parse("MSG_NOISE_01_2");
                }
                break;
            case 3:
                if (playerLevel <= 25)
                {
                    return Localizable.parse("MSG_NOISE_01_3");
                }
                break;
            case 4:
                if (playerLevel <= 35)
                {
                    return Localizable.parse("MSG_NOISE_01_4");
                }
                break;
            case 5:
                if (playerLevel <= 45)
                {
                    return Localizable.parse("MSG_NOISE_01_5");
                }
                break;
            case 6:
                return Localizable.parse("MSG_NOISE_01_6");
            }
        }
        else if (noiseType == CommonNoiseType.SHOCK)
        {
            switch (noiseProgress)
            {
            case 1:
                if (playerLevel <= 15)
                {
                    return Localizable.parse("MSG_NOISE_02_1");
                }
                break;
            case 2:
                if (playerLevel <= 25)
                {
                    return Localizable.parse("MSG_NOISE_02_2");
                }
                break;
            case 3:
                if (playerLevel <= 35)
                {
                    return Localizable.parse("MSG_NOISE_02_3");
                }
                break;
            case 4:
                if (playerLevel <= 45)
                {
                    return Localizable.parse("MSG_NOISE_02_4");
                }
                break;
            case 5:
                if (playerLevel <= 55)
                {
                    return Localizable.parse("MSG_NOISE_02_5");
                }
                break;
            case 6:
                return Localizable.parse("MSG_NOISE_02_6");
            }
        }
        return null;
    }
}
