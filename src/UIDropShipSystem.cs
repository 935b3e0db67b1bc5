/*
 * Drives the player's side of the attack phase: the scout-time panel, choosing the capital's
 * warp-in point, and the skill, drone and aliment buttons used once the capital is in play. Start
 * reads unlock data and builds the drone-select grid, where at most three drone IDs are picked and
 * saved to PlayerPrefs. addSkillsAndDronesUI must run before the drop, because it turns those
 * picks into launch buttons and creates the warp-point effect that Update needs before a tap on
 * the base can launch the capital. After the launch sets didDropCapital, Update switches to
 * press-and-hold drone dropping and tracks the capital's health, while replay recording mirrors
 * each action.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Text;

//＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
//  UIDropShipSystem
//＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝
public class UIDropShipSystem : MonoBehaviour
{
    
    /// <summary>
    /// Backing field for the retreating property; setting it directly skips the pan-mode reset that
    /// the property setter does.
    /// </summary>
    public bool _retreating = false;
    public GameObject world;
    public GameObject capital;
    public GameObject dropUIContainer;
    /// <summary>
    /// Seconds the current UI press has been held; Update drops a drone each time it passes 0.3 and
    /// then resets it.
    /// </summary>
    public float time;
    public List<UnityEngine.GameObject> buttons = new List<UnityEngine.GameObject>();
    public GameObject droneSelectUI;
    /// <summary>
    /// Drone IDs picked in the select grid; droneSelectHandler caps additions at three, and the
    /// list is written back to PlayerPrefs as comma-separated text.
    /// </summary>
    private List<int> droneSelectIDs = new List<int>();
    /// <summary>
    /// Becomes true in launchCapital and splits Update between warp-in tap handling and drone
    /// dropping.
    /// </summary>
    private bool didDropCapital = false;
    public UIDropShipParts parts;
    public List<UnityEngine.Vector3> warpPoints = new List<UnityEngine.Vector3>();
    private GameObject warpPointEffect;
    private GameObject commandButton;

    private int unlockedDrones;
    private List<int> skillIds;
    /// <summary>
    /// Skill charges of the player's capital keyed by skill ID, filled by
    /// findCapitalShipAndGetSkills and read by buttonClickHandler.
    /// </summary>
    private Dictionary<int, SkillCharge> skills = new Dictionary<int, SkillCharge>();
    private GameObject capitalModeButton;
    /// <summary>
    /// Maps each skill button created in addSkillsAndDronesUI to its skill ID.
    /// </summary>
    private Dictionary <GameObject, int> skillButtons = new Dictionary<GameObject, int>();
    private BattleResultSystem battleResultSystem;
    private BattleSystem battleSystem;

    private List<GameObject> droneButtons = new List<GameObject>();
    private UISprite capitalHealthBar;
    private HealthSystem capitalHealthSystem;
    /// <summary>
    /// Collider first hit by the current press; a later frame hitting the same collider counts as
    /// holding it.
    /// </summary>
    private GameObject activeButton;
    private bool isHoldingButtonDown = false;
    /// <summary>
    /// Set when more than three drones are unlocked and advanced tutorial 1004 has not run; it
    /// skips restoring saved picks and advances the tutorial once three are chosen.
    /// </summary>
    private bool isAdvanceTutorial = false;

    public bool isAttackRequesting;

    private GameObject alimentButton;
    private Tweener alimentButtonTweener;

    void Awake()
    {
        // The scout panel starts hidden and Start shows it again only outside the tutorial.
        transform.FindChild("Panel (scout)").gameObject.SetActive(false);
        this.parts = this.GetComponent<UIDropShipParts>();
        dropUIContainer = transform.FindChild("GameObject (container)").gameObject;
        capitalHealthBar = transform.FindChild <UISprite>("GameObject (container)/GameObject (health)/Sprite (healthBar)");
        capitalModeButton = transform.FindChild("Button (capitalMode)").gameObject;
        alimentButton = transform.FindChild("GameObject (container)/Button (aliment)").gameObject;
    }

    void Start()
    {
        battleSystem = SceneSystem.WORLD.GetComponent<BattleSystem>();

        // Outside the tutorial the scout panel is shown and the drone count decides whether the
        // drone-selection tutorial step applies.
        if (!SceneSystem.isTutorial)
        {
            transform.FindChild("Panel (scout)").gameObject.SetActive(true);

            UnlockDroneTableData unlockDroneTableData = SceneSystem.DATA.getUnlockDroneTable(0);
            this.unlockedDrones = unlockDroneTableData.getUnlockDroneCount();

            if (unlockedDrones > 3 && !AdvancedTutorialSystem.isExecTutorial(1004))
            {
                this.isAdvanceTutorial = true;
            }

        }else
        {
            // The tutorial offers no capital-mode switch.
            capitalModeButton.SetActive(false);
        }

        dropUIContainer.SetActive(false);
        // Stored repair health is a 0-100 percentage, so 80 gives a bar fill of 0.8.
        capitalHealthBar.fillAmount = CapitalRepairsSystem.getCapitalHealthPercent(ShipSelectable.SELECTED_CAPITAL) / 100f;
        world = SceneSystem.WORLD;
        skillIds = SceneSystem.DATA.getSkillIDs(ShipSelectable.SELECTED_CAPITAL);
        updateCapitalHealthUI();
        unlockDronesAccordingToSCLevel();
        didDropCapital=false;
        // The shared command button starts relabelled as a hidden launch button;
        // addSkillsAndDronesUI renames it back to retreat and shows it.
        commandButton = GameObject.Find("Button (retreat)");
        if(commandButton != null){
            commandButton.transform.FindChild<UILabel>("Label").text="LAUNCH";
            commandButton.name="Button (launch)";
            commandButton.SetActive(false);
        }
        // Fills the scout-time capital panel with its health fraction, the energy of the capital's
        // current level and its skill IDs.
        parts.setScountCapitalShipUI(CapitalRepairsSystem.getCapitalHealthPercent(ShipSelectable.SELECTED_CAPITAL) / 100f, (int)StructureMap.getLevel(ShipSelectable.SELECTED_CAPITAL, SceneSystem.DATA.getCapitalLevel(ShipSelectable.SELECTED_CAPITAL, 0)).energy, ShipSelectable.SELECTED_CAPITAL, skillIds);
    }

    void Update()
    {
        // All input handling here belongs to the attack phase only.
        if (SceneSystem.PHASE != SceneSystem.PHASE_ATTACK_ENEMY)
        {
            return;
        }

        // The capital object exists only after the warp-out, so the lookup repeats each frame
        // until a player capital is found.
        if (this.capital == null && BattleSystem.instance.didWarpOutCapital)
        {
            this.findCapitalShipAndGetSkills();
        }

        updateCapitalHealthUI();

        if (retreating)
        {
            return;
        }

        // After the drop, a button held more than 0.3 seconds drops a drone, and keeping it held
        // repeats the drop roughly every 0.3 seconds because time is reset after each one.
        if (didDropCapital)
        {
            if (Inputs.mouseDown)
            {
                if (Inputs.isTouchingUI)
                {

                    time += Time.deltaTime;

                    for (int i = 0; i < Inputs.downHits2D.Length; i++)
                    {
                        if (Inputs.downHits2D[i].collider == null)
                        {
                            continue;
                        }

                        // The first frame only records which collider was pressed; holding begins
                        // when a later frame hits that same collider.
                        if (activeButton == null)
                        {
                            activeButton = Inputs.downHits2D[i].collider.gameObject;
                        }
                        else if (Inputs.downHits2D[i].collider.gameObject == activeButton)
                        {
                            this.isHoldingButtonDown = true;
                            break;
                        }
                    }

                    // Pressing a different collider, or none, keeps the hold timer at zero.
                    if (!isHoldingButtonDown)
                    {
                        time = 0;
                    }
                    else if (isHoldingButtonDown && time > 0.3f)
                    {
                        dropShip(activeButton.name);
                        time = 0;
                    }
                }
            }

            // Releasing the mouse ends the hold, so the next press starts a fresh 0.3 second wait.
            if (Input.GetMouseButtonUp(0))
            {
                this.isHoldingButtonDown = false;
                time = 0;
                activeButton = null;
            }

            return;
        }

        if (BattleSystem.instance.isPlayerRetreating)
        {
            return;
        }

        // Before the drop, a tap that is not a drag either launches the capital inside the drop
        // zone or, when nothing at all was hit, tells the player to tap inside it.
        if (Input.GetMouseButtonUp(0))
        {
            if (this.isTouchingBase() && !Inputs.didMove)
            {
                if (PanView.MODE == 0)
                {
                    PanView.MODE = 1;
                }

                // The warp-point effect is created in addSkillsAndDronesUI, so taps before that UI
                // exists are ignored.
                if (warpPointEffect == null)
                {
                    return;
                }

                //リプレイ時にこのメソッドが呼ばれると、イベントが記録されて二重に実行されるので、弾く
                if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER)
                {
                    this.launchCapital();
                }
            }else if(!Inputs.didMove)
            {
                bool isTouchedSomething = false;

                for (int i = 0; i < Inputs.downHits2D.Length; i++)
                {
                    if (Inputs.downHits2D[i].collider != null)
                    {
                        //タッチされているのはボタン
                        isTouchedSomething = true;
                    }

                }

                if (!isTouchedSomething)
                {
                    UISystem.displayAnnouncement(Localizable.parse("MSG_TAP_INSIDE_TO_WARP_IN"));                    
                }
            }
        }else
        {
            // While the mouse is not being released, pan mode 1 is turned back to 0.
            if (PanView.MODE == 1)
            {
                PanView.MODE = 0;
            }
        }
    }

    //***************************************************
    //    button handlers
    //***************************************************
    void buttonClickHandler()
    {
        // Nothing here works before the capital exists; the warp-in hint is shown only while it
        // has not been dropped yet.
        if (capital == null)
        {
            if (!didDropCapital)
            {
                UISystem.displayAnnouncement(Localizable.parse("MSG_WARP_IN_FIRST"));
            }
            return;
        }

        GameObject buttonObject = UIButton.current.gameObject;

        // Drone buttons carry "launch" in their names, so they go through the same path as held
        // presses.
        if (buttonObject.name.Contains("placer") || buttonObject.name.Contains("launch"))
        {
            dropShip(buttonObject.name);
        }

        int skillId = -1;

        if (skillButtons.ContainsKey(buttonObject))
        {
            skillId = skillButtons[buttonObject];
        }

        // A skill is charged to the battle result and replay only when SkillCharge.use succeeds.
        if (skillId != -1)
        {
            SkillCharge sc = skills[skillId];
            if (battleResultSystem == null)
            {
                battleResultSystem = UISystem.instance.GetComponent<BattleResultSystem>();
            }

            if (sc.use())
            {
                battleResultSystem.setUseSkill(sc.id);

                if (ReplaySystem.isRecordingEvents())
                {
                    ReplaySystem.recordUseSkiilEvent(capital.GetComponent<Status>().uniqueID, sc.id);
                }
            }
        }

        // Marks the pressed button active; buttons that are not in the buttons list give index -1
        // and only reset pan mode.
        setButtonActive(buttons.IndexOf(buttonObject));
    }

    /// <summary>
    /// One use per battle: the handler removes itself from the button, stops the pulsing tween,
    /// fills the cooldown sprite and clears the overlay before launching the aliment.
    /// </summary>
    void alimentClickHandler()
    {
        if (alimentButtonTweener != null)
        {
            alimentButtonTweener.Kill(true);
            alimentButtonTweener = null;
        }

        EventDelegate.Remove(this.alimentButton.GetComponent<UIButton>().onClick, this.alimentClickHandler);

        this.alimentButton.transform.FindChild("Sprite (cool)").GetComponent<UISprite>().fillAmount = 1.0f;
        this.alimentButton.transform.FindChild("Sprite (overlay)").GetComponent<UISprite>().alpha = 0f;

        // In replay playback the ID is left empty, since the recorded event supplies the real one.
        string uniqueID = (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) ? ReplaySystem.generateUniqueID() : string.Empty;
        this.battleSystem.launchCapital.launchAliment(uniqueID);

        if (ReplaySystem.isRecordingEvents())
        {
            ReplaySystem.recordLaunchAlimentEvent(uniqueID);
        }
    }

    // ********************************************
    //    dropship handlers
    // ********************************************
    public void dropShip(string buttonName)
    {
        // Drones cannot be dropped while scouting.
        if (SceneSystem.PHASE == SceneSystem.PHASE_SCOUT_ENEMY)
        {
            return;
        }

        int droneID = 0;
        // Button names follow "launch" plus drone ID, so "launch12" gives drone 12.
        if (buttonName.Contains("launch"))
        {
            droneID = int.Parse(buttonName.Replace("launch", string.Empty));

            int droneCost = getDroneCost(droneID);
            // The drop happens only when a capital exists and the antimatter gauge can pay the
            // drone's cost; the button is marked active either way.
            if (this.capital != null && UIAntimatterGage.useMatter(droneCost))
            {
                DroneCarriable capital = this.capital.GetComponent<DroneCarriable>();

                capital.droneID = droneID;
                // A new ID is created for live play and left empty during replay playback, as with
                // the capital launch.
                capital.uniqueID = (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) ? ReplaySystem.generateUniqueID() : string.Empty;

                capital.dropDrones();

                if (ReplaySystem.isRecordingEvents())
                {
                    ReplaySystem.recordDropDronesEvent(capital.GetComponent<Status>().uniqueID, capital.droneID, capital.uniqueID);
                }

                if (battleResultSystem == null)
                {
                    battleResultSystem = UISystem.instance.GetComponent<BattleResultSystem>();
                }

                battleResultSystem.setUseDrone(capital.droneID);
                
            }
            
                // Drone buttons are highlighted at index droneID - 1 of the buttons list; an index
                // outside it is ignored by setButtonActive.
                setButtonActive(droneID - 1);
        }
    }

    //================================================
    //    UIたち
    //================================================

    // ********************************************
    //    generate ui
    // ********************************************
    private void enableDroneSelectUI(int unlockedDroneUpperID)
    {
        droneSelectUI = transform.FindChild("GameObject (droneSelect)").gameObject;

        // The argument is unlockedDrones - 1, so -1 means no drone is unlocked and the grid stays
        // hidden.
        if (unlockedDroneUpperID == -1)
        {
            droneSelectUI.SetActive(false);
            return;
        }

        // The unlock order lists drone IDs; the first unlockedDrones of them get a button each.
        int[] unlockRequiredLevels = SceneSystem.DATA.getUnlockDroneTable(0).getUnlockOrder();

        UIGrid buttonGrid = droneSelectUI.transform.FindChild<UIGrid>("ButtonTable");
        Transform template = buttonGrid.transform.FindChild("Button (launch)");
        UISprite bg = droneSelectUI.transform.FindChild<UISprite>("Sprite (base)");

        // With nothing saved, drones 10, 11 and 12 are selected by default.
        string _temp = PlayerPrefs.GetString("droneSelectIDs", 10 + "," + 11 + "," + 12);

        string[] droneSelectIDsFromPlayerPrefs = _temp.Split(',');

        for (int i = 0; i < this.unlockedDrones; i++)
        {
            Transform tmp = Instantiate(template);
            tmp.FindChild<UILabel>("Label (cost)").text = getDroneCost(unlockRequiredLevels[i]).ToString();
            tmp.FindChild<UISprite>("Sprite (icon)").spriteName = UISystem.iconFromStatusID(unlockRequiredLevels[i]);
            tmp.FindChild <UISprite>("Sprite (active)").enabled = false;
            tmp.parent = template.parent;
            tmp.localScale = Vector3.one;
            EventDelegate.Set(tmp.GetComponent<UIButton>().onClick, droneSelectHandler);
            // The "launch" prefix lets droneSelectHandler and refreshDroneSelectButtonState parse
            // the ID back from the name.
            tmp.name = "launch" + unlockRequiredLevels[i];

            // Saved picks are restored only outside the advanced tutorial; text that does not
            // parse as an integer is skipped.
            if (this.droneSelectIDs.Count <= 3 && !this.isAdvanceTutorial)
            {
                foreach (string id in droneSelectIDsFromPlayerPrefs)
                {
                    int uid;
                    if (!int.TryParse(id, out uid))
                    {
                        continue;
                    }
                    if(uid == unlockRequiredLevels[i] && this.droneSelectIDs.Contains(uid) == false)
                    {
                        this.droneSelectIDs.Add(uid);
                        tmp.FindChild<UISprite>("Sprite (active)").enabled = true;

                        if (unlockedDroneUpperID <= 2)
                        {//解除ドローンが少ないので、はじめからロックしておく
                            tmp.GetComponent<Collider>().enabled = false;
                        }
                    }
                }
            }

            // With three or fewer drones unlocked, every drone is selected and its button collider
            // turned off, so the player cannot deselect it.
            if(this.unlockedDrones <= 3 && !this.droneSelectIDs.Contains(unlockRequiredLevels[i]))
            {
                //3個以下なら欠かさずにセットしておく。
                this.droneSelectIDs.Add(unlockRequiredLevels[i]);
                tmp.FindChild<UISprite>("Sprite (active)").enabled = true;
                tmp.GetComponent<Collider>().enabled = false;
            }

            this.droneButtons.Add(tmp.gameObject);
        }
        
        this.refreshDroneSelectButtonState();
        this.appropriateDroneSelection();

        this.parts.setSelectedDroneCount(droneSelectIDs.Count); 

        // Each button adds 90 pixels to a 30 pixel margin, so four drones give a width of 390.
        bg.width = 30 + 90 * Mathf.Max(this.unlockedDrones, 0);
        // The template was only cloned and is hidden so it is not shown as an extra button.
        template.gameObject.SetActive(false);
        buttonGrid.Reposition();
    }

    //***************************************************
    //    enable selecting drones and skills
    //***************************************************
    public void addSkillsAndDronesUI()
    {
        // Moves the capital-mode button into the battle layout: top 208, bottom 108, right 118,
        // left 18.
        UIWidget widget = capitalModeButton.GetComponent<UIWidget>();
        widget.topAnchor.absolute = 208;
        widget.bottomAnchor.absolute = 108;
        widget.rightAnchor.absolute = 118;
        widget.leftAnchor.absolute = 18;

        transform.FindChild("GameObject (scoutCapitalShipUI)").gameObject.SetActive(false);
        transform.FindChild("Panel (scout)").gameObject.SetActive(false);
        dropUIContainer.SetActive(true);
        foreach (int id in skillIds)
        {
            // Skill buttons show the use cost of level 1 of each skill.
            SkillLevel skillData = SkillMap.getLevel(id, 1);
            Transform button = parts.addSkillButton(id, (int)skillData.useCost);
            EventDelegate.Set(button.gameObject.GetComponent<UIButton>().onClick, buttonClickHandler);
            // Registering with the antimatter gauge ties each button to the matter supply.
            gameObject.GetComponent<UIAntimatterGage>().registerButton(button.gameObject);
            skillButtons.Add(button.gameObject, id);
        }

        this.alimentButton.SetActive(false);
        // The aliment button appears only in normal battles whose layout in dataList[(int)DataSystem.DataType.PlayerAliment] holds an
        // entry with ID type 1; the first such entry is used.
        if(SceneSystem.isBattle && !SceneSystem.isTitanAssault && !SceneSystem.isNoise && !SceneSystem.isTutorial)
        {
            int alimentID = -1;
            if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment] != null)
            {
                SimpleJSON.JSONNode json = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment];
                if(json.Count != 0 && json[0]["layout"] != null)
                {
                    SimpleJSON.JSONNode layout = json[0]["layout"];
                    for(int i = 0; i < layout.Count; i++)
                    {
                        int id = layout[i]["id"].AsInt;
                        if(Status.getIDType(id) == Status.ID_TYPE_CAPITAL)
                        {
                            alimentID = id;
                            break;
                        }
                    }
                }
            }

            if(alimentID != -1)
            {
                this.alimentButton.SetActive(true);
                EventDelegate.Set(this.alimentButton.GetComponent<UIButton>().onClick, this.alimentClickHandler);
                this.alimentButton.transform.FindChild("Sprite (cool)").GetComponent<UISprite>().fillAmount = 0f;
                this.alimentButton.transform.FindChild("Sprite (overlay)").GetComponent<UISprite>().alpha = 0f;

                // Pulses the overlay alpha between 0 and 0.6 every half second, forever, until the
                // aliment is used.
                this.alimentButtonTweener = DOTween.To(delegate(float alpha) {
                    this.alimentButton.transform.FindChild("Sprite (overlay)").GetComponent<UISprite>().alpha = alpha;
                }, 0f, 0.6f, 0.5f).SetEase(Ease.InCubic).SetLoops(-1, LoopType.Yoyo);
            }
        }

        // Builds the selected IDs as comma-separated text, e.g. 10, 11 and 12 give "10,11,12",
        // which enableDroneSelectUI reads back next time.
        string launchIDs = System.String.Empty;
        foreach (int id in droneSelectIDs)
        {
            Transform button = parts.addDroneButton(id, getDroneCost(id));
            EventDelegate.Add(button.gameObject.GetComponent<UIButton>().onClick, buttonClickHandler);
            gameObject.GetComponent<UIAntimatterGage>().registerButton(button.gameObject);
            if (launchIDs == System.String.Empty)
            {
                launchIDs += id.ToString();
                continue;
            }
            else
            {
                launchIDs += ("," + id.ToString()); 
            }
        }

        PlayerPrefs.SetString("droneSelectIDs", launchIDs);
        
        parts.refresh();
        setAllButtonsInactive();

        // The effect is parented to the world at its origin and left hidden; Update needs it to
        // exist before a tap can launch the capital.
        warpPointEffect = (GameObject)Instantiate(Resources.Load("Prefabs/effects/ParticleSystem (dropSystemWaypoint)"));
        warpPointEffect.transform.parent = SceneSystem.WORLD.transform;
        warpPointEffect.transform.localPosition = Vector3.zero;
        warpPointEffect.transform.localScale = Vector3.one;
        warpPointEffect.name = "GameObject (warpPointEffect)";
        warpPointEffect.SetActive(false);

        if (commandButton != null)
        {
            commandButton.transform.FindChild<UILabel>("Label").text="RETREAT";
            commandButton.name="Button (retreat)";
            commandButton.SetActive(true);
        }
    }

    /// <summary>
    /// The health bar updates only after the drop and warp-out; a destroyed capital empties it.
    /// </summary>
    public void updateCapitalHealthUI()
    {
        if (!didDropCapital)
        {
            return;
        }

        if (!battleSystem.didWarpOutCapital)
        {
            return;
        }

        if (this.capital == null && didDropCapital)
        {
            capitalHealthBar.fillAmount = 0;
            return;
        }

        // The first call after the capital appears only caches its HealthSystem, so the bar starts
        // updating on the following call.
        if (capitalHealthSystem == null)
        {
            capitalHealthSystem = capital.GetComponent<HealthSystem>();
        }
        else
        {
            // Health percent is rounded first, so 73.6 becomes 74 and fills 0.74 of the bar.
            capitalHealthBar.fillAmount = Mathf.Round(capitalHealthSystem.percent) / 100;
        }
    }

    //================================================
    //    内部メソッド
    //================================================
    private void launchCapital()
    {
        //リプレイの場合は空文字列でOKでしょう
        string uniqueID = (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) ? ReplaySystem.generateUniqueID() : string.Empty;
        battleSystem.launchCapital.launch(ShipSelectable.SELECTED_CAPITAL, uniqueID);

        setAllButtonsInactive();

        // Only battle scenes have the enemy resource panel to turn off.
        if (SceneSystem.SCENE == SceneSystem.SCENE_BATTLE
           || SceneSystem.SCENE == SceneSystem.SCENE_TUTORIAL_BATTLE)
        {
            EnemyResourceUI panelEnemyResourceUI = UISystem.instance.panelEnemyResourceUI.GetComponent<EnemyResourceUI>();

            if (panelEnemyResourceUI != null)
            {
                panelEnemyResourceUI.disableResourceUI();
            }
            else
            {
                Debug.Log("EnemyResourceUI not found.");
            }
        }

        // From here Update handles drone dropping instead of warp-in taps.
        didDropCapital = true;

        // Strips every object that has a HealthSystem of its hostile marker and drag component,
        // and saves and removes its Selectable, so nothing can be moved or selected after the
        // launch.
        HealthSystem[] systems = FindObjectsOfType(typeof(HealthSystem)) as HealthSystem[];

        Transform obj = null;

        for (int i = 0; i < systems.Length; ++i)
        {
            obj = null;

            //HealthSystemが含有するゲームオブジェクトから、ヘルスバーを見つけます。
            obj = systems[i].gameObject.transform.FindChild("GameObject (hostileStructureMarker)");

            if (obj != null)
            {
                Destroy(obj.gameObject);
            }

            Destroy(systems[i].gameObject.GetComponent<Draggable>());

            Selectable sel = systems[i].gameObject.GetComponent<Selectable>();

            if(sel != null)
            {
                sel.saveAndDestroy();
            }
        }

        // World dragging is removed for the rest of the battle.
        Destroy(SceneSystem.WORLD.GetComponent<DragSystem>());
        parts.launchCapital();
    }

    /// <summary>
    /// Only resets pan mode from 1 to 0; the active sprites on buttons are not cleared.
    /// </summary>
    public void setAllButtonsInactive()
    {
        if (PanView.MODE == 1)
        {
            PanView.MODE = 0;
        }
    }

    /// <summary>
    /// Out-of-range indexes, including -1, only reset pan mode.
    /// </summary>
    private void setButtonActive(int buttonIndex)
    {
        setAllButtonsInactive();

        if (buttonIndex < buttons.Count && buttonIndex >= 0)
        {
            buttons[buttonIndex].transform.FindChild<UISprite>("Sprite (active)").enabled = true;
        }
    }

    public void setWarpPoints()
    {
    }

    /// <summary>
    /// Takes the first player-alliance capital that has a HealthSystem and registers each
    /// SkillCharge's cooldown with the parts UI and in skills by skill ID.
    /// </summary>
    private void findCapitalShipAndGetSkills()
    {
        List<Status> list = new List<Status>(Status.getAllStatusObject());
        foreach(Status status in list)
        {
            if(status.GetComponent<HealthSystem>() == null) continue;
            if(status == null || Status.getIDType(status.id) != Status.ID_TYPE_CAPITAL) continue;
            if(status.alliance == Status.TYPE_PLAYER)
            {
                capital = status.gameObject;
                SkillCharge[] gameObjects = capital.GetComponents<SkillCharge>();

                foreach (SkillCharge sc in gameObjects)
                {
                    parts.setSkillCoolTimeObject(sc.id, sc.coolTime);
                    skills.Add(sc.id, sc);
                }

                break;
            }
        }
    }

    /// <summary>
    /// A tap counts only before the drop and off the UI; the first hit on the pan collider decides
    /// it, and a valid point is saved as the capital's drop position.
    /// </summary>
    private bool isTouchingBase()
    {
        bool result = false;

        if (Inputs.upHits == null)
        {
            return result;
        }

        if (!Inputs.isTouchingUI && !didDropCapital)
        {
            for (int i = 0; i < Inputs.upHits.Length; i++) 
            {

                //ドロップゾーンのみが対象
                if (Inputs.upHits[i].collider.gameObject.name == "GameObject (panCollider)")
                {
                    // The hit point is converted to base-local space before checking it against
                    // the drop perimeter.
                    Vector3 posInBase = SceneSystem.worldToLocalPosition(Inputs.upHits[i].point);
                    if (PatternedDropPerimeter.isDropShipPoint(posInBase))
                    {
                        this.battleSystem.launchCapital.dropShipTouchPoint = posInBase;                        
                        result = true;
                    }
                    break; 
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Turning retreating on also resets pan mode; Update ignores input while it is true.
    /// </summary>
    public bool retreating
    {
        get
        {
            return _retreating;
        }

        set
        {
            _retreating = value;

            if (value)
            {
                setAllButtonsInactive();
            }
        }
    }

    /// <summary>
    /// Drone cost is the droneSize of level 1 of that drone's structure data.
    /// </summary>
    private int getDroneCost(int buttonID)
    {
        return (int)StructureMap.getLevel(buttonID, 1).droneSize;
    }

    /// <summary>
    /// Toggles a drone in the selection: removing is refused when three or fewer are unlocked or an
    /// attack request is in progress, and adding is refused once three are selected.
    /// </summary>
    private void droneSelectHandler()
    {
        if (Inputs.MODE == 1)
        {
            return;
        }

        UIButton ele = UIButton.current;

        int itemID = -1;
        itemID = int.Parse(ele.name.Replace("launch", string.Empty));

        if (itemID == -1)
        {
            return;
        }

        if (this.droneSelectIDs.IndexOf(itemID) != -1)
        {
            //解除
            if (this.unlockedDrones <= 3)
            {//3個以下の時はロックしているので、処理無視
                return;
            }

            //処理中にトグルしないよ！
            if (this.isAttackRequesting)
            {
                return;
            }

            this.droneSelectIDs.Remove(itemID);
            ele.transform.FindChild<UISprite>("Sprite (active)").enabled = false;
        }
        else
        {
            if (this.droneSelectIDs.Count < 3)
            {//3個まで追加可能
                this.droneSelectIDs.Add(itemID);
                ele.transform.FindChild<UISprite>("Sprite (active)").enabled = true;
            }            
        }

        this.refreshDroneSelectButtonState();
        this.appropriateDroneSelection();

        this.parts.setSelectedDroneCount(droneSelectIDs.Count);

        // In the advanced tutorial, reaching three picks moves the tutorial to its next phase.
        if (this.isAdvanceTutorial && this.droneSelectIDs.Count == 3)
        {//チュートリアル進行
            AdvancedTutorialSystem.incrementPhase();
        }
    }

    /// <summary>
    /// At three picks every unselected drone button is disabled; below three all are enabled again.
    /// </summary>
    private void refreshDroneSelectButtonState()
    {
        if (this.droneSelectIDs.Count >= 3)
        {//3個まで選択した状態なので、選ばれていないボタンをグレーアウト
            foreach (GameObject droneButton in this.droneButtons)
            {
                int droneId = int.Parse(droneButton.name.Replace("launch", string.Empty));

                UIButton jamon = droneButton.GetComponent<UIButton>();

                if (this.droneSelectIDs.Contains(droneId))
                {
                    jamon.isEnabled = true;//処理有効化
                }
                else
                {
                    //選択数が上限に達しているなら、選択済み以外のボタンは全てロックする
                    jamon.isEnabled = false;//処理無効化
                }                
            }
        }
        else
        {
            //選択中ドローン数が上限未満なら、全ボタンを有効に戻す
            foreach (GameObject droneButton in this.droneButtons)
            {
                //処理無効化を解除
                UIButton jamon = droneButton.GetComponent<UIButton>();
                jamon.isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Greys the attack-base button whenever selectedDrone reports an incomplete selection.
    /// </summary>
    private void appropriateDroneSelection()
    {
        UISystem ele = FindObjectOfType(typeof(UISystem)) as UISystem;
        if (!this.selectedDrone())
        {
            ele.buttonAttackBase.GetComponent<UIButton>().defaultColor = Color.grey;
            ele.buttonAttackBase.GetComponent<UIButton>().hover        = Color.grey;
        }
        else
        {
            ele.buttonAttackBase.GetComponent<UIButton>().defaultColor = Color.white;
            ele.buttonAttackBase.GetComponent<UIButton>().hover        = Color.white;
        }
    }

    /// <summary>
    /// False only when more than three drones are unlocked and fewer than three are selected: five
    /// unlocked with two picked gives false, three unlocked with none picked gives true.
    /// </summary>
    public bool selectedDrone()
    {
        if (this.droneSelectIDs.Count < 3
            && this.unlockedDrones > 3)
        {
            //ドローンを起動しようとしてるけど選択ドローンが足りなくて何も出来ないよー
            return false;
        }

        return true;
    }

    private void unlockDronesAccordingToSCLevel()
    {
        UnlockDroneTableData unlockDroneTableData = SceneSystem.DATA.getUnlockDroneTable(0);
        this.unlockedDrones = unlockDroneTableData.getUnlockDroneCount();

        // The first tutorial battle has no drones, which hides the select grid.
        if (SceneSystem.isTutorial)
        {
            if (TutorialBattleSystem.BATTLE == 0)
            {
                unlockedDrones = 0;
            }
        }

        if (this.unlockedDrones <= 3)
        {
            this.appropriateDroneSelection();
            this.enableDroneSelectUI(this.unlockedDrones - 1);
        }
        else
        {
            this.enableDroneSelectUI(this.unlockedDrones - 1);
        }

        parts.setUnlockedDroneCount(this.unlockedDrones);
    }

    /// <summary>
    /// Hides each direct child of this object.
    /// </summary>
    public void deactivate()
    {
        foreach (Transform child in transform)
        {
            if (child != null)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets the aliment overlay alpha the same way the pulsing tween does.
    /// </summary>
    private void aft(float alpha)
    {
        this.alimentButton.transform.FindChild("Sprite (overlay)").GetComponent<UISprite>().alpha = alpha;
    }

    
}
