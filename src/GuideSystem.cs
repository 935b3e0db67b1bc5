/*
 * Shows one guide popup at a time on the home screen, pointing an arrow at a UI element or
 * structure to suggest a next step. Each frame, Update hides the popup while other UI, a wipe
 * transition or the advanced tutorial is active, and counts how long the player has not touched or
 * pressed anything. About once a second it picks candidate guides and passes them to openNew.
 * openNew asks checkOpen whether the candidate may replace the current window based on priority.
 * Closing the window by its button pauses guides for ten seconds, and closing the Facebook guide
 * also stores a flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class GuideSystem : MonoBehaviour
{
	/// <summary>
	/// Accumulates frame time so the guide choice below runs about once per second rather than
	/// every frame.
	/// </summary>
	private float time;
	/// <summary>
	/// Seconds that guides stay suppressed after the player closes a window with its button.
	/// </summary>
	private float EXPLICITY_CLOSE_INTERVAL = 10f;
	/// <summary>
	/// Seconds since the last touch or key press; most guides only appear once this passes 5.
	/// </summary>
	private float nonOperationTime;
	private float explicitlyCloseIntervalTime;
	private bool explicitlyCloseFlag;
	private UIGuideWindow window;
	/// <summary>
	/// Priority of the window now shown; -1 before any window opens. It is not reset when the
	/// window is destroyed, but checkOpen ignores it while window is null.
	/// </summary>
	private int currentPriority = -1;
	private int fbGuideClose;
	private bool fbGuide;

	void Awake()
	{
		// Loaded from stored prefs, so a Facebook guide closed in an earlier session stays closed.
		fbGuideClose = EncryptedPlayerPrefs.GetInt("fbGuideClose", 0);
	}
	
	void Start()
	{
		
	}

	void Update()
	{
		if (SceneSystem.SCENE != SceneSystem.SCENE_HOME)
		{
			// Leaving home clears the suppression, so guides may show right away on return.
			explicitlyCloseFlag = false;
			return;
		}

		if (SceneTransition.getWipeState() != SceneTransition.WipeState.EMPTY) return;
		if (UIBuildDecision.instance_count > 0) {
			return;
		}

		float deltaTime = Time.deltaTime;
		if (Input.touchCount > 0 || Input.anyKey) {
			nonOperationTime = 0;
		}
		else {
			nonOperationTime += deltaTime;
		}

		if (SceneTransition.getWipeState() == SceneTransition.WipeState.OVERLAPPED) {
			if (window != null) {
				Destroy(window.gameObject);
			}
			return;
		}
		if (UISubMenuSystem.visibleUI) {
			if (window != null) {
				Destroy(window.gameObject);
			}
			return;
		}
		if (UISystem.getUIPhase () == UISystem.PHASE_WINDOW_OPEN) {
			if (window != null) {
				Destroy(window.gameObject);
			}
			return;
		}
		if (AdvancedTutorialSystem.instance != null) {
			if (window != null) {
				Destroy(window.gameObject);
			}
			return;
		}
		// After a button close, guide choice is skipped until more than 10 seconds have built up,
		// then the timer restarts from zero.
		if (explicitlyCloseFlag) {
			explicitlyCloseIntervalTime += deltaTime;
			if (explicitlyCloseIntervalTime > EXPLICITY_CLOSE_INTERVAL) {
				explicitlyCloseFlag = false;
				explicitlyCloseIntervalTime = 0;	
			}
			else {
				return;
			}
		}

		if (time < 1)
		{
			time += deltaTime;
			return;
		}
		else
		{
			time = 0;
		}
		JSONNode playerInfo = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0];

		if (playerInfo["level"].AsInt > 5) {
			// Players above level 5 only ever get the Facebook guide; once connected or that guide
			// has been closed, the whole object is destroyed and no more guides appear.
			if (FacebookSystem.isFBConnected() || fbGuideClose == 1) {
				Destroy(this.gameObject);
				return;
			}
			else if(!GalaxySystem.instance.viewGalaxy && UISystem.instance.panelSideMenu != null) {
				openNew(10, "GUIDE_FACEBOOK_CONNECT", UISystem.instance.panelSideMenu.GetComponent<UIHomeSideMenu>().settingsButton);
				fbGuide = true;
			}
		}else{
			int captainLv = SceneSystem.DATA.getCapitalLevel(100, 0);

			int buildableCounter = HomeSystem.canNewBuildCount();
			HashSet<HomeSystem.UpgragableData> upgradableTypes = HomeSystem.canUpgradeTypes();
			// Counts upgradable types whose id is not researchable; the rest of the set goes into
			// the second counter.
			int researchableCounter = upgradableTypes.Count(data => !Status.isResearchable(data.id));
			int upgradaeableCounter = upgradableTypes.Count - researchableCounter;

			if (nonOperationTime > 5 && captainLv <= 1) {
				float capitalHealth = CapitalRepairsSystem.getCapitalHealthPercent(100);
				if (capitalHealth <= 50) {
					openNew(30, "GUIDE_UPGRADE_SHIP", findStructureFromStatusID (100));
				}
			}
			// The checks run in a fixed order and each may call openNew. Since only a strictly
			// higher priority replaces a window, the first priority-20 guide opened in a tick
			// stays over later ones. The ship guide at 30 replaces any of them.
			if (nonOperationTime > 5 && buildableCounter > 0 && !HomeSystem.buildingStructure) {
				openNew(20, "GUIDE_BUILD_BUILDING", UISystem.instance.buttonShop);
			}
			if (nonOperationTime > 5 && researchableCounter > 0 && !HomeSystem.buildingStructure) {
				// The counter above is positive, so the filtered set is non-empty and Min has a
				// value.
				int findMinId = upgradableTypes.Where(data => !Status.isResearchable(data.id)).Min(data => data.id);
				
				GameObject obj = null;
				obj = findStructureFromStatusID (findMinId);
				openNew(20, "GUIDE_UPGRADE_BUILDING", obj);
			}
			if( nonOperationTime > 5 && upgradaeableCounter > 0 && HomeSystem.canResearch) {
				openNew(20, "GUIDE_RESEARCH", findStructureFromStatusID (5));
			}
			if( nonOperationTime > 5 && !GalaxySystem.instance.viewGalaxy) {
				openNew(10, "GUIDE_GO_TO_MAP", UISystem.instance.buttonGalaxyView);
			}

		}
	}

	private void openNew(int priority, string localizeKey, GameObject arrowTarget) {

		// Any existing window is closed before the new one is opened, so only one is referenced at
		// a time.
		if (checkOpen(priority, localizeKey)) {
			if (window != null) {
				window.close();
			}
			window = UIGuideWindow.open(localizeKey, arrowTarget);
			window.onCloseButton += onCloseButton;
			currentPriority = priority;
		}
	}

	private bool checkOpen(int priority, string localizeKey) {

		string message = Localizable.parse(localizeKey);
		// A key with no text, or whose text is the placeholder, is never shown.
		if (false == string.IsNullOrEmpty(message) && message != "[nonetext]") {
			//表示可能なメッセージだった場合
			if (window == null) {
				return true;
			}
			else if (priority > currentPriority) {
				//以前より高い優先度を示していた場合、上書きしてよい
				return true;
			}
		}
		return false;
	}

	private void onCloseButton() {
		explicitlyCloseFlag = true;
		if (fbGuide) {
			EncryptedPlayerPrefs.SetInt("fbGuideClose", 1);
			EncryptedPlayerPrefs.Save();
			fbGuideClose = 1;
		}
	}

	/// <summary>
	/// Returns the first Status with that id and upgradable equal to 0, or null if none exists. The
	/// null is passed on as the arrow target.
	/// </summary>
	private GameObject findStructureFromStatusID(int id) {

		foreach(Status s in Status.getAllStatusObject()) {
			if (s.id == id && s.upgradable == 0) {
				return s.gameObject;
			}
		}

		return null;
	}
}
