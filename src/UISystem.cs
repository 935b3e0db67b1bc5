using System;
using UnityEngine;

/// <summary>
/// Root of the scene's interface, on "Panel (uiElements)": holds the panels the prefab fills in, the
/// UI phase and blocking count, announcements, icon names and the UI-space geometry helpers.
/// </summary>
public class UISystem : MonoBehaviour
{
	public const int PHASE_NONE = 0;
	public const int PHASE_WINDOW_OPEN = 1;
	public const int UI_PHASE_MAIN = PHASE_NONE;
	public const int UI_PHASE_RESEARCH = 3;

	public static UISystem instance;

	/// <summary>
	/// What the interface is doing; PHASE_NONE (UI_PHASE_MAIN) lets taps reach the base.
	/// </summary>
	public static int PHASE = PHASE_NONE;

	/// <summary>
	/// Number of open blocking windows; pushes and pops come in pairs, and a scene change clears it.
	/// </summary>
	public static int blockingUICount { get; private set; }

	public GameObject panelCreatePlayerData;
	public GameObject panelDebugSettings;
	public UITitleScreen panelTitleScreen;
	public GameObject panelBattleTime;
	public GameObject panelDropShipUI;
	public GameObject panelEnemyResourceUI;
	public GameObject panelResourceUI;
	public GameObject panelPlayerInfo;
	public GameObject panelSideMenu;
	public GameObject panelPopup;
	public GameObject panelShopList;
	public GameObject panelSettings;
	public GameObject panelChat;
	public GameObject panelUnitInfo;
	public GameObject panelUnitUpgrade;
	public GameObject panelNPCOptions;
	public GameObject panelGalaxyCapitalShipUI;
	public GameObject galaxyMap3DUIContainer;
	public GameObject statusDisplayContainer;
	public GameObject buttonAttackBase;
	public GameObject buttonAttackLog;
	public GameObject buttonTALog;
	public GameObject buttonOpenChat;
	public GameObject buttonShop;
	public GameObject buttonGalaxyView;

	private static GameObject announcement;

	// Sprite numbers count each kind's ids in order, as "DropShip_Icon_CapicalShip_01" is capital 100.
	private static readonly int[] CAPITALS = { Status.ID_CAPITAL_1, Status.ID_CAPITAL_2, Status.ID_CAPITAL_3, Status.ID_CAPITAL_4, Status.ID_CAPITAL_5 };
	private static readonly int[] DRONES = { Status.ID_DRONE_1, Status.ID_DRONE_2, Status.ID_DRONE_3, Status.ID_DRONE_4, Status.ID_DRONE_5, Status.ID_DRONE_6,
		Status.ID_DRONE_7, Status.ID_DRONE_8, Status.ID_DRONE_9, Status.ID_DRONE_10, Status.ID_DRONE_11 };
	// Skills are numbered as their SKILL_NAME_n keys; there is no skill 13.
	private static readonly int[] SKILLS = { Status.ID_SKILL_1, Status.ID_SKILL_2, Status.ID_SKILL_3, Status.ID_SKILL_4, Status.ID_SKILL_5, Status.ID_SKILL_6,
		Status.ID_SKILL_7, Status.ID_SKILL_8, Status.ID_SKILL_9, Status.ID_SKILL_10, Status.ID_SKILL_11, Status.ID_SKILL_12, int.MinValue,
		Status.ID_SKILL_14, Status.ID_SKILL_15, Status.ID_SKILL_16 };

	void Awake()
	{
		instance = this;
		if (SceneSystem.SCENE == SceneSystem.SCENE_HOME) {
			panelPlayerInfo.SetActive(true);
			panelSideMenu.SetActive(true);
			GetComponentInChildren<UIAttackLog>(true).gameObject.SetActive(true);
			// Built hidden, as the attack log is, for the galaxy map's titan assault log button.
			UITABattleLog.create();
		}
		if (SceneSystem.isBattle) {
			gameObject.AddComponent<BattleResultSystem>();
			gameObject.AddComponent<UIBattleTimable>();
			panelDropShipUI.SetActive(true);
		}
	}

	/// <summary>
	/// The sub menu lives on this same object.
	/// </summary>
	public UISubMenuSystem subMenu {
		get { return GetComponent<UISubMenuSystem>(); }
	}

