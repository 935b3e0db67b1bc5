/*
 * Shows a profile panel for the local player or another player, with name, level, alliance details
 * and a grid of drone, skill and ship icons. open picks the data slot (playerType) and either
 * draws at once or subscribes refreshPlayerDataView to the enemy-data-loaded event and requests
 * that player by id. refreshPlayerDataView fills the labels from that slot, rebuilds the grid
 * through createDroneAndSkills, then unsubscribes itself. allianceClick reads the same slot to
 * decide whether to open the alliance panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Profile : MonoBehaviour {

	/// <summary>
	/// Container for the profile content; it stays hidden until refreshPlayerDataView runs, so a
	/// pending load never shows stale values.
	/// </summary>
	[SerializeField] GameObject			viewRoot		= null;
	[SerializeField] PlayerDataParts	playerDataParts	= new PlayerDataParts();

	/// <summary>
	/// Slot passed to getPlayerInfoData, getResearchUpgradeData and getUnlockDroneTable: 0 for the
	/// local player, 1 for anyone else.
	/// </summary>
	private int playerType = 0;

	#region Initialize
	void Awake() {
	}
	#endregion

	#region Main
	public void open(string player_id) {
		gameObject.SetActive(true);
		viewRoot.SetActive(false);

		// A match with the first Player entry's _id means the local player's own profile.
		if( player_id == SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["_id"].ToString() ) {
			playerType = 0;
			refreshPlayerDataView();
		}
		else if( SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy]!=null && player_id == SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["_id"].ToString() ) {
			// The Enemy slot already holds this id, so no request is needed.
			playerType = 1;
			refreshPlayerDataView();
		}
		else {
			playerType = 1;
			// The handler is attached before the request so the load event reaches it;
			// refreshPlayerDataView detaches it once it has run.
			SceneSystem.DATA.ENEMY_DATA_LOADED_EVENT += refreshPlayerDataView;
			SceneSystem.DATA.getPlayerByUid(player_id, "player", SceneSystem.SCENE);			
		}
	}

	public void close() {
		gameObject.SetActive(false);
	}

	public void allianceClick() {
		PlayerInfoData playerInfo = SceneSystem.DATA.getPlayerInfoData(playerType);

		// An alliance value of "-1" means no alliance. Only two cases act: the local player
		// without one opens the panel, and another player with one opens it searching that
		// alliance; all other cases do nothing.
		if( playerInfo.alliance == "-1" ) {
			if( playerType == 0 ) {
				close();
				SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)");	
			}
		}
		else {
			if( playerType != 0 ) {
				close();
				UIAllianceSystem.searchAllianceID = playerInfo.alliance;
				SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)");	
			}
		}
	}
	#endregion

	#region Player Info Method
	public void refreshPlayerDataView() {
		viewRoot.SetActive(true);

		PlayerInfoData playerInfo = SceneSystem.DATA.getPlayerInfoData(playerType);

		playerDataParts.playerNameLabel.text	= playerInfo.name;
		playerDataParts.playerLevelLabel.text	= playerInfo.level.ToString();
		playerDataParts.winPointLabel.text		= playerInfo.winPoint.ToString();
		// The localized text carries an <exp> placeholder that is replaced by the remaining
		// experience.
		playerDataParts.expLabel.text			= Localizable.parse("MSG_EXP_TO_NEXT_LEVEL").Replace("<exp>", playerInfo.restExp.ToString());

		// Alliance Informatioin
		if( playerInfo.alliance == "-1" ) {
			playerDataParts.allianceName.text	= string.Empty;
			playerDataParts.alliancePost.text	= string.Empty;
			
			// The join button appears only on the local player's profile, and only once slot 0 has
			// built an alliance hall.
			if( SceneSystem.DATA.didBuildAllianceHall(0) && playerType == 0 ) {
				playerDataParts.allianceButton.SetActive(true);
				playerDataParts.allianceButton.transform.Find("Label").GetComponent<UILabel>().text = 
					Localizable.parse("BUTTON_JOIN_ALLIANCE");
			}
			else {
				playerDataParts.allianceButton.SetActive(false);				
			}
		}
		else {
			playerDataParts.allianceName.text	= playerInfo.allianceName;
			
			// Only leaders and subleaders get a position line; other ranks leave it empty.
			if( playerInfo.allianceRank == UIAllianceSystem.ALLIANCE_MEMBER_TYPE_SUBLEADER ||
				playerInfo.allianceRank == UIAllianceSystem.ALLIANCE_MEMBER_TYPE_LEADER ) {
				playerDataParts.alliancePost.text	= Localizable.parse("MSG_ALLIANCE_POSITION") + ": " + UIAllianceSystem.getMemberTypeString(playerInfo.allianceRank);
			}
			else {
				playerDataParts.alliancePost.text	= string.Empty;
			}
			
			// The view button is hidden when the shown alliance is the local player's own (which
			// covers viewing yourself) or when the local player has no alliance hall.
			if( playerInfo.alliance == SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"].ToString() || !SceneSystem.DATA.didBuildAllianceHall(0) ) {
				playerDataParts.allianceButton.SetActive(false);
			}
			else {
				playerDataParts.allianceButton.SetActive(true);
				playerDataParts.allianceButton.transform.Find("Label").GetComponent<UILabel>().text = Localizable.parse("BUTTON_VIEW_ALLIANCE");
			}			
		}
				
		// Drone and Skill Informatioin	
		createDroneAndSkills();

		SceneSystem.DATA.ENEMY_DATA_LOADED_EVENT -= refreshPlayerDataView;
	}

	private void createDroneAndSkills() {
		// 배치된 아이템은 제거
		foreach( Transform item in playerDataParts.grid.transform ) {
			// The three templates live in the grid and are kept; every other child is an earlier
			// clone. Destroy takes effect at the end of the frame, so deactivating hides them at
			// once.
			if( item == playerDataParts.itemDroneOrSkill || item == playerDataParts.itemShip || item == playerDataParts.itemBlank) { continue; }
			item.gameObject.SetActive(false);
			Destroy(item.gameObject);
		}
		
		List<ResearchData> researchData = SceneSystem.DATA.getResearchUpgradeData(playerType);
		Dictionary<int, int> itemIDList = new Dictionary<int, int>();
		Dictionary<int, string> itemMatchList = new Dictionary<int, string>();
		Dictionary<int, bool> itemIsUnlocked = new Dictionary<int, bool>();
		UnlockDroneTableData unlockDroneTable = SceneSystem.DATA.getUnlockDroneTable(playerType);
		
		List<int> unlockDroneOrderList = new List<int>(unlockDroneTable.getUnlockOrder());

		int droneIndex = 0;
		// 드론 및 스킬 아이템을 배치하기 위해서 Sprite 오브젝트를 임시로 활성화		
		playerDataParts.itemDroneOrSkill.gameObject.SetActive(true);
		// Clones copy the template's active state, so all templates are turned on here and off
		// again after the loop.
		playerDataParts.itemShip.gameObject.SetActive(true);
		playerDataParts.itemBlank.gameObject.SetActive(true);
		
		foreach( ResearchData research in researchData ) {
			int type = Status.getIDType(research.id);

			if( type == Status.ID_TYPE_DRONE ) {
				// Dictionary.Add throws on a repeated id, so each research id must appear once.
				itemIDList.Add(research.id, research.level);
				int index = unlockDroneOrderList.IndexOf(research.id);
				if( index<0 ) { index=99; }
				// Names start with a group digit (1 drones, 2 blanks, 3 ships and skills) and then
				// an order number; a drone at unlock position 4 becomes "1itemDrone04", and one
				// missing from the order gets 99.
				itemMatchList.Add(research.id, string.Format("1itemDrone{0:00}", index));
				itemIsUnlocked.Add(research.id, unlockDroneTable.checkUnlockFromID(research.id));
				droneIndex++;
			}
			else if( type == Status.ID_TYPE_SKILL ) {
				// Skill-type entries must be ResearchSkillData for the fields below to be read.
				ResearchSkillData researchSkillData = research as ResearchSkillData;
				itemIDList.Add(research.id, research.level);
				itemMatchList.Add(research.id, String.Format("3itemShip{0:00}-Skill{1:00}",researchSkillData.pairShipID,researchSkillData.id));
				// A skill counts as unlocked only if its ship is owned and the ship level meets
				// the requirement.
				itemIsUnlocked.Add(research.id, researchSkillData.hasPairShip && researchSkillData.currentShipLevel >= researchSkillData.requireShipLevel);

				// Several skills can share one ship, so the ship entry is added only once. Ship 5
				// gives "3itemShip05", which sorts before its skill "3itemShip05-Skill12".
				if( !itemIDList.ContainsKey( researchSkillData.pairShipID ) ) {
					itemIDList.Add(researchSkillData.pairShipID, researchSkillData.currentShipLevel);
					itemMatchList.Add(researchSkillData.pairShipID, String.Format("3itemShip{0:00}",researchSkillData.pairShipID));
					itemIsUnlocked.Add(researchSkillData.pairShipID, researchSkillData.hasPairShip);
				}
			}
		}
		
		Debug.Log (droneIndex.ToString());

		int count = droneIndex % 3;
		// Pads drones to a multiple of three: 7 drones give count 1 and ynum 2, adding blanks with
		// keys -1 and -2; 6 drones add none.
		int ynum = (3 - count) % 3;
		
		if( ynum != 0 ) {
			for(int i=1; i<=ynum; i++) {
				itemIDList.Add(-i, 0);
				itemMatchList.Add(-i, "2itemBlank");
			}		
		}
		
		foreach( KeyValuePair<int, int> item in itemIDList ) {
			int type = Status.getIDType(item.Key);
			Transform targetItem = null;
			bool isBlank = false;
			
			// Keys below zero are the padding entries added above.
			if( item.Key < 0 ) { // Blank
				isBlank = true;
				targetItem = playerDataParts.itemBlank;
			}
			else if( type == Status.ID_TYPE_DRONE || type == Status.ID_TYPE_SKILL ) { // Drone Item
				targetItem = playerDataParts.itemDroneOrSkill;
			}
			else { // Ship Item
				targetItem = playerDataParts.itemShip;
			}
			
			Transform itemDroneOrSkillItem = ((Transform) UnityEngine.Object.Instantiate(targetItem));
			// Assigning parent keeps the world transform, which is why localScale is reset to one
			// below.
			itemDroneOrSkillItem.parent = targetItem.parent;
			
			if( !isBlank ) {
				UISprite itemIcon = itemDroneOrSkillItem.FindChild<UISprite>("Sprite (icon)");
				itemIcon.spriteName = UISystem.iconFromStatusID(item.Key);
				UILabel itemLevel = itemDroneOrSkillItem.FindChild<UILabel>("Label (level)");
				
				// Locked items are grayed and their level label is hidden.
				if( !itemIsUnlocked[item.Key] ) {
					itemIcon.color = Color.gray;
					itemLevel.gameObject.SetActive(false);
				}
				else {
					itemLevel.text = string.Format("Lv.{0}", item.Value);
				}
			}
			itemDroneOrSkillItem.localScale = Vector3.one;
			itemDroneOrSkillItem.name = itemMatchList[item.Key];
		}
		
		playerDataParts.itemDroneOrSkill.gameObject.SetActive(false);
		playerDataParts.itemShip.gameObject.SetActive(false);
		playerDataParts.itemBlank.gameObject.SetActive(false);
		// Reposition runs after the templates are hidden again, so the grid lays out the clones.
		playerDataParts.grid.Reposition();

		// Fits a collider on viewRoot around the rebuilt content.
		NGUITools.AddWidgetCollider(viewRoot.gameObject);
	}
	#endregion

	#region Player Info Parts
	/// <summary>
	/// Inspector-assigned references; the three item Transforms are templates inside grid, cloned
	/// for each entry and never destroyed.
	/// </summary>
	[Serializable] public class PlayerDataParts {
		public UILabel		playerNameLabel			= null;
		public UILabel		playerLevelLabel		= null;
		public UILabel		expLabel				= null;
		public UILabel		winPointLabel			= null;
		
		public UILabel		allianceName			= null;
		public UILabel		alliancePost			= null;
		public GameObject	allianceButton			= null;

		public Transform	itemDroneOrSkill		= null;
		public Transform	itemShip				= null;
		public Transform	itemBlank				= null;

		public UIGrid		grid					= null;
	}
	#endregion
}
