/*
 * Drives an enemy capital ship as a timed decision loop. Every few seconds updateDecisionPoint
 * scores the battle into decisionTotalPoint, using the player capital's health, this ship's
 * health, the enemy star command, player drones, player skill use, player retreat and a random
 * roll. choiceActionID then picks an action whose configured min-max band contains that total.
 * Update carries out the chosen action frame by frame, and actionStep and actionMoveUpdateCount
 * restart on each decision. The set* helpers turn an action into a target and waypoint on Movable
 * and AIShipBehaviour, and they record each order as a replay event while recording.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class AIEnemyCapitalBehaviour : MonoBehaviour {
    /// <summary>
    /// Each value is also an id in the settings JSON action list and an index into
    /// decisionActionJSONs and decisionActionIDs, which hold 11 entries for ids 0 to 10.
    /// </summary>
    public enum ActionID : int {
        NON = 0, // 待機
        LAUNCH_OFFENCE_DRONE = 1, // 機雷射出開始
        ONCOMIN = 2, // 攻撃
        REPEAT1 = 3, // 前と同じ行動1
        USE_SKILL = 4, // 特殊スキル
        TURNING = 5,
        REPEAT2 = 6, // 前と同じ行動2
        GUARD_TURRET = 7,
        BACK = 8, // 撤退
        LAUNCH_DEFENCE_DRONE = 9,
        ESCAPE = 10 // 逃亡
    }

    /// <summary>
    /// A seeded pseudo-random source kept per instance, so point rolls and action picks each draw
    /// from their own sequence, apart from UnityEngine.Random.
    /// </summary>
    public class AIRandom {
        public const uint RANDOM_MAX_VALUE = 0x00007fff;
        public uint randomSeed;

        public AIRandom() {
        }

        public float Range(float min, float max) {
            // Takes bits 16 to 30 of the seed before advancing it, so r lies in 0..0x7fff and the
            // float result spans min to max inclusive.
            uint r = (randomSeed >> 16) & RANDOM_MAX_VALUE;
            randomSeed = ((randomSeed * 1103515245) + 12345); // アルゴリズムを書き換えると再探索再構成を行う必要有り

            return min + (max - min) * (r / (float)RANDOM_MAX_VALUE);
        }

        /// <summary>
        /// Floors the float draw and clamps it into min..max-1, because the float overload can
        /// return max itself; for example, Range(0, 3) with r at 0x7fff gives 3.0, which clamps to
        /// 2.
        /// </summary>
        public int Range(int min, int max) {
            return Mathf.Clamp(Mathf.FloorToInt(Range(min, (float)(max))), min, max - 1);
        }
    }

    public SkillCharge skill;
    public AIShipBehaviour shipBehaviour;
    public ShipTiltTurnable shipTiltTurnable;
    public Status status;
    public Movable movable;
    public Weapon weapon;

    // 機雷数
    private int droneAmount = 0;
    // 機雷コスト
    private int actionDroneCost = 0;
    // 射出機雷数
    private int actionDroneAmount = 0;
    // 現在の射出機雷数
    private int actionDroneCount = 0;
    // 射出の間隔時間カウント
    private float actionDroneTimeCount = 0.0f;
    // 守る対象(タレット)
    private GameObject guardTurret = null;

    // 更新時間のカウント
    private float time = 0.0f;

    // プレイヤーの母艦
    GameObject playerCapital;

    // プレイヤーがスキルを使ってきたかどうか
    private bool isPlayerSkillUsed = false;


    /// <summary>
    /// Sum of decisionPoints from the last updateDecisionPoint; choiceActionID compares it with
    /// each action's min and max.
    /// </summary>
    [SerializeField]
    private int decisionTotalPoint;
    
    /// <summary>
    /// The action drawn on the last decision, which may be REPEAT1 or REPEAT2; actionID takes it
    /// only when it is not a repeat.
    /// </summary>
    [SerializeField]
    private ActionID decisionActionID;
    /// <summary>
    /// The action Update is executing now.
    /// </summary>
    [SerializeField]
    private ActionID actionID;

    /// <summary>
    /// Progress inside the current action, where 0 means not started. One-shot actions move it to 1
    /// so they run once per decision, and drone launches use 1 while launching and 2 when done.
    /// </summary>
    private int actionStep = 0;
    /// <summary>
    /// Countdown to the next waypoint refresh for moving actions. choiceActionID sets it to 0, so
    /// the first frame of a new action issues a move, and after that it refreshes every 2 seconds.
    /// </summary>
    private float actionMoveUpdateCount = 0.0f;

    // 火力のある機雷
    private int offenceDroneID = 10;
    // 防御のある機雷
    private int defenceDroneID = 10;
    // 射出する機雷
    private int actionDroneID = 10;

    public int interval0 = 5;
    /// <summary>
    /// Seconds between decisions. Start sets 1 so the first decision comes quickly, and Update sets
    /// 5 after each decision.
    /// </summary>
    public int interval1 = 5;
    public int interval2 = 5;


    // 情報表示用(決定ポイント)
    private JSONNode[] decisionJSONs = new JSONNode[8];
    /// <summary>
    /// Feeds only the random decision point 7.
    /// </summary>
    private AIRandom pointRandom = new AIRandom();

    /// <summary>
    /// Points per factor. updateDecisionPoint fills indexes 1 to 7, and index 0 stays 0.
    /// </summary>
    [SerializeField]
    private int[] decisionPoints = new int[8];


    // 行動
    private AIRandom actionRandom = new AIRandom();

    // 情報表示用(行動を決める判定)
    private JSONNode[] decisionActionJSONs = new JSONNode[11];

    // 情報表示用(選択されているディシジョンで判定したアクションリスト)
    [SerializeField]
    private ActionID[] decisionActionIDs = new ActionID[11];


    /// <summary>
    /// Base drone count per capital level, indexed by the level clamped to 0..20: level 0 gives 0,
    /// levels 1-3 give 1, and so on up to 7 at levels 19 and 20.
    /// </summary>
    private static int[] dorneAmountTable = new int[21] {
        0,
        1, 1, 1,
        2, 2, 2,
        3, 3, 3,
        4, 4, 4,
        5, 5, 5,
        6, 6, 6,
        7, 7
    };

    /// <summary>
    /// Seeds both AIRandom sources from UnityEngine.Random and disables AIShipBehaviour so this
    /// component does the steering, then checks the required components. A missing component, or an
    /// alliance other than enemy, logs and returns before droneAmount and the skill are set up.
    /// </summary>
    void Start () {
        pointRandom.randomSeed = (uint)(UnityEngine.Random.value * uint.MaxValue);
        actionRandom.randomSeed = (uint)(UnityEngine.Random.value * uint.MaxValue);

        shipBehaviour = gameObject.GetComponent<AIShipBehaviour>();
        shipBehaviour.enabled = false;

        shipTiltTurnable = gameObject.GetComponent<ShipTiltTurnable>();
        if (shipTiltTurnable == null) {
            UnityEngine.Debug.Log("ShipTiltTurnable is missing!");
            return;
        }

        status = gameObject.GetComponent<Status>();
        if (status == null) {
            UnityEngine.Debug.Log("Status is missing!");
            return;
        }
        if (status.alliance != Status.TYPE_ENEMY) {
            UnityEngine.Debug.Log("Cannot talk down player ship!");
            return;
        }

        movable = gameObject.GetComponent<Movable>();
        if (movable == null) {
            UnityEngine.Debug.Log("Movable is missing!");
            return;
        }

        weapon = gameObject.GetComponent<Weapon>();
        if (weapon == null) {
            UnityEngine.Debug.Log("Weapon is missing!");
            return;
        }

        // The drone pool starts at the hull's maxDrones, and each launch subtracts one drone's
        // cost from it.
        droneAmount = (int)status.maxDrones;

        // Chooses the skill component by hull type. For ID_CAPITAL_1 it depends on the skills entry of
        // its structure level. An unknown hull gets no skill, and USE_SKILL then does nothing.
        switch((int)status.id) {
            case Status.ID_CAPITAL_1: {
                    StructureLevel structureLevel = StructureMap.getLevel((int)status.id, (int)status.level);
                    switch((int)structureLevel.skills) {
                        case Status.ID_SKILL_1:
                            skill = gameObject.AddComponent<OneShot>();
                            break;
                        case Status.ID_SKILL_3:
                            skill = gameObject.AddComponent<StunShot>();
                            break;
                        case Status.ID_SKILL_4:
                            skill = gameObject.AddComponent<FiveShot>();
                            break;
                        default:
                            skill = gameObject.AddComponent<StunShot>();
                            break;
                    }
                }
                break;
            case Status.ID_CAPITAL_2:
                skill = gameObject.AddComponent<OneShot>();
                break;
            case Status.ID_CAPITAL_3:
                skill = gameObject.AddComponent<StunShot>();
                break;
            case Status.ID_CAPITAL_4:
                skill = gameObject.AddComponent<FiveShot>();
                break;
        }

        interval1 = 1;
    }

    /// <summary>
    /// Each frame, stops AIShipBehaviour from choosing its own targets and lets the ship
    /// tilt-rotate. Nothing else runs until the battle's player capital exists; after that the
    /// decision timer runs and the current action is stepped.
    /// </summary>
    void Update() {
        shipBehaviour.autoTargeting = false;
        shipTiltTurnable.shouldRotate = true;

        if (playerCapital == null) {
            playerCapital = SceneSystem.WORLD.GetComponent<BattleSystem>().playerCapital;
            if (playerCapital == null) {
                return;
            }
        }

        time += Time.deltaTime;
        // The timer resets to 0 rather than subtracting interval1, so a long frame cannot trigger
        // extra decisions.
        if (time >= interval1) {
            time = 0.0f;
            updateDecisionPoint();
            choiceActionID();
            interval1 = 5;
        }

        switch(actionID) {
            // 機雷射出開始
            case ActionID.LAUNCH_OFFENCE_DRONE:
                // Step 0 prepares the launch: the drone type, the cost per drone from getDroneCost
                // and the count from calcDroneAmount.
                if (actionStep == 0) {
                    actionDroneID = offenceDroneID;
                    actionDroneCost = getDroneCost(offenceDroneID);
                    actionDroneAmount = calcDroneAmount((int)status.id, (int)status.level, offenceDroneID);
                    actionDroneCount = 0;
                    actionDroneTimeCount = 0.0f;
                    actionStep++;
                } else
                if (actionStep == 1) {
                    actionDroneTimeCount += Time.deltaTime;

                    // Drone n, counting from 0, may launch once 0.3*n seconds have passed, so the
                    // first goes at once and the third at 0.6 s; the loop lets one long frame
                    // launch several. The loop also stops when the pool can't pay the cost, which
                    // leaves actionStep at 1 until the next decision resets it.
                    while (actionDroneCount < actionDroneAmount && actionDroneCost <= droneAmount) {
                        if (actionDroneTimeCount < 0.3f * actionDroneCount) {
                            break;
                        } else {
                            droneAmount -= actionDroneCost;
                            actionDroneCount++;

                            // In replay PLAYER mode the count and the pool still advance, but no
                            // drone is dropped here. Outside RECORDER mode each drop gets a fresh
                            // unique id; in RECORDER mode it gets an empty one.
                            if(ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                                DroneCarriable dc = GetComponent<DroneCarriable>();
                                dc.droneID = actionDroneID;
                                dc.uniqueID = (int)ReplaySystem.mode != (int)ReplaySystem.Mode.RECORDER ? ReplaySystem.generateUniqueID() : string.Empty;
                                dc.dropDrones();
                                if(ReplaySystem.isRecordingEvents()) {
                                    ReplaySystem.recordDropDronesEvent((string)GetComponent<Status>().uniqueID, dc.droneID, dc.uniqueID);
                                }
                            }
                        }
                    }

                    // Step 2 means the launch is finished, and the action idles until the next
                    // decision.
                    if(actionDroneAmount == actionDroneCount) {
                        actionStep++;
                    }
                }

                break;
            // 攻撃
            case ActionID.ONCOMIN:
                // Moves again to a free firing position around the player capital every 2 seconds.
                actionMoveUpdateCount -= Time.deltaTime;
                if (actionMoveUpdateCount <= 0.0f) {
                    actionMoveUpdateCount = 2.0f;
                    setOncoming();
                }
                break;
            // スキル使用
            case ActionID.USE_SKILL:
                // Fires the skill once per decision; a hull with no skill only advances the step.
                if (actionStep == 0) {
                    if(skill != null) {
                        skill.use();
                    }
                    actionStep++;
                }
                break;
            // なにもしない(旋回する)
            case ActionID.TURNING:
                // Each refresh rotates the waypoint another 45 degrees, so the ship circles in
                // steps.
                actionMoveUpdateCount -= Time.deltaTime;
                if (actionMoveUpdateCount <= 0.0f) {
                    actionMoveUpdateCount = 2.0f;
                    setTurning();
                }
                break;
            case ActionID.GUARD_TURRET:
                // Guard and back orders are issued once per decision.
                if (actionStep == 0) {
                    setGuardTurret();
                    actionStep++;
                }
                break;
            case ActionID.BACK:
                if (actionStep == 0) {
                    setBack();
                    actionStep++;
                }
                break;
            // Same launch sequence as LAUNCH_OFFENCE_DRONE, using the defence drone type.
            case ActionID.LAUNCH_DEFENCE_DRONE:
                if (actionStep == 0) {
                    actionDroneID = defenceDroneID;
                    actionDroneCost = getDroneCost(defenceDroneID);
                    actionDroneAmount = calcDroneAmount((int)status.id, (int)status.level, defenceDroneID);
                    actionDroneCount = 0;
                    actionDroneTimeCount = 0.0f;
                    actionStep++;
                }
                else
                if (actionStep == 1) {
                    actionDroneTimeCount += Time.deltaTime;

                    while (actionDroneCount < actionDroneAmount && actionDroneCost <= droneAmount) {
                        if (actionDroneTimeCount < 0.3f * actionDroneCount) {
                            break;
                        } else {
                            droneAmount -= actionDroneCost;
                            actionDroneCount++;
                            
                            if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                                DroneCarriable dc = GetComponent<DroneCarriable>();
                                dc.droneID = actionDroneID;
                                dc.uniqueID = (int)ReplaySystem.mode != (int)ReplaySystem.Mode.RECORDER ? ReplaySystem.generateUniqueID() : string.Empty;
                                dc.dropDrones();
                                if (ReplaySystem.isRecordingEvents()) {
                                    ReplaySystem.recordDropDronesEvent((string)GetComponent<Status>().uniqueID, dc.droneID, dc.uniqueID);
                                }
                            }
                        }
                    }

                    if (actionDroneAmount == actionDroneCount) {
                        actionStep++;
                    }
                }

                break;
            // Same 2-second refresh as ONCOMIN, each time setting a waypoint away from the player
            // capital.
            case ActionID.ESCAPE:
                actionMoveUpdateCount -= Time.deltaTime;
                if (actionMoveUpdateCount <= 0.0f) {
                    actionMoveUpdateCount = 2.0f;
                    setEscape();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Maps curValue linearly from minValue..maxValue onto the points. Rate 0 always gives minPoint
    /// and rate 1 gives maxPoint, whichever of the two is larger. Lerping to maxPoint+1 and
    /// truncating makes equal integer bands: with min 0 and max 10, rate 0.5 gives 5.5, so 5, and
    /// rate 1 gives 11, clamped to 10. When minPoint is larger, the same bands are built from the
    /// other end. A minValue above maxValue inverts the input, which the boolean factors use.
    /// </summary>
    static int calcDecisionPoint(float curValue, float minValue, float maxValue, float minPoint, float maxPoint) {
        float rate = 0.0f;

        rate = Mathf.Clamp01((curValue - minValue) / (maxValue - minValue));

        if (minPoint <= maxPoint) {
            return (int)Mathf.Clamp(Mathf.Lerp(minPoint, maxPoint + 1.0f, rate), minPoint, maxPoint);
        } else {
            return (int)Mathf.Clamp(Mathf.Lerp(maxPoint, minPoint + 1.0f, 1.0f - rate), maxPoint, minPoint);
        }
    }

    /// <summary>
    /// Sets a flag that the next updateDecisionPoint scores and then clears, so one skill use
    /// counts for a single decision.
    /// </summary>
    public void activePlayerSkillUsed() {
        isPlayerSkillUsed = true;
    }

    // 決定ポイント更新
    private void updateDecisionPoint() {

        // JSONでデータを作っている
        JSONNode tmp = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["tmp"];

        // Settings are read again on every decision. Only entries with id 1 to 7 are kept; id 0
        // and ids past the array are dropped.
        JSONNode enemyAI = tmp["enemyAI"];
        JSONNode decision = enemyAI["decision"];

        for (int i = 0; i < decision.Count; i++) {
            JSONNode js = decision.AsArray[i];
            int index = js["id"].AsInt;

            if (0 < index && index < decisionJSONs.Length) {
                decisionJSONs[index] = js;
            }
        }

        // Points are cleared first, so an early return below leaves a total of 0.
        decisionTotalPoint = 0;

        for (int i = 0; i < decisionPoints.Length; i++) {
            decisionPoints[i] = 0;
        }

        if (playerCapital == null) {
            return;
        }
        HealthSystem hs = playerCapital.GetComponent<HealthSystem>();
        if (hs == null) {
            return;
        }
        float curHealth = hs.health;
        float minHealth = 0.0f;
        float maxHealth = hs.maxHealth;

        // Factor 1 is the player capital's health from 0 to max, and full health yields the
        // entry's max point.
        float minPoint = decisionJSONs[1]["min"].AsInt;
        float maxPoint = decisionJSONs[1]["max"].AsInt;

        decisionPoints[1] = calcDecisionPoint(curHealth, minHealth, maxHealth, minPoint, maxPoint);


        // Factor 2 is this ship's own health.
        hs = GetComponent<HealthSystem>();
        if (hs == null) {
            return;
        }
        curHealth = hs.health;
        minHealth = 0.0f;
        maxHealth = hs.maxHealth;

        minPoint = decisionJSONs[2]["min"].AsInt;
        maxPoint = decisionJSONs[2]["max"].AsInt;

        decisionPoints[2] = calcDecisionPoint(curHealth, minHealth, maxHealth, minPoint, maxPoint);


        GameObject enemyStarCommand = SceneSystem.WORLD.GetComponent<BattleSystem>().enemyStarCommand;
        if (enemyStarCommand != null) {
            hs = enemyStarCommand.GetComponent<HealthSystem>();
        } else {
            hs = null;
        }
        // Without a star command or its HealthSystem, 1 of 1 counts as full health.
        curHealth = hs != null ? hs.health : 1;
        minHealth = 0.0f;
        maxHealth = hs != null ? hs.maxHealth : 1;

        minPoint = decisionJSONs[3]["min"].AsInt;
        maxPoint = decisionJSONs[3]["max"].AsInt;

        decisionPoints[3] = calcDecisionPoint(curHealth, minHealth, maxHealth, minPoint, maxPoint);


        // Factor 4 is the sum of droneSize over the player's drones, scaled over 0..10; totals
        // above 10 score as 10.
        List<GameObject> playerDrones = SceneSystem.WORLD.GetComponent<BattleSystem>().playerDrones;

        int droneSize = 0;
        for (int i = 0; i < playerDrones.Count; i++) {
            droneSize += (int)playerDrones[i].GetComponent<Status>().droneSize;
        }

        curHealth = droneSize;
        minHealth = 0.0f;
        maxHealth = 10.0f;

        minPoint = decisionJSONs[4]["min"].AsInt;
        maxPoint = decisionJSONs[4]["max"].AsInt;

        decisionPoints[4] = calcDecisionPoint(curHealth, minHealth, maxHealth, minPoint, maxPoint);


        // Factors 5 and 6 use an inverted 1..0 range: true gives rate 0 and the entry's min point,
        // and false gives rate 1 and its max point.
        curHealth = isPlayerSkillUsed ? 1 : 0;
        minHealth = 1.0f;
        maxHealth = 0.0f;

        minPoint = decisionJSONs[5]["min"].AsInt;
        maxPoint = decisionJSONs[5]["max"].AsInt;

        decisionPoints[5] = calcDecisionPoint(curHealth, minHealth, maxHealth, minPoint, maxPoint);

        curHealth = SceneSystem.WORLD.GetComponent<BattleSystem>().isPlayerRetreating ? 1 : 0;
        minHealth = 1.0f;
        maxHealth = 0.0f;

        minPoint = decisionJSONs[6]["min"].AsInt;
        maxPoint = decisionJSONs[6]["max"].AsInt;

        decisionPoints[6] = calcDecisionPoint(curHealth, minHealth, maxHealth, minPoint, maxPoint);


        // Factor 7 adds a random point between the entry's min and max, drawn from pointRandom.
        curHealth = pointRandom.Range(0.0f, 1.0f);
        minHealth = 0.0f;
        maxHealth = 1.0f;

        minPoint = decisionJSONs[7]["min"].AsInt;
        maxPoint = decisionJSONs[7]["max"].AsInt;

        decisionPoints[7] = calcDecisionPoint(curHealth, minHealth, maxHealth, minPoint, maxPoint);

        for (int i = 0; i < decisionPoints.Length; i++) {
            decisionTotalPoint += decisionPoints[i];
        }

        isPlayerSkillUsed = false;
    }

    /// <summary>
    /// Returns true when an action must be left out of the draw. A drone launch needs the pool to
    /// cover one drone's cost, guarding needs some turret to exist, and USE_SKILL is excluded while
    /// it is the current action. REPEAT1 and REPEAT2 are not in the switch and fall through to
    /// false; choiceActionID checks them against the current action instead.
    /// </summary>
    private bool isNotSelectAction(ActionID id) {
        switch (id) {
            // 待機は選択できない
            case ActionID.NON:
                return true;
            // 機雷を射出するのは資源が足りていないと出来ない
            case ActionID.LAUNCH_OFFENCE_DRONE:
                if (droneAmount < getDroneCost(offenceDroneID)) {
                    return true;
                }
                break;
            // 攻撃はいつでも選択できる
            case ActionID.ONCOMIN:
                break;
            // スキルは使用中には選択できない
            case ActionID.USE_SKILL:
                if (actionID == ActionID.USE_SKILL) {
                    return true;
                }
                break;
            case ActionID.TURNING:
                break;
            case ActionID.GUARD_TURRET:
                if(existTurret() == false) {
                    return true;
                }
                break;
            // 撤退はいつでも選択できる
            case ActionID.BACK:
                break;
            // 機雷を射出するのは資源が足りていないと出来ない
            case ActionID.LAUNCH_DEFENCE_DRONE:
                if (droneAmount < getDroneCost(defenceDroneID)) {
                    return true;
                }
                break;
            // 逃亡はいつでも選択できる
            case ActionID.ESCAPE:
                break;
        }

        return false;
    }

    /// <summary>
    /// Builds the list of eligible actions whose min..max band contains decisionTotalPoint and
    /// draws one with actionRandom. Drone types are chosen again first, so a launch that starts
    /// afterwards uses the new types.
    /// </summary>
    private bool choiceActionID() {
        // JSONでデータを作っている
        JSONNode tmp = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["tmp"];

        JSONNode enemyAI = tmp["enemyAI"];
        JSONNode action = enemyAI["action"];
        
        // Action entries are stored by their id field, which indexes decisionActionJSONs.
        for (int i = 0; i < action.Count; i++) {
            JSONNode js = action.AsArray[i];
            int index = js["id"].AsInt;

            decisionActionJSONs[index] = js;
        }

        offenceDroneID = choiceOffenceDroneID((int)status.id);
        defenceDroneID = choiceDefenceDroneID();

        // まずはアクションを何もいれない
        for (int i = 0; i < decisionActionIDs.Length; i++) {
            decisionActionIDs[i] = ActionID.NON;
        }

        // cnt counts the candidates packed at the front of decisionActionIDs, so the draw picks
        // evenly among slots 0..cnt-1.
        int cnt = 0;
        for (int i = 0; i < decisionActionIDs.Length; i++) {
            if(decisionActionJSONs[i] == null) {
                continue;
            }
            if(isNotSelectAction((ActionID)i)) {
                continue;
            }
            // A repeat is eligible only if the current action would itself be eligible now; for
            // example, while USE_SKILL runs, both USE_SKILL and the repeats are skipped.
            if(i == (int)ActionID.REPEAT1 || i == (int)ActionID.REPEAT2) {
                if(isNotSelectAction(actionID)) {
                    continue;
                }
            }

            int min = decisionActionJSONs[i]["min"].AsInt;
            int max = decisionActionJSONs[i]["max"].AsInt;
            if(min <= decisionTotalPoint && decisionTotalPoint <= max) {
                decisionActionIDs[cnt] = (ActionID)i;
                cnt++;
            }
        }

        if(0 < cnt) {
            decisionActionID = decisionActionIDs[actionRandom.Range(0, cnt)];
        } else {
            // With no candidate, the choice falls back on health; a missing star command or
            // HealthSystem counts as 100 percent.
            GameObject enemyStarCommand = SceneSystem.WORLD.GetComponent<BattleSystem>().enemyStarCommand;
            HealthSystem starCommandHealthSystem = enemyStarCommand != null ? enemyStarCommand.GetComponent<HealthSystem>() : null;
            float healthPercent = starCommandHealthSystem != null ? starCommandHealthSystem.percent : 100;

            // 敵母艦が20未満
            if (healthPercent < 20.0f) {
                decisionActionID = ActionID.ONCOMIN;
            }
            else {
                // 自身の艦が50より多いならば攻める
                if (50.0f < GetComponent<HealthSystem>().percent) {
                    decisionActionID = ActionID.ONCOMIN;
                }
                // それ以外は旋回しつつ
                else {
                    decisionActionID = ActionID.TURNING;
                }
            }
        }

        // ActionID.REPEAT1かActionID.REPEAT2ならば前と同じ行動
        if(decisionActionID != ActionID.REPEAT1 && decisionActionID != ActionID.REPEAT2) {
            actionID = decisionActionID;
        }

        // actionStep and the move countdown restart even on a repeat, so a repeated launch
        // recomputes its amount and a repeated move acts on the next frame.
        actionStep = 0;

        actionMoveUpdateCount = 0.0f;

        return true;
    }

    // 火力のある機雷タイプのID
    public static int choiceOffenceDroneID(int capitalID) {
        // Picks between two drone ids per hull with a 50/50 UnityEngine.Random draw rather than
        // the seeded AIRandom; any other capital id gives -1.
        switch (capitalID) {
            // 最初の星の艦
            case Status.ID_CAPITAL_1:
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    return Status.ID_DRONE_1;
                } else {
                    return Status.ID_DRONE_2;
                }
            // 敵艦三隻のうちの一隻
            case Status.ID_CAPITAL_2:
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    return Status.ID_DRONE_1;
                } else {
                    return Status.ID_DRONE_2;
                }
            // 敵艦三隻のうちの一隻
            case Status.ID_CAPITAL_3:
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    return Status.ID_DRONE_1;
                }
                else {
                    return Status.ID_DRONE_2;
                }
            // 敵艦三隻のうちの一隻
            case Status.ID_CAPITAL_4:
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    return Status.ID_DRONE_1;
                }
                else {
                    return Status.ID_DRONE_3;
                }
            default:
                return -1;
        }
    }

    // 防御のある機雷タイプのID
    private int choiceDefenceDroneID() {
        // Every known hull gets the same defence drone; other ids give -1.
        switch ((int)status.id) {
            // 最初の星の艦
            case Status.ID_CAPITAL_1:
                return Status.ID_DRONE_7;
            // 敵艦三隻のうちの一隻
            case Status.ID_CAPITAL_2:
                return Status.ID_DRONE_7;
            // 敵艦三隻のうちの一隻
            case Status.ID_CAPITAL_3:
                return Status.ID_DRONE_7;
            // 敵艦三隻のうちの一隻
            case Status.ID_CAPITAL_4:
                return Status.ID_DRONE_7;
            default:
                return -1;
        }
    }

    /// <summary>
    /// The cost of one drone comes from the structure layout data: the drone's entry in the chosen
    /// layout gives its level, and that level's maxDrones is the cost. A drone absent from the
    /// layout, or at level 0 or less, costs 1.
    /// </summary>
    private int getDroneCost(int id) {
        // JSONでデータを作っている
        int structureMapGroup = 1;

        // Selects the dataList index for the layout from the alliance, the isAliment flag and, for
        // the player, replay or visit mode; any other alliance keeps index 1.
        if(status.alliance == Status.TYPE_PLAYER) {
            if (status.isAliment == false) {
                if (SceneSystem.isReplay) {
                    structureMapGroup = 15;
                } else if (SceneSystem.isVisit) {
                    structureMapGroup = 2;
                } else {
                    structureMapGroup = 1;
                }
            } else {
                structureMapGroup = 20;
            }
        } else if(status.alliance == Status.TYPE_ENEMY) {
            if (status.isAliment == false) {
                structureMapGroup = 2;
            } else {
                structureMapGroup = 3;
            }
        }


        int level = 0;
        // The first layout entry with a matching id wins.
        for (int i = 0; i < SceneSystem.DATA.dataList[structureMapGroup][0]["layout"].Count; i++) {
            if(SceneSystem.DATA.dataList[structureMapGroup][0]["layout"][i]["id"].AsInt == id) {
                level = SceneSystem.DATA.dataList[structureMapGroup][0]["layout"][i]["level"].AsInt;
                break;
            }
        }

        if(level <= 0) {
            return 1;
        }

        StructureLevel structureLevel = StructureMap.getLevel(id, level);

        return (int)structureLevel.maxDrones;
    }

    /// <summary>
    /// With type 0 the random change is 0 or +1; otherwise it is -1, 0 or +1. ID_CAPITAL_4 adds 4. Small
    /// drones are then divided down, for example (3+4)/4 = 1 for ID_DRONE_7. The result is never
    /// below 1.
    /// </summary>
    public static int calcDroneAmount(int capitalID, int capitalLevel, int droneID, int type = 1) {
        // Levels outside 0..20 are clamped to the table ends, so level 25 reads 7. Example: level
        // 7 reads 3, a roll of -1 gives 2, ID_CAPITAL_4 makes 6, and ID_DRONE_3 divides that to 2.
        int skin = Mathf.Clamp(capitalLevel, 0, dorneAmountTable.Length - 1);
        int amount = dorneAmountTable[skin];

        if(type == 0) {
            amount += UnityEngine.Random.Range(0, 2);
        } else {
            amount += UnityEngine.Random.Range(-1, 2);
        }

        if(capitalID == Status.ID_CAPITAL_4) {
            amount += 4;
        }

        // ドローンが小さい場合は生産数を下げる
        if (droneID == Status.ID_DRONE_7) {
            amount /= 4;
        } else if (droneID == Status.ID_DRONE_3) {
            amount /= 3;
        }

        if (amount < 1) {
            amount = 1;
        }

        return amount;
    }

    /// <summary>
    /// Targets the player capital and moves to the nearest free firing position around it, ordering
    /// nothing in replay PLAYER mode. setTarget and its event happen only when the target changes,
    /// so the 2-second refresh records no duplicates. A result of -1 from getClosestFiringPosition
    /// sets no waypoint.
    /// </summary>
    private void setOncoming() {
        if (playerCapital == null) {
            return;
        }

        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
            if (shipBehaviour.target != playerCapital) {
                shipBehaviour.setTarget(playerCapital);

                if (ReplaySystem.isRecordingEvents()) {
                    string uniqueID = shipBehaviour.target != null ? shipBehaviour.target.GetComponent<Status>().uniqueID.value : string.Empty;
                    ReplaySystem.recordSetTargetEvent((string)status.uniqueID, uniqueID);
                }
            }

            // 空いている射撃位置を探す
            TargetGrid tg = SceneSystem.WORLD.GetComponent<TargetGrid>();
            int pos = movable.getClosestFiringPosition(playerCapital);
            if (pos != -1) {
                movable.reservePosition(pos);
                Vector3 p = tg.getPosition(pos);
                movable.setWaypoint(p, playerCapital);

                if (ReplaySystem.isRecordingEvents()) {
                    string uniqueID = (string)playerCapital.GetComponent<Status>().uniqueID;
                    ReplaySystem.recordSetWaypointEvent((string)status.uniqueID, p.x, p.z, uniqueID);
                }
            }
        }
    }

    /// <summary>
    /// Keeps a waypoint inside the playable area: a square of ±25 or ±50 in the two special modes,
    /// otherwise a circle around the origin with a radius of half the base area size. For a size of
    /// 100, (80, 0, 0) becomes (50, 0, 0). Callers zero y first, so the circle test measures only
    /// horizontal distance.
    /// </summary>
    private Vector3 clampBaseArea(Vector3 p) {
        if (SceneSystem.isNoise) {
            p.x = Mathf.Clamp(p.x, -25.0f, 25.0f);
            p.z = Mathf.Clamp(p.z, -25.0f, 25.0f);
        } else if (SceneSystem.isTitanAssault) {
            p.x = Mathf.Clamp(p.x, -50.0f, 50.0f);
            p.z = Mathf.Clamp(p.z, -50.0f, 50.0f);
        } else {
            // 探索可能範囲内か
            float baseAreaSize = SceneSystem.DATA.getBaseAreaSize(1);
            if (baseAreaSize * 0.5f < p.magnitude) {
                p = p.normalized * (baseAreaSize * 0.5f);
            }
        }
        return p;
    }

    /// <summary>
    /// Circles by rotating this ship's position 45 degrees about the Y axis around a pivot, which
    /// is the origin or the player capital, whichever is nearer. Example: self at (10, 0, 0) and
    /// player at (30, 0, 0) give sLen 10 and pLen 20, so the pivot is the origin and the new
    /// waypoint is about (7.07, 0, -7.07).
    /// </summary>
    private void setTurning() {
        if (playerCapital == null) {
            return;
        }

        Vector3 pos = Vector3.zero;
        // 中心座標から遠い座標を回転
        Vector3 centerPos = Vector3.zero;

        // 自分と
        Vector3 sp = gameObject.transform.localPosition;
        sp.y = 0.0f;
        // プレイヤー母艦の座標
        Vector3 pp = playerCapital.transform.localPosition;
        pp.y = 0.0f;

        // 中心座標から自分の距離
        float sLen = Vector3.Distance(Vector3.zero, sp);
        // プレイヤー母艦から自分の距離
        float pLen = Vector3.Distance(pp, sp);

        // 距離が近い方が中心座標
        if (sLen < pLen) {
            centerPos = Vector3.zero;
        } else {
            centerPos = pp;
        }

        // 中心座標を引く
        sp -= centerPos;
        // 回転させる
        sp = Quaternion.AngleAxis(45.0f, Vector3.up) * sp;
        // 中心座標を足す
        sp += centerPos;
        // 行動エリアの範囲内に収める
        sp = clampBaseArea(sp);

        pos = sp;

        // Y座標は自身の高さ
        pos.y = gameObject.transform.localPosition.y;

        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
            if (shipBehaviour.target != playerCapital) {
                shipBehaviour.setTarget(playerCapital);

                if (ReplaySystem.isRecordingEvents()) {
                    string uniqueID = shipBehaviour.target != null ? shipBehaviour.target.GetComponent<Status>().uniqueID.value : string.Empty;
                    ReplaySystem.recordSetTargetEvent((string)status.uniqueID, uniqueID);
                }
            }

            // This waypoint has no target object, unlike the moves to firing positions.
            movable.setWaypoint(pos, null);

            if (ReplaySystem.isRecordingEvents()) {
                ReplaySystem.recordSetWaypointEvent((string)status.uniqueID, pos.x, pos.z, string.Empty);
            }
        }
    }

    /// <summary>
    /// True if any Status object of turret type exists, whatever its alliance; isNotSelectAction
    /// uses it to gate GUARD_TURRET.
    /// </summary>
    private bool existTurret() {
        List<Status> StatusObjects = new List<Status>(Status.getAllStatusObject());
        foreach (Status status in StatusObjects) {
            if (status.idType == Status.ID_TYPE_TURRET) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks one turret evenly with UnityEngine.Random, or returns null when there are none, in
    /// which case setGuardTurret does nothing.
    /// </summary>
    private GameObject choiceTurret() {
        List<Status> StatusObjects = new List<Status>(Status.getAllStatusObject());
        // タレットの中から選ぶ
        List<Status> tmp = new List<Status>();
        foreach (Status status in StatusObjects) {
            if (status.idType == Status.ID_TYPE_TURRET) {
                tmp.Add(status);
            }
        }
        if(tmp.Count <= 0) {
            return null;
        } else {
            return tmp[UnityEngine.Random.Range(0, tmp.Count)].gameObject;
        }
    }

    /// <summary>
    /// Keeps the player capital as the fire target but moves to the nearest free firing position
    /// around a randomly chosen turret, chosen once per GUARD_TURRET decision.
    /// </summary>
    private void setGuardTurret() {
        guardTurret = choiceTurret();
        if(guardTurret == null) {
            return;
        }

        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
            if (shipBehaviour.target != playerCapital) {
                shipBehaviour.setTarget(playerCapital);

                if (ReplaySystem.isRecordingEvents()) {
                    string uniqueID = shipBehaviour.target != null ? shipBehaviour.target.GetComponent<Status>().uniqueID.value : string.Empty;
                    ReplaySystem.recordSetTargetEvent((string)status.uniqueID, uniqueID);
                }
            }

            // 空いている射撃位置を探す
            TargetGrid tg = SceneSystem.WORLD.GetComponent<TargetGrid>();
            int pos = movable.getClosestFiringPosition(guardTurret);
            if (pos != -1) {
                movable.reservePosition(pos);
                Vector3 p = tg.getPosition(pos);
                movable.setWaypoint(p, guardTurret);

                if (ReplaySystem.isRecordingEvents()) {
                    string uniqueID = (string)guardTurret.GetComponent<Status>().uniqueID;
                    ReplaySystem.recordSetWaypointEvent((string)status.uniqueID, p.x, p.z, uniqueID);
                }
            }
        }
    }

    /// <summary>
    /// Sets a waypoint 100 units straight away from the player capital, clamped to the base area.
    /// If both ships share a horizontal position, Vector3.Normalize returns zero and the waypoint
    /// stays at the current spot.
    /// </summary>
    private void setBack() {
        if (playerCapital == null) {
            return;
        }

        Vector3 pos = Vector3.zero;

        // 自分と
        Vector3 sp = gameObject.transform.localPosition;
        sp.y = 0.0f;
        // プレイヤー母艦の座標
        Vector3 pp = playerCapital.transform.localPosition;
        pp.y = 0.0f;

        // 逆方向に進む
        Vector3 dir = Vector3.Normalize(sp - pp);
        sp += dir * 100.0f;

        // 行動エリアの範囲内に収める
        sp = clampBaseArea(sp);

        pos = sp;

        // Y座標は自身の高さ
        pos.y = gameObject.transform.localPosition.y;

        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
            if (shipBehaviour.target != playerCapital) {
                shipBehaviour.setTarget(playerCapital);

                if (ReplaySystem.isRecordingEvents()) {
                    string uniqueID = shipBehaviour.target != null ? shipBehaviour.target.GetComponent<Status>().uniqueID.value : string.Empty;
                    ReplaySystem.recordSetTargetEvent((string)status.uniqueID, uniqueID);
                }
            }

            movable.setWaypoint(pos, null);

            if (ReplaySystem.isRecordingEvents()) {
                ReplaySystem.recordSetWaypointEvent((string)status.uniqueID, pos.x, pos.z, string.Empty);
            }
        }
    }

    /// <summary>
    /// Sets the same waypoint as setBack, but ESCAPE calls it every 2 seconds, so the ship keeps
    /// pulling away as the player approaches until clampBaseArea stops it at the edge.
    /// </summary>
    private void setEscape() {
        if (playerCapital == null) {
            return;
        }

        Vector3 pos = Vector3.zero;

        // 自分と
        Vector3 sp = gameObject.transform.localPosition;
        sp.y = 0.0f;
        // プレイヤー母艦の座標
        Vector3 pp = playerCapital.transform.localPosition;
        pp.y = 0.0f;

        // 逆方向に進む
        Vector3 dir = Vector3.Normalize(sp - pp);
        sp += dir * 100.0f;

        // 行動エリアの範囲内に収める
        sp = clampBaseArea(sp);

        pos = sp;

        // Y座標は自身の高さ
        pos.y = gameObject.transform.localPosition.y;

        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
            if (shipBehaviour.target != playerCapital) {
                shipBehaviour.setTarget(playerCapital);

                if (ReplaySystem.isRecordingEvents()) {
                    string uniqueID = shipBehaviour.target != null ? shipBehaviour.target.GetComponent<Status>().uniqueID.value : string.Empty;
                    ReplaySystem.recordSetTargetEvent((string)status.uniqueID, uniqueID);
                }
            }

            movable.setWaypoint(pos, null);

            if (ReplaySystem.isRecordingEvents()) {
                ReplaySystem.recordSetWaypointEvent((string)status.uniqueID, pos.x, pos.z, string.Empty);
            }
        }
    }
}