	public static int getUIPhase()
	{
		return PHASE;
	}

	public static void pushBlockingUI()
	{
		blockingUICount++;
	}

	public static void popBlockingUI()
	{
		if (blockingUICount > 0) {
			blockingUICount--;
		}
	}

	public static void forceClearBlockingUI()
	{
		blockingUICount = 0;
	}

	/// <summary>
	/// Shows one line of text over the interface for three seconds; a newer one replaces it. Type 1
	/// is good news and shows in yellow.
	/// </summary>
	public static void displayAnnouncement(string message, int type = 0)
	{
		Destroy(announcement);
		announcement = new GameObject("Label (announcement)");
		announcement.transform.parent = instance.transform;
		announcement.transform.localPosition = Vector3.zero;
		announcement.transform.localScale = Vector3.one;
		UILabel label = announcement.AddComponent<UILabel>();
		label.text = message;
		label.color = (type == 1) ? Color.yellow : Color.white;
		Destroy(announcement, 3f);
	}

	/// <summary>
	/// Small unit icon: ships, drones and skills by their number, anything else as its structure icon.
	/// </summary>
	public static string iconFromStatusID(int id)
	{
		if (Array.IndexOf(CAPITALS, id) >= 0 || Array.IndexOf(DRONES, id) >= 0 || Array.IndexOf(SKILLS, id) >= 0) {
			return "Common_Icon_" + iconKey(id);
		}
		return structureIconFromID(id);
	}

	public static string structureIconFromID(int id)
	{
		return "Shop_Icon_" + iconKey(id);
	}

	private static string iconKey(int id)
	{
		int n = Array.IndexOf(CAPITALS, id) + 1;
		if (n > 0) {
			return "CapicalShip_" + n.ToString("00");
		}
		n = Array.IndexOf(DRONES, id) + 1;
		if (n > 0) {
			return "Drone_" + n.ToString("00");
		}
		n = Array.IndexOf(SKILLS, id) + 1;
		if (n > 0) {
			return "Skill_" + n.ToString("00");
		}
		return "Structure_" + id.ToString("000");
	}

	/// <summary>
	/// Distance between two interface objects, in the interface's own units.
	/// </summary>
	public static float getDistance(GameObject a, GameObject b)
	{
		return Vector2.Distance(uiPosition(a), uiPosition(b));
	}

	/// <summary>
	/// Unit vector pointing from "from" towards "to", in the interface's plane.
	/// </summary>
	public static Vector2 getDirection(GameObject to, GameObject from)
	{
		return (uiPosition(to) - uiPosition(from)).normalized;
	}

	private static Vector2 uiPosition(GameObject go)
	{
		return instance.transform.InverseTransformPoint(go.transform.position);
	}

	/// <summary>
	/// Routes every button under go to buttonClickHandler.
	/// </summary>
	public void setButtonCallback(GameObject go)
	{
		foreach (UIButton button in go.GetComponentsInChildren<UIButton>()) {
			EventDelegate.Set(button.onClick, buttonClickHandler);
		}
	}

	/// <summary>
	/// A home lesson whose arrow points at the clicked button waits for this click: it moves on.
	/// </summary>
	public static bool lessonClick()
	{
		AdvancedTutorialSystem lesson = AdvancedTutorialSystem.instance;
		if (lesson == null || lesson.bounceArrow == null || lesson.bounceArrow.transform.parent != UIButton.current.transform) {
			return false;
		}
		AdvancedTutorialSystem.incrementPhase();
		return true;
	}

