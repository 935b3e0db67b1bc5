/*
 * Shows the player's attack log as a scrolling list and a summary panel for the selected entry.
 * organizeLogData merges the player's "map" entries, the "attackLog" entries and, if one is
 * active, the current noise star into the data node. It then stores the indices of the dated
 * entries in logOrder, newest first. createLog builds one row per shown index by cloning a hidden
 * template, naming each clone with its data index so a click can be mapped back to its entry. A
 * row click runs updateSummary, which fills the panel and sets replay_id, reward_id and
 * revenge_id; the replay, claim and revenge buttons then act on those ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class UIAttackLog : MonoBehaviour {

	/// <summary>
	/// Negative display codes, so they never equal the outcome values 1 (win) and 0 (lose) read
	/// from log entries and can be separate cases in the outcome switches.
	/// </summary>
	private const int WORLD_LOST = -1;
	private const int RETREAT = -2;
	private const int NOISE_STAR = -3;

	/// <summary>
	/// String keys of the fields inside each log entry's JSON object; "6" (date) and "7" (position,
	/// as "area,index") are also used as literals below.
	/// </summary>
	public const string LOG_DATA_ID_OUTCOME = "0";
	public const string LOG_DATA_ID_ATTACKER = "1";
	public const string LOG_DATA_ID_RESOURCE1 = "2";
	public const string LOG_DATA_ID_RESOURCE2 = "3";
	public const string LOG_DATA_ID_RESOURCE3 = "4";
	public const string LOG_DATA_ID_TROPHIES = "5";
	public const string LOG_DATA_ID_DATE = "6";
	public const string LOG_DATA_ID_POSITION = "7";
	public const string LOG_DATA_ID_REWARD = "14";
	public const string LOG_DATA_ID_REWARD_ID = "15";
	public const string LOG_DATA_ID_PLAYER_LEVEL = "16";
	public const string LOG_DATA_ID_PLAYER_TROPHIES = "17";
	public const string LOG_DATA_ID_CAPITAL_ID = "18";
	public const string LOG_DATA_ID_CAPITAL_LEVEL = "19";
	public const string LOG_DATA_ID_CAPITAL_HP = "20";
	public const string LOG_DATA_ID_CAPITAL_BEFORE_HP = "21";
	public const string LOG_DATA_ID_REWARD_MSG = "22";
	public const string LOG_DATA_ID_USE_UNIT = "23";
	public const string LOG_DATA_ID_USE_SKILL = "24";
	public const string LOG_DATA_ID_ALLIANCE = "25";
	public const string LOG_DATA_ID_REPLAY_ID = "30";
	public const string LOG_DATA_ID_ATTACKER_ID = "35";
	public const string LOG_DATA_ID_REVENGED = "36";
	public const string LOG_DATA_ID_ELEMENT_1 = "41";
	public const string LOG_DATA_ID_ELEMENT_2 = "42";
	public const string LOG_DATA_ID_ELEMENT_3 = "43";
	public const string LOG_DATA_ID_ELEMENT_4 = "44";
	public const string LOG_DATA_ID_ALIMENT_ELEMENT_1 = "45";
	public const string LOG_DATA_ID_ALIMENT_ELEMENT_2 = "46";
	public const string LOG_DATA_ID_ALIMENT_ELEMENT_3 = "47";
	public const string LOG_DATA_ID_ALIMENT_ELEMENT_4 = "48";
	public const string LOG_DATA_ID_INC_ID = "50";
	public const string LOG_DATA_ID_UNREAD = "51";

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this component; refresh
	/// does nothing while it is null.
	/// </summary>
	public static UIAttackLog instance = null;

	/// <summary>
	/// Merged entries from organizeLogData; logOrder values, row names and the index passed to
	/// updateSummary are all positions in this node.
	/// </summary>
	private JSONNode data = new JSONNode();

	private GalaxySystem galaxySystem;
	private GameObject summaryPanelAttack;
	private GameObject logItemClone;
	private GameObject deployedUnitsClone;

	private GameObject capitalShip;
	private GameObject scrollView;

	private GameObject claimRewardButton;
	private GameObject revengeButton;

	/// <summary>
	/// Row last clicked; its name is parsed back into a data index by the revenge case and compared
	/// in updateSummary to highlight it.
	/// </summary>
	private GameObject selectedLogItem;	

	/// <summary>
	/// Unit icons cloned for the current summary; destroyed and cleared on every updateSummary
	/// call.
	/// </summary>
	private List<GameObject> iconList = new List<GameObject>();

	private List<GameObject> logItems = new List<GameObject>();
	/// <summary>
	/// Indices into data in display order, newest first; entries without a usable date or type
	/// never appear here and so never get a row.
	/// </summary>
	private List<int> logOrder = new List<int>();

	/// <summary>
	/// These three ids describe the entry shown in the summary and are overwritten on every
	/// attack-entry selection; the button handlers read them later.
	/// </summary>
	private string reward_id = string.Empty;
	public string revenge_id = string.Empty;

	private string replay_id = string.Empty;
	private GameObject viewBattleButton;

	/// <summary>
	/// Every path below must exist under this object or FindChild returns null and the following
	/// dereference throws.
	/// </summary>
	void Awake(){
		instance = this;
		EventDelegate.Set(transform.FindChild("GameObject (logList)/Button (closeLog)").gameObject.GetComponent<UIButton>().onClick, buttonClickHandler);
		galaxySystem = SceneSystem.WORLD.GetComponent<GalaxySystem>();

		summaryPanelAttack = transform.FindChild("Panel (summary)/Panel (attack)").gameObject;
		summaryPanelAttack.SetActive(false);

		scrollView = transform.FindChild("GameObject (logList)/Panel (logList)").gameObject;
		logItemClone = scrollView.transform.FindChild("Sprite (logItem)").gameObject;
		// The template stays hidden; only its clones are shown as rows.
		logItemClone.SetActive(false);

		deployedUnitsClone = summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (units)/Sprite (icon)").gameObject;
		capitalShip = summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (capitalShip)").gameObject;

		// Any clicked button whose name matches no named case falls to the default case of
		// buttonClickHandler, which parses that name as a data index.
		EventDelegate.Set(logItemClone.GetComponent<UIButton>().onClick, buttonClickHandler);

		
	}

	// Use this for initialization
	void Start () {
		// Builds the list once, then hides the panel until it is opened.
		refresh();
		gameObject.SetActive(false);
	}

	void OnDestroy(){
		if(instance == this){
			instance = null;
		}
	}

	/// <summary>
	/// Rebuild order matters: organizeLogData must fill data and logOrder before createLog reads
	/// them.
	/// </summary>
	public static void refresh(){
		if(instance == null){
			return;
		}
		Debug.Log("refresh UIAttackLog");
		instance.organizeLogData();
		instance.createLog();
	}

	private void organizeLogData(){
		// The map is re-parsed from its text form, and the attack log entries are appended after
		// it, so map entries keep their original indices at the front of data.
		JSONNode allData = JSONNode.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["map"].ToString());

		JSONNode attackLogData = null;
		if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"] != null){
			attackLogData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"];
			for(int i=0; i<attackLogData.Count; i++){
				allData.Add(attackLogData[i]);
			}
		}

		//INSERT NOISE STAR (IF EXIST)
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Noise] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["noiseStatus"] != null)
		{
			JSONNode noiseData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Noise];
			JSONNode currentInfo = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["noiseStatus"];
			// The noise entry is looked up by its progress number used as a string key, e.g.
			// progress 3 reads noiseData["3"].
			int warpTargetIndex = currentInfo["progress"].AsInt;
            if (warpTargetIndex <= noiseData.Count)
			{
                string warpTargetID = "" + warpTargetIndex;
                JSONNode info = noiseData[warpTargetID];
				// Tags the entry so the type filter below and createLog treat it as a noise star.
				info.Add("type", "noise");
				
				if (info["escape"] != null)
				{
					// Only added while its escape time is still in the future.
					if (TimeSystem.UtcNow < DateTime.Parse(info["escape"].ToString()).ToUniversalTime())
					{
						allData.Add(info);
					}
				}
			}
		}

		data = allData;

		Dictionary<int, double> indexFromDate = new Dictionary<int, double> ();
		if (allData != null) {
			for(int i=0; i<allData.Count; i++){

				// Only untyped, npc, player and noise entries are considered; each needs a "6"
				// date or an "occupied" date to get a sort key.
				if(allData[i]["type"] == null || allData[i]["type"].ToString() == "npc" || allData[i]["type"].ToString() == "player" || allData[i]["type"].ToString() == "noise"){
					
					if (allData [i] ["6"] != null) {
						indexFromDate.Add (i, TimeSystem.stringDateToTimeSpan (allData [i] ["6"].ToString ()).TotalSeconds);
					} else if (allData [i] ["occupied"] != null) {
						indexFromDate.Add (i, TimeSystem.stringDateToTimeSpan (allData [i] ["occupied"].ToString ()).TotalSeconds);
					}
				}
			}
		}

		// Sorted ascending by seconds, then reversed, e.g. entries 0, 1, 2 at 100, 300, 200
		// seconds sort to [0, 2, 1] and display as [1, 2, 0].
		List<KeyValuePair<int, double>> sortedEntries = indexFromDate.ToList ();
		sortedEntries.Sort(
			delegate (KeyValuePair<int, double> firstPair,
				KeyValuePair<int, double> nextPair)
			{
				return firstPair.Value.CompareTo (nextPair.Value);
			}
		);

		logOrder.Clear ();
		foreach (KeyValuePair<int, double> entry in sortedEntries) {
			logOrder.Add (entry.Key);
		}
		logOrder.Reverse ();
	}

	private void createLog(){
		if(logItemClone == null || logOrder == null){
			Debug.Log("return");
			return;
		}

		// Old rows are destroyed before rebuilding so repeated refreshes do not stack duplicates.
		for(int i=0;i<logItems.Count;i++){
			Destroy(logItems[i]);
			
		}
		logItems.Clear();

		// Counts only rows actually created, so skipped entries leave no gap in the vertical
		// layout.
		int createdCount = 0;
		for(int i=0;i<logOrder.Count;i++){
			if(data[logOrder[i]]["6"] != null){
				int outCome = data[logOrder[i]][LOG_DATA_ID_OUTCOME].AsInt;
				// A win whose capital had 0 HP before the battle is labelled as the enemy fleeing;
				// the row's colour and icon still use the raw outcome.
				if(outCome == 1 && data[logOrder[i]][LOG_DATA_ID_CAPITAL_BEFORE_HP].AsInt == 0){
					outCome = RETREAT;
				}
				createLogItem(createdCount, logOrder[i], data[logOrder[i]]["6"], data[logOrder[i]][LOG_DATA_ID_OUTCOME].AsInt, outCome);
			
				createdCount++;
			} else if(data[logOrder[i]]["occupied"] != null && TimeSystem.timeInPast(data[logOrder[i]]["occupied"])){
				if(data[logOrder[i]]["type"].ToString() == "noise"){
					// An event value of 11 selects the larger noise title.
					createNoiseLogItem(createdCount, logOrder[i], data[logOrder[i]]["occupied"], data[logOrder[i]]["event"].AsInt == 11);
				}else{
					// A lost world uses WORLD_LOST for colour and icon and -1, which equals
					// WORLD_LOST, for the label.
					createLogItem(createdCount, logOrder[i], data[logOrder[i]]["occupied"], WORLD_LOST, -1);
				}
				createdCount++;
			}
		}
	}

	/// <summary>
	/// Dispatches on the clicked button's GameObject name; the default case assumes the name is a
	/// row's numeric data index.
	/// </summary>
	public void buttonClickHandler(){
		GameObject triggeredObj = UIButton.current.gameObject;
		switch(triggeredObj.name){
			case "Button (closeLog)":
				closeAttackLog();
				break;
			case "Button (claimReward)":
				// Runs before the server claim; both use reward_id as set by the last
				// updateSummary.
				updateClaimReward();
				SceneSystem.DATA.claimMapReward(reward_id);
				break;
			case "Button (viewBattle)":
				StartCoroutine(loadReplay());
				break;
			case "Button (revenge)":
				// An entry not yet revenged opens the diamond-cost prompt for revenge matching; an
				// already revenged one instead travels to the attacker's star.
				if(!data[int.Parse(selectedLogItem.name)][LOG_DATA_ID_REVENGED].AsBool) {
					UISystem.instance.panelPopup.AddComponent<DiamondUsable>().setTargetAndMode(DiamondUsable.MODE_REVENGE_MATCHING, gameObject);
				}else{
					summaryPanelAttack.SetActive(false);
					// The position field holds "area,index", e.g. "3,12" looks up star 12 in area
					// 3.
					GameObject starObj = galaxySystem.findStarGameObject(int.Parse(data[int.Parse(selectedLogItem.name)]["7"].ToString().Split (',')[0]), int.Parse(data[int.Parse(selectedLogItem.name)]["7"].ToString().Split (',')[1]));
					galaxySystem.selectedStar = starObj != null ? starObj.GetComponent<GalaxyStar>() : null;
					// Travel is refused unless the star found there still belongs to the attacker
					// stored in revenge_id.
					if(galaxySystem.selectedStar == null || galaxySystem.selectedStar._id != revenge_id) {
						UISystem.displayAnnouncement(Localizable.parse("MSG_NO_ENEMY_FOUND"));
						return;
					}
					galaxySystem.movePosition = starObj.transform.position;
					galaxySystem.selectedObj = starObj.GetComponent<BoxCollider>().gameObject;
					GalaxySystem.ATTACK_STAR_AREA_INDEX = int.Parse(data[int.Parse(selectedLogItem.name)]["7"].ToString().Split (',')[0]);
					GalaxySystem.ATTACK_STAR_INDEX = int.Parse(data[int.Parse(selectedLogItem.name)]["7"].ToString().Split (',')[1]);
					galaxySystem.moveAction = true;
				}
				break;
			default:
				selectedLogItem = triggeredObj;
				updateSummary(int.Parse(triggeredObj.name));
				break;
		}
	}

	/// <summary>
	/// Starts the transition, then waits one frame at a time until the socket reports nothing left
	/// to send before requesting the replay.
	/// </summary>
	private IEnumerator loadReplay(){
		SceneTransition.wipeIn();
		while(!WebSocketSystem.isSentAll()){
			yield return null;
		}
		SceneSystem.DATA.loadReplay(replay_id);
	}

	public void closeAttackLog(){
		UISystem.PHASE = UISystem.PHASE_NONE;
		summaryPanelAttack.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A selected row always gets the highlight colour; otherwise the colour follows the result,
	/// and any value with no case leaves the colour unchanged. WORLD_LOST and NOISE_STAR share one
	/// colour.
	/// </summary>
	private void setLogItemColor(GameObject go, int result, bool select){
		if (select) {
			TransformExtends.FindChild<UISprite> (go.transform, "Sprite (base)").color = new Color (0.196f, 0.423f, 0.427f);
		} else{
			switch(result){
			case WORLD_LOST:
				
				TransformExtends.FindChild<UISprite> (go.transform, "Sprite (base)").color = new Color (0.247f, 0.207f, 0.364f);
				break;
			case 1: //win
				
				TransformExtends.FindChild<UISprite> (go.transform, "Sprite (base)").color = new Color (0.031f, 0.243f, 0.294f);//8, 62, 75
				break;
			case 0: //lose
				
				TransformExtends.FindChild<UISprite> (go.transform, "Sprite (base)").color = new Color (0.05f, 0.345f, 0.411f);//13, 88, 105
				break;
			case NOISE_STAR:
			
			TransformExtends.FindChild<UISprite> (go.transform, "Sprite (base)").color = new Color (0.247f, 0.207f, 0.364f);
			break;
			}
		}
	}

	/// <summary>
	/// i is the row's slot and sortIndex its data index; rows are placed 64 units apart below the
	/// template, e.g. slot 2 sits 128 units lower.
	/// </summary>
	private void createLogItem(int i, int sortIndex, string date, int outcome, int battleResult){

		GameObject cloneObj = Instantiate (logItemClone) as GameObject;
		cloneObj.transform.parent = logItemClone.transform.parent;
		cloneObj.transform.localPosition = new Vector3 (logItemClone.transform.localPosition.x, logItemClone.transform.localPosition.y - (i*64), logItemClone.transform.localPosition.z);
		cloneObj.transform.localScale = Vector3.one;
		// The row name is the data index that click handling parses back.
		cloneObj.name = "" + sortIndex;
		setLogItemColor (cloneObj, outcome, false);

		cloneObj.transform.FindChild ("Label (event)").GetComponent<UILabel> ().text = getOutcomeString (battleResult, true);
		cloneObj.transform.FindChild ("Sprite (logItem)").GetComponent<UISprite> ().spriteName = getOutcomeImageName(outcome);
        cloneObj.transform.FindChild ("Label (time)").gameObject.AddComponent<UILogTimable> ().date =  date;

		// The reward marker stays only when both the reward amount and its id are present.
		if(data[sortIndex][LOG_DATA_ID_REWARD] == null || data[sortIndex][LOG_DATA_ID_REWARD_ID] == null){
			cloneObj.transform.FindChild ("Sprite (reward)").gameObject.SetActive(false);
		}
		cloneObj.SetActive (true);
		logItems.Add (cloneObj);
	}

	/// <summary>
	/// Laid out like createLogItem, but with fixed noise text and icon and never a reward marker.
	/// </summary>
	private void createNoiseLogItem(int i, int sortIndex, string date, bool gigaNoise){

		GameObject cloneObj = Instantiate (logItemClone) as GameObject;
		cloneObj.transform.parent = logItemClone.transform.parent;
		cloneObj.transform.localPosition = new Vector3 (logItemClone.transform.localPosition.x, logItemClone.transform.localPosition.y - (i*64), logItemClone.transform.localPosition.z);
		cloneObj.transform.localScale = Vector3.one;
		cloneObj.name = "" + sortIndex;
		setLogItemColor (cloneObj, NOISE_STAR, false);

		if(gigaNoise){
			cloneObj.transform.FindChild ("Label (event)").GetComponent<UILabel> ().text = Localizable.parse("MSG_NOISE_2_APPEARED_TITLE");			
		}else{
			cloneObj.transform.FindChild ("Label (event)").GetComponent<UILabel> ().text = Localizable.parse("MSG_NOISE_1_APPEARED_TITLE");
		}
		cloneObj.transform.FindChild ("Sprite (logItem)").GetComponent<UISprite> ().spriteName = "Eff_GalaxyMap_NoizEvent";
		
		cloneObj.transform.FindChild ("Label (time)").gameObject.AddComponent<UILogTimable> ().date =  date;
		cloneObj.transform.FindChild ("Sprite (reward)").gameObject.SetActive(false);
		
		cloneObj.SetActive (true);
		logItems.Add (cloneObj);
	}

	/// <summary>
	/// First re-colours every row so only the selected one is highlighted; noise rows take the
	/// occupied branch, whose colour equals theirs.
	/// </summary>
	private void updateSummary(int index){
		for (int i=0; i<logItems.Count; i++){
			GameObject logItem = logItems[i];
			if(data[int.Parse(logItem.name)]["6"] != null && TimeSystem.timeInPast(data[int.Parse(logItem.name)]["6"])){
				setLogItemColor (logItem, data[int.Parse(logItem.name)][LOG_DATA_ID_OUTCOME].AsInt,  logItem == selectedLogItem);
			}else if(data[int.Parse(logItem.name)]["occupied"] != null && TimeSystem.timeInPast(data[int.Parse(logItem.name)]["occupied"])){
				setLogItemColor (logItem, WORLD_LOST, logItem == selectedLogItem);		
			}
		}
			
		// Unit icons from the previously shown entry are removed before new ones are built.
		for(int i =0; i<iconList.Count; i++){
			Destroy(iconList[i]);
		}
		iconList.Clear();

		string eventString = string.Empty;

		// Occupied entries have no battle summary; selecting one hides the panel and moves the
		// galaxy view to that star, if it is found.
		if(data[index]["occupied"] != null){
			summaryPanelAttack.SetActive(false);
			GameObject starObj = galaxySystem.findStarGameObject(int.Parse(data[index]["area"]), int.Parse(data[index]["index"]));
			if(starObj != null){
				galaxySystem.movePosition = starObj.transform.position;
				galaxySystem.selectedStar = starObj.GetComponent<GalaxyStar>();
				galaxySystem.selectedObj = starObj.GetComponent<BoxCollider>().gameObject;
				GalaxySystem.ATTACK_STAR_AREA_INDEX = int.Parse(data[index]["area"]);
				GalaxySystem.ATTACK_STAR_INDEX = int.Parse(data[index]["index"]);
				galaxySystem.moveAction = true;
				
			}

		}else if(data[index]["6"] != null){
			summaryPanelAttack.SetActive(true);

			galaxySystem.selectedObj = null;
			galaxySystem.moveAction = true;

			//display attack log summary by type value
			int outCome = data[index][LOG_DATA_ID_OUTCOME].AsInt;
			if(outCome == 1 && data[index][LOG_DATA_ID_CAPITAL_BEFORE_HP].AsInt == 0){
				outCome = RETREAT;
			}
			eventString = getOutcomeString(outCome);

			// Reports the entry as read using its increment id and clears its unread flag in the
			// merged data.
			SceneSystem.DATA.setReadAttackLog(data[index][LOG_DATA_ID_INC_ID].AsInt);
			data[index][LOG_DATA_ID_UNREAD].Value = "false";
			if(data[index][LOG_DATA_ID_UNREAD].AsBool){
				SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["map"][index][LOG_DATA_ID_UNREAD].Value = "false";
			}

			summaryPanelAttack.transform.FindChild("Label (event)").GetComponent<UILabel>().text = eventString;
			summaryPanelAttack.transform.FindChild("Label (playerName)").GetComponent<UILabel>().text = data[index][LOG_DATA_ID_ATTACKER];
			summaryPanelAttack.transform.FindChild("Sprite (playerLevel)/Label (level)").GetComponent<UILabel>().text = data[index][LOG_DATA_ID_PLAYER_LEVEL];
			summaryPanelAttack.transform.FindChild("Label (trophies)").GetComponent<UILabel>().text = data[index][LOG_DATA_ID_PLAYER_TROPHIES];

			summaryPanelAttack.transform.FindChild("Panel (resource)/GameObject (resource1)/Label (resource)").GetComponent<UILabel>().text = data[index][LOG_DATA_ID_RESOURCE1];
			summaryPanelAttack.transform.FindChild("Panel (resource)/GameObject (resource2)/Label (resource)").GetComponent<UILabel>().text = data[index][LOG_DATA_ID_RESOURCE2];
			summaryPanelAttack.transform.FindChild("Panel (resource)/GameObject (resource3)/Label (resource)").GetComponent<UILabel>().text = data[index][LOG_DATA_ID_RESOURCE3];

			UILabel trophyResourceLabel = summaryPanelAttack.transform.FindChild("Panel (resource)/GameObject (trophies)/Label (resource)").GetComponent<UILabel>();
			// Shown as an absolute value, so the label carries no sign for gained or lost
			// trophies.
			trophyResourceLabel.text = Mathf.Abs(data[index][LOG_DATA_ID_TROPHIES].AsInt).ToString();

			// Wins and retreats label the resources as gained; losses label them as stolen.
			if(outCome == RETREAT || outCome == 1){
				summaryPanelAttack.transform.FindChild("Label (resourcesLostTitle)").GetComponent<UILabel>().text = Localizable.parse("GAINED_LABEL");
			}else{
				summaryPanelAttack.transform.FindChild("Label (resourcesLostTitle)").GetComponent<UILabel>().text = Localizable.parse("MSG_STOLEN_RESOURCES");
			}

			bool disableViewBattle = false;

			// The replay button is hidden when more than 259200 seconds (3 days) separate now from
			// the attack date, or when the entry has no replay id.
			TimeSpan timeSinceAttack = TimeSystem.stringDateDiff(TimeSystem.addTimeToNow(0,0,0,0), data[index]["6"].ToString());
			if(timeSinceAttack.TotalSeconds > 259200d){
				disableViewBattle = true;
			}

			// The summary buttons are looked up and wired to buttonClickHandler on first use only.
			if(viewBattleButton == null){
				viewBattleButton = summaryPanelAttack.transform.FindChild("Button (viewBattle)").gameObject;
				EventDelegate.Set (viewBattleButton.GetComponent<UIButton> ().onClick, buttonClickHandler);
			}
			if(data[index][LOG_DATA_ID_REPLAY_ID] == null  || disableViewBattle){
				viewBattleButton.SetActive(false);
				replay_id = string.Empty;
			}else{
				viewBattleButton.SetActive(true);
				replay_id = data[index][LOG_DATA_ID_REPLAY_ID];
			}

			if(claimRewardButton == null){
				claimRewardButton = summaryPanelAttack.transform.FindChild("Button (claimReward)").gameObject;
				EventDelegate.Set (claimRewardButton.GetComponent<UIButton> ().onClick, buttonClickHandler);
			}
			if(data[index][LOG_DATA_ID_REWARD] != null && data[index][LOG_DATA_ID_REWARD_ID] != null){
				claimRewardButton.transform.FindChild("Label (diamonds)").GetComponent<UILabel>().text = data[index][LOG_DATA_ID_REWARD].ToString();
				claimRewardButton.SetActive(true);
				reward_id = data[index][LOG_DATA_ID_REWARD_ID].ToString();
			} else{
				claimRewardButton = summaryPanelAttack.transform.FindChild("Button (claimReward)").gameObject;
				claimRewardButton.SetActive(false);
				reward_id = string.Empty;
			}

			if(revengeButton == null){
				revengeButton = summaryPanelAttack.transform.FindChild("Button (revenge)").gameObject;
				EventDelegate.Set (revengeButton.GetComponent<UIButton> ().onClick, buttonClickHandler);
			}
			// Revenge is offered only when the settings enable it, the raw outcome is a loss (0),
			// and the entry has both an attacker id and a revenged flag.
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["revenge"]["enabled"] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["revenge"]["enabled"].AsBool && data[index][LOG_DATA_ID_OUTCOME].AsInt == 0
				&& data[index][LOG_DATA_ID_ATTACKER_ID] != null && data[index][LOG_DATA_ID_REVENGED] != null){
				revengeButton.SetActive(true);
				revenge_id = data[index][LOG_DATA_ID_ATTACKER_ID].ToString();
			} else{
				revengeButton.SetActive(false);
				revenge_id = string.Empty;
			}


			//display capital ships
			TransformExtends.FindChild<UISprite>(capitalShip.transform, "Sprite (icon)").spriteName = UISystem.iconFromStatusID(int.Parse(data[index][LOG_DATA_ID_CAPITAL_ID]));
			// HP fields are percentages turned into fill fractions, e.g. 75 becomes 0.75; the
			// after and before bars are drawn together.
			TransformExtends.FindChild<UILabel>(capitalShip.transform, "Sprite (icon)/Label (level)").text = "LV." + data[index][LOG_DATA_ID_CAPITAL_LEVEL];
			TransformExtends.FindChild<UISprite>(capitalShip.transform, "GameObject (health)/Sprite (healthBar)").fillAmount = data[index][LOG_DATA_ID_CAPITAL_HP].AsInt / 100f;
			TransformExtends.FindChild<UISprite>(capitalShip.transform, "GameObject (health)/Sprite (healthBarBefore)").fillAmount = data[index][LOG_DATA_ID_CAPITAL_BEFORE_HP].AsInt / 100f;

			// The message is hidden when the entry has no reward message or the enemy fled.
			if(data[index][LOG_DATA_ID_REWARD_MSG].AsInt == 0 || outCome == RETREAT){
				summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/Label (message)").gameObject.SetActive(false);
			}else{
				summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/Label (message)").gameObject.SetActive(true);
			}

			// Bonuses are fractions shown as rounded percentages, e.g. 0.25 becomes "+25%".
			summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element1)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ELEMENT_1].AsFloat * 100f) + "%";
			summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element2)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ELEMENT_2].AsFloat * 100f) + "%";
			summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element3)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ELEMENT_3].AsFloat * 100f) + "%";
			summaryPanelAttack.transform.FindChild("Panel (unitDeployed)/GameObject (bonus)/Label (element4)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ELEMENT_4].AsFloat * 100f) + "%";
			deployedUnitsClone.SetActive(true);

			// Skills and units are merged by an "id_level" key and their amounts summed, e.g. a
			// skill 5 at level 2 with amount 3 and a unit 5 at level 2 with amount 4 give "5_2" =
			// 7.
			Hashtable unitCount = new Hashtable();
			var unit_skillCount = data[index][LOG_DATA_ID_USE_SKILL].Count;
			for(int j=0; j<unit_skillCount; j++ ){
				int id = data[index][LOG_DATA_ID_USE_SKILL][j]["id"].AsInt;
				int level = data[index][LOG_DATA_ID_USE_SKILL][j]["level"].AsInt;
				if(unitCount[id+"_"+level] == null){
					unitCount.Add(id+"_"+level, data[index][LOG_DATA_ID_USE_SKILL][j]["amount"].AsInt);
				}else{
					unitCount[id+"_"+level] = (int)unitCount[id+"_"+level] + data[index][LOG_DATA_ID_USE_SKILL][j]["amount"].AsInt;
				}
			}
			var unitIdCount = data[index][LOG_DATA_ID_USE_UNIT].Count;
			for(int j=0; j<unitIdCount; j++ ){
				int id = data[index][LOG_DATA_ID_USE_UNIT][j]["id"].AsInt;
				int level = data[index][LOG_DATA_ID_USE_UNIT][j]["level"].AsInt;
				if(unitCount[id+"_"+level] == null){
					unitCount.Add(id+"_"+level, data[index][LOG_DATA_ID_USE_UNIT][j]["amount"].AsInt);
				}else{
					unitCount[id+"_"+level] = (int)unitCount[id+"_"+level] + data[index][LOG_DATA_ID_USE_UNIT][j]["amount"].AsInt;
				}
			}

			// The template is active while being cloned so the clones are active, and it is hidden
			// again afterwards. Icons sit 65 units apart, in Hashtable key order, which is not
			// defined.
			int unitItemCount = 0;
			foreach(string key in unitCount.Keys){
				
				GameObject unitItem = Instantiate(deployedUnitsClone) as GameObject;
				unitItem.transform.parent = deployedUnitsClone.transform.parent;
				unitItem.transform.localPosition = deployedUnitsClone.transform.localPosition + new Vector3(unitItemCount*65f, 0,0);
				unitItem.transform.localScale = Vector3.one;
				iconList.Add(unitItem);

				// Splits the key back into its id and level parts.
				string[] keys = key.Split('_');
				int unitId = int.Parse(keys[0]);
				string level = keys[1];

				updateUnitItem(unitItem, unitId, unitCount[key].ToString(), level);

				unitItemCount++;
			}
			deployedUnitsClone.SetActive(false);

			GameObject allianceObject = summaryPanelAttack.transform.FindChild("Panel (alliance)").gameObject;
			// The alliance panel is shown only when the entry carries alliance data.
			if(data[index][LOG_DATA_ID_ALLIANCE] == null){
				allianceObject.SetActive(false);
			}else{
				allianceObject.SetActive(true);
				TransformExtends.FindChild<UILabel>(allianceObject.transform, "GameObject (playerInfo)/Label (playerName)").text = data[index][LOG_DATA_ID_ALLIANCE]["playerName"];
				TransformExtends.FindChild<UILabel>(allianceObject.transform, "GameObject (playerInfo)/Sprite (playerLevel)/Label (level)").text = data[index][LOG_DATA_ID_ALLIANCE]["playerLevel"];
				TransformExtends.FindChild<UISprite>(allianceObject.transform, "GameObject (capitalShip)/Sprite (icon)").spriteName = UISystem.iconFromStatusID(int.Parse(data[index][LOG_DATA_ID_ALLIANCE]["capitalID"]));
				TransformExtends.FindChild<UILabel>(allianceObject.transform, "GameObject (capitalShip)/Sprite (icon)/Label (level)").text = "LV." + data[index][LOG_DATA_ID_ALLIANCE]["capitalLevel"];
				TransformExtends.FindChild<UISprite>(allianceObject.transform, "GameObject (capitalShip)/GameObject (health)/Sprite (healthBar)").fillAmount = data[index][LOG_DATA_ID_ALLIANCE]["capitalHP"].AsInt / 100f;
				TransformExtends.FindChild<UISprite>(allianceObject.transform, "GameObject (capitalShip)/GameObject (health)/Sprite (healthBarBefore)").fillAmount = data[index][LOG_DATA_ID_ALLIANCE]["beforeCapitalHP"].AsInt / 100f;

				allianceObject.transform.FindChild("GameObject (bonus)/Label (element1)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ALIMENT_ELEMENT_1].AsFloat * 100f) + "%";
				allianceObject.transform.FindChild("GameObject (bonus)/Label (element2)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ALIMENT_ELEMENT_2].AsFloat * 100f) + "%";
				allianceObject.transform.FindChild("GameObject (bonus)/Label (element3)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ALIMENT_ELEMENT_3].AsFloat * 100f) + "%";
				allianceObject.transform.FindChild("GameObject (bonus)/Label (element4)").GetComponent<UILabel>().text = "+" + Mathf.RoundToInt(data[index][LOG_DATA_ID_ALIMENT_ELEMENT_4].AsFloat * 100f) + "%";
			}
		}
	}

	/// <summary>
	/// Sets the icon from the status id and prefixes the amount with "x" and the level with "LV. ".
	/// </summary>
	private void updateUnitItem(GameObject unitItem, int id, string amount, string level){
		string icon = UISystem.iconFromStatusID(id);
		unitItem.GetComponent<UISprite>().spriteName = icon;
		unitItem.transform.FindChild("Label (amount)").GetComponent<UILabel>().text = "x" + amount;
		unitItem.transform.FindChild("Label (level)").GetComponent<UILabel>().text = "LV. "+ level;
	}

	/// <summary>
	/// titleString picks the short title text used on rows; any result without a case, such as
	/// NOISE_STAR, returns an empty string.
	/// </summary>
	private string getOutcomeString(int result, bool titleString = false){
		string outCome = string.Empty;
		switch (result){
			case RETREAT:
				if(titleString){
					outCome = Localizable.parse("MSG_ENEMY_FLED_TITLE");
				} else { 	
					outCome = Localizable.parse("MSG_ENEMY_FLED");
				}
				break;
			case WORLD_LOST:
				if(titleString){
					outCome = Localizable.parse("MSG_BASE_LOST_TITLE");
				}else{
					outCome = Localizable.parse("MSG_BASE_LOST");
				}
				break;
			case 1:
				if(titleString){
					outCome = Localizable.parse("MSG_BASE_DEFENDED_TITLE");
				}else{
					outCome = Localizable.parse("MSG_BASE_DEFENDED");
				}
				break;
			case 0:
				if(titleString){
					outCome = Localizable.parse("MSG_BASE_DEFEATED_TITLE");
				}else{
					outCome = Localizable.parse("MSG_BASE_DEFEATED");
				}
				break;
		}
		return outCome;
	}
	/// <summary>
	/// Maps only the raw outcomes and WORLD_LOST to icons; any other value gives an empty sprite
	/// name.
	/// </summary>
	private string getOutcomeImageName(int result){
		string outCome = string.Empty;
		switch (result){
			case WORLD_LOST:
				outCome = "Common_Icon_CommanderLog_04";
				break;
			case 1:
				outCome = "Common_Icon_CommanderLog_01";
				break;
			case 0:
				outCome = "Common_Icon_CommanderLog_02";
				break;
		}
		return outCome;
	}

	/// <summary>
	/// Relies on updateSummary having looked up claimRewardButton. Hides the button and the
	/// selected row's reward marker, then handles every attack log entry whose reward id matches
	/// reward_id.
	/// </summary>
	public void updateClaimReward(){
		claimRewardButton.SetActive(false);

		if(selectedLogItem != null) {
			Transform reward = selectedLogItem.transform.FindChild("Sprite (reward)");
			if (reward != null) {
				reward.gameObject.SetActive(false);
			}
		}

		for(int i= 0 ; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"].Count ; i++) {
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_REWARD_ID] == null) {
				continue;
			}
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_REWARD_ID] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_REWARD_ID].ToString() == reward_id) {
				// The collect effect starts one unit nearer on z than the button, and its diamond
				// count is capped at 15, e.g. a reward of 40 animates 15.
				if(galaxySystem != null && galaxySystem.environmentGalaxy != null) {
					Vector3 F_npos = claimRewardButton.transform.position;
					F_npos.z--;
					int ddValue = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_REWARD].AsInt;
					if(15 < ddValue) {
						ddValue = 15;
					}
					DiamondCollectEffect F_dcollect = SceneSystem.WORLD.AddComponent<DiamondCollectEffect>();
					F_dcollect.setEffect2d(null, F_npos, ddValue);
				}
				// Removing both fields keeps the reward marker and claim button off this entry on
				// later rebuilds.
				SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i].Remove(LOG_DATA_ID_REWARD);
				SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i].Remove(LOG_DATA_ID_REWARD_ID);
			}
		}
	}

	/// <summary>
	/// Marks every attack log entry whose attacker id matches revenge_id as revenged, so the
	/// revenge button later travels to the star instead of prompting again, then hides the summary.
	/// </summary>
	public void updateRevenge() {
		for(int i = 0 ; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"].Count ; i++) {
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_ATTACKER_ID] == null) {
				continue;
			}
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_ATTACKER_ID] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_ATTACKER_ID].ToString() == revenge_id) {
				SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["attackLog"][i][LOG_DATA_ID_REVENGED].Value = "true";
			}
		}
		summaryPanelAttack.SetActive(false);
	}
}
