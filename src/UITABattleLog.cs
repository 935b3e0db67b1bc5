/*
 * Runs a Titan Assault log panel with two views: a list of past operations built from the
 * TitanAssaultLog data list, and a list of battle entries for one chosen operation. Clicking a
 * past entry parses the item's name as an index and opens that operation's battle list. Clicking a
 * battle entry parses its name as an index and passes it to updateSummary, which fills the attack
 * summary and may enable a replay button. List items are cloned from hidden templates found in
 * Awake, tracked in lists, and destroyed before each rebuild. Start hides the panel, so it appears
 * only through the open methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UITABattleLog : MonoBehaviour {

	public const string PREFAB_NAME = "Prefabs/ui/TitanAssault/Panel (TABattleLog)";

	[SerializeField]
	private UILabel topTitle;

	[SerializeField]
	private GameObject backButton;

	/// <summary>
	/// Found by path in Awake rather than serialized, and kept hidden until a battle entry is
	/// clicked.
	/// </summary>
	private GameObject summaryPanelAttack;

	[SerializeField]
	private UITable table;

	[SerializeField]
	private UITable pastTable;

	[SerializeField]
	private GameObject logList;

	[SerializeField]
	private GameObject pastLogList;

	/// <summary>
	/// Hidden templates that every list item is cloned from. Each clone is named with its
	/// zero-padded index so the click handlers can parse it back.
	/// </summary>
	private GameObject logItemClone;

	private GameObject pastLogItemClone;

	private GameObject deployedUnitsClone;

	private GameObject capitalShip;

	private GameObject viewBattleButton;

	/// <summary>
	/// Unit icons cloned for the current summary. updateSummary destroys them before building a new
	/// set.
	/// </summary>
	private List<GameObject> iconList = new List<GameObject>();

	private List<GameObject> logItems = new List<GameObject>();

	private List<GameObject> pastLogItems = new List<GameObject>();

	/// <summary>
	/// Holds the replay for the summary on screen, and is empty when no replay is offered.
	/// updateSummary sets it and loadReplay reads it.
	/// </summary>
	private string replay_id = string.Empty;

	//------------------------------------------------------
	
	public static UITABattleLog instance = null;

	//------------------------------------------------------

	void Awake()
	{
		// The static reference is cleared in OnDestroy only while it still points to this object.
		instance = this;

		// All three back and close buttons share buttonClickHandler, which tells them apart by
		// object name.
		EventDelegate.Set(backButton.GetComponent<UIButton>().onClick, buttonClickHandler);
		EventDelegate.Set(transform.FindChild("GameObject (logList)/Button (closeLog)").gameObject.GetComponent<UIButton>().onClick, buttonClickHandler);
		EventDelegate.Set(transform.FindChild("Button (close)").gameObject.GetComponent<UIButton>().onClick, buttonClickHandler);

		summaryPanelAttack = transform.FindChild("Panel (summary)/Panel (attack)").gameObject;

		summaryPanelAttack.SetActive(false);

		pastLogItemClone = pastLogList.transform.FindChild("Table/Sprite (logItem)").gameObject;
		pastLogItemClone.SetActive(false);

		logItemClone = logList.transform.FindChild("Table/Sprite (logItem)").gameObject;
		logItemClone.SetActive(false);

		deployedUnitsClone = summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (units)/Sprite (icon)").gameObject;
		capitalShip = summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (capitalShip)").gameObject;

		// The handlers are set on the templates before any clone exists, so items instantiated
		// from them start with these onClick settings.
		EventDelegate.Set(logItemClone.GetComponent<UIButton>().onClick, buttonClickHandler);
		EventDelegate.Set(pastLogItemClone.GetComponent<UIButton>().onClick, pastClickHandler);
	}

	void Start()
	{
		// Starting hidden means the panel is shown only by openTABattleLog or openTABattleLogList.
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (instance == this){
			instance = null;
		}
	}
	
	private void createLog()
	{
		TALogData data = SceneSystem.DATA.titanAssaultSystem.logData;

		// With no log data the method returns early, and items from the previous build stay on
		// screen.
		if (data == null)
		{
			return;
		}

		for (int i = 0; i < logItems.Count; i++) 
		{
			logItems[i].SetActive(false);
			GameObject.Destroy(logItems[i]);
		}

		logItems.Clear();

		// The loop index is the position in battleLogs, and it becomes the item's name. Entries
		// skipped for a future date leave gaps in the names, but each name still matches its
		// battleLogs index.
		for (int i = 0 ; i < data.battleLogs.Count ; i++) {
			createLogItem(i, data.battleLogs[i]);
		}
		
		// Asks the UITable to lay out the newly added rows.
		table.repositionNow = true;
	}


	
	private void createPastLog() 
	{
		for (int i = 0; i < pastLogItems.Count; i++) 
		{
			pastLogItems[i].SetActive(false);
			GameObject.Destroy(pastLogItems[i]);
		}

		pastLogItems.Clear();
		
		// Each raw entry is wrapped in a new TALogData. Its index becomes the item name, which
		// pastClickHandler later passes to organizeLogData.
		for (int i = 0 ; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.TitanAssaultLog].Count ; i++) {
			TALogData data = new TALogData(SceneSystem.DATA.dataList[(int)DataSystem.DataType.TitanAssaultLog][i]);
			createPastLogItem(i, data);
		}
		
		pastTable.repositionNow = true;
	}

	public void buttonClickHandler()
	{
		GameObject go = UIButton.current.gameObject;

		// Any name not matched here is parsed as an index, for example "0003" becomes 3. Only
		// buttons named by createLogItem should reach the default branch.
		switch (go.name)
		{
		case "Button (back)":
			openTABattleLog();
			break;
		case "Button (close)":
		case "Button (closeLog)":
			closeTABattleLog();
			break;
		case "Button (viewBattle)":
			StartCoroutine(loadReplay());
			break;
		default :
			updateSummary(int.Parse (go.name));
			break;
		}
	}

	public void pastClickHandler()
	{
		GameObject go = UIButton.current.gameObject;
		// Resets the battle list's scroll position before it is rebuilt for another operation.
		logList.GetComponent<UIScrollView>().ResetPosition();		// 스크롤 초기화
		openTABattleLogList(int.Parse (go.name));
	}

	IEnumerator loadReplay()
	{
		// Starts the transition, then polls once per frame until the WebSocket queue is fully sent
		// before loading the replay.
		SceneTransition.wipeIn();
		while(!WebSocketSystem.isSentAll())
		{
			yield return null;
		}
		SceneSystem.DATA.loadReplay(replay_id);
	}

	public void closeTABattleLog()
	{
		UISystem.popBlockingUI();

		summaryPanelAttack.SetActive(false);

		gameObject.SetActive(false);
	}

	//Titan Assault log [ view all Title log list ]
	public void openTABattleLog()
	{
		topTitle.text = Localizable.parse("MSG_TITLE_ASSAULT_LOG");

		// Rebuilds the past list on every open. The back button is hidden because this is the top
		// view, and the detail view's back button returns here.
		createPastLog();

		summaryPanelAttack.SetActive(false);

		logList.SetActive(false);
		pastLogList.SetActive(true);

		backButton.SetActive(false);

		gameObject.SetActive(true);
	}

	//Titan Assault log [ view single Title log ]
	public void openTABattleLogList(int index = 0)
	{
		topTitle.text = Localizable.parse("MSG_TITLE_ASSAULT_BATTLE_LOG");

		// Must run before createLog, because createLog reads the logData that this call organizes
		// for the chosen operation.
		SceneSystem.DATA.titanAssaultSystem.organizeLogData(index);
		createLog();
		
		summaryPanelAttack.SetActive(false);

		logList.SetActive(true);
		pastLogList.SetActive(false);

		backButton.SetActive(true);

		gameObject.SetActive(true);
				
		// Records the read time only after the list has been shown.
		SceneSystem.DATA.titanAssaultSystem.writeReadTABattleLogDateNow();
	}
	
	private void setLogItemColor(GameObject go, int result, bool select)
	{
		// The selected colour overrides the outcome colour. Outcomes other than 0 or 1 leave the
		// sprite's colour unchanged.
		if (select)
		{
			go.transform.FindChild<UISprite>("Sprite (base)").color = new Color(0.196f, 0.423f, 0.427f);
			return;
		}

		switch (result)
		{
		case 1 :
			go.transform.FindChild<UISprite>("Sprite (base)").color = new Color(0.031f, 0.243f, 0.294f);
			break;
		case 0 :
			go.transform.FindChild<UISprite>("Sprite (base)").color = new Color(0.05f, 0.345f, 0.411f);
			break;
		}
	}

	private void createLogItem(int i, TABattleLogData data)
	{
		// Entries dated in the future are not shown.
		if (data.date > TimeSystem.UtcNow)
		{
			return;
		}

		GameObject item = GameObject.Instantiate(logItemClone) as GameObject;
		item.transform.parent = logItemClone.transform.parent;
		item.transform.ResetLocalRTS();
		// For example, index 7 becomes "0007", which int.Parse in the handlers turns back into 7.
		item.name = i.ToString("D4");
		setLogItemColor(item, data.outcome, false);
		item.transform.FindChild("Label (event)").GetComponent<UILabel>().text = getOutcomeString(data);
		item.transform.FindChild("Sprite (logItem)").GetComponent<UISprite>().spriteName = getOutcomeImageName(data.outcome);

		// The span is date minus now, which is zero or negative here. An empty result leaves the
		// time label blank.
		string t = TimeSystem.timeSpanToTime(data.date - TimeSystem.UtcNow, false);
		if (t != string.Empty)
		{
			t = Localizable.parse("TIME_AGO").Replace("<time>", t);
		}
		item.transform.FindChild<UILabel>("Label (time)").text = t;
		item.SetActive(true);
		logItems.Add(item);
	}


	private void createPastLogItem(int i, TALogData data)
	{
		GameObject item = GameObject.Instantiate(pastLogItemClone) as GameObject;
		item.transform.parent = pastLogItemClone.transform.parent;
		item.transform.ResetLocalRTS();
		item.name = i.ToString("D4");
		setLogItemColor(item, data.outcome, false);
		item.transform.FindChild("Label (event)").GetComponent<UILabel>().text = Localizable.parse(data.localizeKey);
		item.transform.FindChild("Label (point)").GetComponent<UILabel>().text = data.currentPoint + " / " + data.point;
		
		string t = string.Empty;
		// Only operations that have ended get an elapsed time. Ongoing ones, or an empty time
		// string, show MSG_ENGAGED instead.
		if (data.opEnd <= TimeSystem.UtcNow)
		{
			t = TimeSystem.timeSpanToTime(data.opEnd - TimeSystem.UtcNow, false);
		}
		if (t != string.Empty)
		{
			t = Localizable.parse("TIME_AGO").Replace("<time>", t);
		}
		else
		{
			t = Localizable.parse("MSG_ENGAGED");
		}
		item.transform.FindChild<UILabel>("Label (time)").text = t;
		item.SetActive(true);
		pastLogItems.Add(item);
	}

	private void updateSummary(int index)
	{
		summaryPanelAttack.SetActive(true);

		// The index comes from the clicked item's name, so it refers to the logData last organized
		// by openTABattleLogList.
		TABattleLogData log = SceneSystem.DATA.titanAssaultSystem.logData.battleLogs[index];

		summaryPanelAttack.transform.FindChild("Label (event)").GetComponent<UILabel>().text = getOutcomeString(log);
		summaryPanelAttack.transform.FindChild("Label (playerName)").GetComponent<UILabel>().text = log.playerName;
		summaryPanelAttack.transform.FindChild<UILabel>("Sprite (playerLevel)/Label (level)").text = log.playerLevel.ToString();
		summaryPanelAttack.transform.FindChild("Label (trophies)").GetComponent<UILabel>().text = log.playerTrophies.ToString();

		// 로그 속 획득 포인트
		summaryPanelAttack.transform.FindChild<UILabel>("Panel (resource)/GameObject (point)/Label (point)").text = log.point.ToString();
		
		// The replay button is found and wired once, then reused.
		if (viewBattleButton == null) {
			viewBattleButton = summaryPanelAttack.transform.FindChild("Button (viewBattle)").gameObject;
			EventDelegate.Set(viewBattleButton.GetComponent<UIButton>().onClick, buttonClickHandler); 
		}

		// A replay is offered only within 3 days and only with a non-empty id. A log 4 days old
		// hides the button and clears replay_id.
		if ((TimeSystem.UtcNow - log.date).TotalDays > 3 || log.replayID == null || log.replayID == string.Empty) {
			viewBattleButton.SetActive(false);
			replay_id = string.Empty;
		} else {
			viewBattleButton.SetActive(true);
			replay_id = log.replayID;
		}

		capitalShip.transform.FindChild<UISprite>("Sprite (icon)").spriteName = UISystem.iconFromStatusID(log.capitalID);
		capitalShip.transform.FindChild<UILabel>("Sprite (icon)/Label (level)").text = "LV." + log.capitalLevel.ToString();
		// HP values are percentages, so 75 becomes a fill of 0.75.
		capitalShip.transform.FindChild<UISprite>("GameObject (health)/Sprite (healthBar)").fillAmount = log.capitalHp / 100f;
		capitalShip.transform.FindChild<UISprite>("GameObject (health)/Sprite (healthBarBefore)").fillAmount = log.capitalBeforeHp / 100f;

		for (int i = 0; i < iconList.Count; i++) {
			GameObject.Destroy(iconList[i]);
		}

		iconList.Clear();

		// The template is briefly activated so its clones start active, then hidden again after
		// the loop.
		deployedUnitsClone.SetActive(true);		// 큰 아이콘

		int m = 0;

		foreach (var unit in log.useUnit) {
			GameObject item = GameObject.Instantiate(deployedUnitsClone) as GameObject;
			item.transform.parent = deployedUnitsClone.transform.parent;
			// Icons are spaced 65 units apart in x, so the third unit (m = 2) sits at +130.
			item.transform.localPosition = deployedUnitsClone.transform.localPosition + new Vector3(65 * m, 0, 0);
			item.transform.localScale = Vector3.one;
			iconList.Add(item);
			updateUnitItem(item, unit.id, unit.amount.ToString(), unit.level.ToString());
			++m;
		}

		deployedUnitsClone.SetActive(false);	// 다시 숨김

		// Bonuses are shown as, for example, "+12%".
		summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element1)").GetComponent<UILabel>().text = "+" + log.element1.ToString() + "%";
		summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element2)").GetComponent<UILabel>().text = "+" + log.element2.ToString() + "%";
		summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element3)").GetComponent<UILabel>().text = "+" + log.element3.ToString() + "%";
		summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element4)").GetComponent<UILabel>().text = "+" + log.element4.ToString() + "%";
	}

	private void updateUnitItem(GameObject unitItem, int id, string amount, string level)
	{
		string iconSprite = UISystem.iconFromStatusID(id);
		unitItem.GetComponent<UISprite>().spriteName = iconSprite;

		unitItem.transform.FindChild("Label (amount)").GetComponent<UILabel>().text = "x" + amount;
		unitItem.transform.FindChild("Label (level)").GetComponent<UILabel>().text = "LV. " + level;
	}

	private string getOutcomeString(TABattleLogData battleLog)
	{
		string outcomeString = string.Empty;

		// Outcome 1 means destroyed and 0 means attacked. Any other value leaves an empty string,
		// on which the replacements below have no effect.
		switch (battleLog.outcome)
		{
		case 1 :
			outcomeString = Localizable.parse ("MSG_AREA_DESTROYED");
			break;
		case 0 :
			outcomeString = Localizable.parse ("MSG_AREA_ATTACKED");
			break;
		}

		outcomeString = outcomeString.Replace ("<name>", battleLog.playerName);
		// The area name uses the titanType of the logData currently loaded, not a value stored on
		// the entry.
		outcomeString = outcomeString.Replace ("<area_name>", TAOperationData.getAreaName(SceneSystem.DATA.titanAssaultSystem.logData.titanType, battleLog.area));


		return outcomeString;
	}

	private string getOutcomeImageName(int result)
	{
		string outcomeString = string.Empty;

		// Uses the same outcome codes as getOutcomeString, and returns an empty sprite name for
		// any other value.
		switch (result)
		{
		case 1 :
			outcomeString = @"Common_Icon_TaLog_02";
			break;
		case 0 :
			outcomeString = @"Common_Icon_TaLog_01";
			break;
		}

		return outcomeString;
	}

	public static UITABattleLog create()
	{
		// Loads the prefab and instantiates it under the UISystem root. Awake then wires the panel
		// and Start hides it.
		UITABattleLog o = SceneSystem.ASSET.preLoadAsset<UITABattleLog>(PREFAB_NAME, AssetSystem.LoadAssetMode.RESOURCES);
		UITABattleLog g = GameObject.Instantiate(o) as UITABattleLog;
		g.transform.parent = UISystem.instance.transform;
		g.transform.ResetLocalRTS();
		return g;
	}
}