	public void buttonClickHandler()
	{
		bool lesson = lessonClick();
		switch (UIButton.current.gameObject.name) {
		case "Button (endResult)":
			onBackFromBattle();
			break;
		// The alliance hall's sub menu: the request for aid ships.
		case "Button (sos)":
			// In the lesson on aid ships, the request's lesson form.
			if (lesson) {
				GetComponentInChildren<UISosRequest>(true).openTutorial();
			} else {
				GetComponentInChildren<UISosRequest>(true).open();
			}
			break;
		// The alliance hall's sub menu: the aid ships received.
		case "Button (aliment)":
			UIAliment.open();
			break;
		case "Button (openChat)":
			panelChat.GetComponent<UIChat>().openChatLog(buttonOpenChat);
			break;
		// The sub menu of the selected structure.
		case "Button (cancelBuild)":
			gameObject.AddComponent<Confirmation>().mode = Confirmation.CANCEL_BUILD;
			break;
		case "Button (instantBuild)":
			panelPopup.AddComponent<DiamondUsable>().setTargetAndMode(DiamondUsable.MODE_INSTANT, DragSystem.SELECTED);
			break;
		case "Button (upgrade)":
			panelUnitUpgrade.GetComponent<UIUnitUpgrade>().displayTouchedUnit(DragSystem.SELECTED);
			break;
		case "Button (info)":
			panelUnitInfo.GetComponent<UIUnitInfo>().displayTouchedUnit(DragSystem.SELECTED);
			break;
		case "Button (collect)":
			DragSystem.SELECTED.GetComponent<ResourcePool>().collect();
			break;
		// Closed by UIResearchSystem.closeResearch, which pops the blocking count.
		case "Button (research)":
			pushBlockingUI();
			SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (research)");
			break;
		// The element refinery's sub menu: making an element, and the refining one.
		case "Button (elementMake)":
			UIElementSystem.open("GENERATION");
			break;
		case "Button (elementBoard)":
			UIElementSystem.open("REFINE");
			break;
		case "Button (instantElementGen)":
			if (hasDiamonds(SceneSystem.DATA.elementSystem.generating.requireInstantDiamonds, DragSystem.SELECTED)) {
				panelPopup.AddComponent<DiamondUsable>().setTargetAndMode(DiamondUsable.MODE_INSTANT_ELEMENT_GENERATION, DragSystem.SELECTED);
			}
			break;
		case "Button (cancelElementGen)":
			gameObject.AddComponent<Confirmation>().mode = Confirmation.CANCEL_ELEMENT_GENERATION;
			break;
		// The home's shop, on its first tab; closeShop sets the phase back.
		case "Button (shop)":
			PHASE = PHASE_WINDOW_OPEN;
			panelShopList.GetComponent<ShopList>().openShop(ShopList.CATEGORY_CIVIC, false);
			break;
		// The galaxy button and the options of the star or cloud chosen on the map.
		case "Button (galaxyView)":
			GalaxySystem.instance.switchView();
			break;
		case "Button (scout)":
			GalaxySystem.instance.scoutSelectedEnemy();
			break;
		case "Button (explore)":
			GalaxySystem.instance.exploreUnknownBase();
			break;
		// The galaxy map's logs; each log's close button ends its phase.
		case "Button (attackLog)":
			PHASE = PHASE_WINDOW_OPEN;
			GetComponentInChildren<UIAttackLog>(true).gameObject.SetActive(true);
			break;
		case "Button (TALog)":
			pushBlockingUI();
			UITABattleLog.instance.openTABattleLog();
			break;
		// The home's side menu.
		case "Button (ranking)":
			UIRankings.open();
			break;
		case "Button (alliance)":
			SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)");
			break;
		// The panel destroys itself on closing, so each opening is a new one from the template this panel holds.
		case "Button (achievements)":
			PHASE = PHASE_WINDOW_OPEN;
			NGUITools.AddChild(gameObject, transform.Find("Panel (achievements)").gameObject).SetActive(true);
			break;
		case "Button (news)":
			UINewsAndMessagesSystem.open();
			break;
		case "Button (taJump)":
			SceneTransition.wipeIn();
			SceneSystem.DATA.getTitanAssaultByUid(SceneSystem.DATA.titanAssaultSystem.taStatus._id);
			break;
		// The research facility's sub menu while a research runs.
		case "Button (instantResearch)":
			Timable research = DragSystem.SELECTED.GetComponent<ResearchFacility>().currentResearchStatus.GetComponent<Timable>();
			if (hasDiamonds(research)) {
				panelPopup.AddComponent<DiamondUsable>().setTargetAndMode(DiamondUsable.MODE_INSTANT_RESEARCH, research.gameObject);
			}
			break;
		case "Button (vipResearch)":
			vipShorten(VipShortenMode.Research, DragSystem.SELECTED.GetComponent<ResearchFacility>().currentResearchStatus);
			break;
		case "Button (cancelResearch)":
			gameObject.AddComponent<Confirmation>().mode = Confirmation.CANCEL_RESEARCH;
			break;
		// The damaged capital ship's sub menu.
		case "Button (instantRepair)":
			if (hasDiamonds(DragSystem.SELECTED.GetComponent<CapitalRepairsSystem>().repairsMeter.GetComponent<Timable>())) {
				CapitalRepairsSystem.displayRepairsOption(DragSystem.SELECTED.GetComponent<Status>().id, DiamondUsable.MODE_INSTANT_REPAIR);
			}
			break;
		case "Button (vipRepair)":
			vipShorten(VipShortenMode.CapitalRepair, DragSystem.SELECTED.GetComponent<Status>());
			break;
		// The galaxy map's offer to clear the selected cloud; short of its cost, the popup offers the
		// rest for diamonds.
		case "Button (removeMapArea)":
			GalaxySystem galaxy = SceneSystem.WORLD.GetComponent<GalaxySystem>();
			int missing = galaxy.selectedObj.GetComponent<GalaxyMapCloud>().cost - SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource1"].AsInt;
			if (missing > 0) {
				DiamondUsable popup = panelPopup.AddComponent<DiamondUsable>();
				popup.missingResource1 = missing;
				popup.setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_FOR_CLEAR_AREA, galaxy.gameObject);
			} else {
				galaxy.clearMapArea();
			}
			break;
		}
	}

	/// <summary>
	/// Short of the diamonds that finish the timer now (the price on the sub menu's button), the
	/// popup says so and offers the shop instead.
	/// </summary>
	bool hasDiamonds(Timable timable)
	{
		return hasDiamonds(timable.diamondsRequired, timable.gameObject);
	}

	bool hasDiamonds(int required, GameObject target)
	{
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["diamonds"].AsInt >= required) {
			return true;
		}
		DiamondUsable popup = panelPopup.AddComponent<DiamondUsable>();
		popup.diamondsRequired = required;
		popup.setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_DIAMONDS, target);
		return false;
	}

	/// <summary>
	/// The VIP level's free shortening of the status's timer (its sub menu's VIP button).
	/// </summary>
	void vipShorten(VipShortenMode mode, Status status)
	{
		SceneSystem.DATA.vipShorten(mode, status._id);
		UIVipDiaplayable.playShortenEffect(status._id, mode);
	}

	public void displayDiamondShop()
	{
		PHASE = PHASE_WINDOW_OPEN;
		panelShopList.GetComponent<ShopList>().openShop(ShopList.CATEGORY_RESOURCES, true);
	}

	/// <summary>
	/// Turns the scouted base into an attack. Short of the attack cost, it first offers to buy the
	/// missing resource; purchase is set once that offer is taken.
	/// </summary>
	public void attackButtonHandler(bool purchase)
	{
		if (!panelDropShipUI.GetComponent<UIDropShipSystem>().selectedDrone()) {
			return;
		}
		if (!purchase && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource1"].AsInt < SceneSystem.DATA.getAttackCost()) {
			panelPopup.AddComponent<DiamondUsable>().setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_FOR_ATTACK, gameObject);
			return;
		}
		SceneSystem.DATA.beginAttack(purchase);
		SceneSystem.PHASE = SceneSystem.PHASE_ATTACK_ENEMY;
		BattleSystem.instance.beginAttack = true;
		BattleSystem.instance.beginTimeCount();
		if (ReplaySystem.mode == ReplaySystem.Mode.RECORDER) ReplaySystem.beginRecordEvents();
		SceneSystem.addWarBackground();
		GetComponent<BattleResultSystem>().startBattle();
		GetComponent<UIBattleTimable>().addTimer();
		panelDropShipUI.GetComponent<UIDropShipSystem>().addSkillsAndDronesUI();
	}

	public void onBackFromBattle()
	{
		SceneSystem.PHASE = SceneSystem.PHASE_NONE;
		backToGalaxy();
	}

	/// <summary>
	/// Goes home with the galaxy map open.
	/// </summary>
	public void backToGalaxy()
	{
		GalaxySystem.OPEN_ON_START = true;
		SceneTransition.wipeIn();
		SceneSystem.SCENE = SceneSystem.SCENE_HOME;
	}
}
