/*
 * Builds and runs the research menu as a scrolling grid of buttons, one per research entry from
 * SceneSystem.DATA. Awake locates the hidden template button, Start finds the ResearchFacility,
 * and openResearch clears and rebuilds the grid before playing a pop-in tween. Each entry gets
 * either a cost label or a caution message, and is enabled only when no caution applies. The
 * researchButtons list ties each spawned button back to its research id, so buttonClickHandler can
 * open the matching upgrade or info panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIResearchSystem : MonoBehaviour{
	/// <summary>
	/// Entries from the most recent rebuild, in the same order as the buttons spawned from them.
	/// </summary>
	List<ResearchData> researchList;

	/// <summary>
	/// Links one spawned button to its research id and its info child, so a click can be traced
	/// back to the research entry.
	/// </summary>
	private struct ResearchButton{
		public GameObject gameObject;
		public UILabel priceLabel;

		public int id;// 연구 id
		public GameObject infoButton;
	}

	public string selectionID = string.Empty;
	public string researchCost = string.Empty;
	public string researchTime = string.Empty;
	public string researchLevel = string.Empty;
	public string built = string.Empty;

	public int currentResearchID;
	public int lastResearchID;
	public GameObject researchObject;
	
	Hashtable hash;
	
	/// <summary>
	/// Template row that every research button is cloned from; it stays inactive except while
	/// clones are being made.
	/// </summary>
	[SerializeField]GameObject cloneItem;
	
	/// <summary>
	/// Buttons that currently exist, in creation order; destroyAndRebuild empties and refills this
	/// list.
	/// </summary>
	private List<ResearchButton> researchButtons = new List<ResearchButton>();
	
	private ResearchFacility researchFacility;
	
	void Awake(){
		// Awake runs before Start, so the template is found before openResearch builds from it.
		cloneItem = transform.FindChild("Panel (researchButtons)/Button (item)").gameObject;
	}
	
	void Start(){
		// This must be assigned before openResearch, because the rebuild reads isResearching and
		// the current research id from it.
		researchFacility = FindObjectOfType<ResearchFacility>();
		openResearch();
	}
	
	void destroyAndRebuild(){
	
		Debug.Log("destroyAndRebuild");

		// Destroy only takes effect at the end of the frame, so each old button is deactivated
		// first to hide it before the new ones are laid out.
		foreach(ResearchButton button in researchButtons){
			button.gameObject.SetActive(false);
			Destroy(button.gameObject);
		}

		researchButtons.Clear();
		
		addAvailableResearchButtons();
	}// destroyAndRebiuld

	void addAvailableResearchButtons(){
		Debug.Log("addAvailableResearchButtons");
		researchList = SceneSystem.DATA.getResearchUpgradeData(0);
	
		int researchLevel = SceneSystem.DATA.getResearchLevel(0);
		int starCommandLevel = SceneSystem.DATA.getStarCommandLevel(0);
		int stockCount = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource1"].AsInt;

		// -1 is never a research id, so no entry is marked in progress while nothing is being
		// researched.
		int researchingID = -1;
		if(researchFacility.isResearching){
			researchingID = (int)researchFacility.currentResearchStatus.id;
		}
		
		bool isResearching = false;

		// Clones copy the template's active state, so the template is switched on while copying
		// and switched off again after the loop.
		cloneItem.SetActive(true);
		for(int i=0; i<researchList.Count; i++){

			isResearching = false;

			int status_id = researchList[i].id;
			if(status_id == researchingID){ isResearching = true; }
			
			ResearchButton researchButton = new ResearchButton();
			researchButton.gameObject = Instantiate(cloneItem) as GameObject;
			// Clones go under the same grid parent as the template, and the scale is reset to one
			// after reparenting.
			researchButton.gameObject.transform.parent = cloneItem.transform.parent;
			researchButton.gameObject.transform.localScale = Vector3.one;
			researchButton.gameObject.name = "Button (research)" + i;

			researchButton.id = status_id;
				
			researchButton.priceLabel 
				= researchButton.gameObject.transform.FindChild<UILabel>("Label (cost)");

			researchButton.infoButton = researchButton.gameObject.transform.FindChild("Button (info)").gameObject;

			researchButtons.Add(researchButton);

			
			
			// 버튼 배경 이미지 선택
			// 기본값이 false고 조건을 충족하면 true로 바꾼다.
			int requireResearchLevel = researchList[i].requireResearchLevel;
			bool isResearchFacilityLevelUp = false;
			Color costTextColour = Color.white;
			string costText = string.Empty;
			string cationText = string.Empty;

			// The caution checks run in order and each later match overwrites the earlier text, so
			// a star command or ship-level message replaces the in-progress or facility-level
			// message.
			if(isResearching){
				cationText = Localizable.parse("MSG_UPGRADE_IN_PROGRESS");
			}else if(requireResearchLevel > researchLevel){
				cationText = Localizable.parse("MSG_LEVEL_UP_RF").Replace("<level>", requireResearchLevel.ToString());
			}

			if(researchList[i] is ResearchStructureData){
				ResearchStructureData data = researchList[i] as ResearchStructureData;
			
				if(data.requireStarCommandLevel > starCommandLevel){
					cationText = Localizable.parse("MSG_LEVEL_UP_SC").Replace("<level>", data.requireStarCommandLevel.ToString());
				}
			}else if(researchList[i] is ResearchSkillData){
				ResearchSkillData data = researchList[i] as ResearchSkillData;

				if(!data.hasPairShip){
					cationText = Localizable.parse("MSG_LOCKED_CAPITALCHIP");
				}else if(data.requireShipLevel > data.currentShipLevel){
					cationText = Localizable.parse("MSG_LEVEL_UP_CS").Replace("<level>", data.requireShipLevel.ToString());
				}
			}

			// 최대 레벨 체크
			if(researchList[i].maxLevel){
				cationText = Localizable.parse("MSG_LOCKED_MAX_LEVEL");
			}

			// An empty caution is the only case that enables the button and shows a price.
			if(string.IsNullOrEmpty(cationText)){
				isResearchFacilityLevelUp = true;
				costText = researchList[i].cost.ToString();

				// 자원 소모 비용 문자열 설정
				if(stockCount < researchList[i].cost){
					costTextColour = Color.red;
				}else{
					costTextColour = Color.white;
				}
			}

			updateButtonSprite(researchButton.gameObject, researchList[i], isResearchFacilityLevelUp);
			updateResourceLabelAndIcon(researchButton.gameObject, 
				costText, costTextColour, cationText);
		}
		
		
		cloneItem.SetActive(false);
		
		// The grid is repositioned after all clones are added, and the scroll view is reset to its
		// start.
		transform.FindChild("Panel (researchButtons)").GetComponent<UIGrid>().Reposition();
		transform.FindChild("Panel (researchButtons)").GetComponent<UIScrollView>().ResetPosition();
	}
	
	public void buttonClickHandler(){
		// UIButton.current is the NGUI button whose onClick is running, which is either an info
		// child or a whole research button.
		GameObject clicked_object = UIButton.current.gameObject;
		
		switch(clicked_object.name){
		case "Button (info)":
		
			// Info buttons are matched by their child reference and open the skill info popup or
			// the unit info panel.
			ResearchButton researchButton = researchButtons.Find( 
										delegate(ResearchButton r){ return r.infoButton == clicked_object; });
		
			Status status = researchFacility.getStatusObjectFromID(researchButton.id);

			if(status.idType == Status.ID_TYPE_SKILL){
				UISkillInfo.Open(status);
			}else{
				UISystem.instance.panelUnitInfo.GetComponent<UIUnitInfo>().displayTouchedUnit(status.gameObject);
			}	

			break;
		default:

			// 해당 버튼 찾기
			ResearchButton clicked_button = researchButtons.Find( 
										delegate(ResearchButton r){ return r.gameObject == clicked_object; });

			// 해당 버튼 정보로 객체 찾기
			Status target_Status = researchFacility.getStatusObjectFromID(clicked_button.id);
				
			if(target_Status.idType == Status.ID_TYPE_SKILL){

				UISkillUpgrade.Open(target_Status);
			}else{
				// 연구에서 업그레이드
				UISystem.instance.panelUnitUpgrade.GetComponent<UIUnitUpgrade>().displayTouchedUnit(target_Status.gameObject);
			}
			
			
			break;
		}
	}// buttonClickHandler
	
	public void openResearch(){
		lastResearchID = 0;
		destroyAndRebuild();
		this.gameObject.SetActive(true);
		
		// The panel starts at 1% scale and tweens to full size over 0.2 seconds.
		transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
		TweenScale.Begin(this.gameObject, 0.2f, new Vector3(1.0f, 1.0f, 1.0f));
				
	}
	public void closeResearch(){
		// The blocking UI is popped before the panel destroys itself.
		UISystem.popBlockingUI();
		Destroy(this.gameObject);
	}

	/// <summary>
	/// 함선 아이콘을 반환
	/// </summary>
	/// <returns>함선 아이콘 이름, 함선 아이콘이 없을 경우 빈 문자열</returns>
	/// <param name="id">연구 id</param>
	public string shipIconFromID(int id){
		// 함선 아이콘
		string ship_icon_name = string.Empty;

		// 함선 아이콘 설정
		switch(id){
		// Only pair ship ids 100 to 102 have an icon; any other id returns an empty sprite name.
		case 100:
			ship_icon_name = "Research_Icon_CapicalShip_01";
			break;
		case 101:
			ship_icon_name = "Research_Icon_CapicalShip_02";
			break;
		case 102:
			ship_icon_name = "Research_Icon_CapicalShip_03";
			break;
		default:
			break;
		}

		return ship_icon_name;
	}
	
	void updateButtonSprite(GameObject button, ResearchData data, bool enabled){
		button.GetComponent<UISprite>().spriteName = UISystem.iconFromStatusID(data.id);

		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.normalSprite = UISystem.iconFromStatusID(data.id);
		uiButton.isEnabled = enabled;
		
		UISprite back_sprite = button.transform.FindChild("Sprite (buttonBack)").GetComponent<UISprite>();
		// A disabled entry also gets a gray background so it looks locked.
		if(enabled){
			back_sprite.color = Color.white;
		}else{
			back_sprite.color = Color.gray;
		}

		// 함선 아이콘
		Transform shipIconTransform = button.transform.FindChild("Sprite (shipIcon)");
		
		// Only skill research shows a ship icon. Its data is cast to ResearchSkillData to read the
		// paired ship id.
		if(Status.getIDType(data.id) == Status.ID_TYPE_SKILL){
			UISprite iconSprite = shipIconTransform.GetComponent<UISprite>();

			ResearchSkillData skillData = data as ResearchSkillData;

			iconSprite.spriteName = shipIconFromID(skillData.pairShipID);
		}else{
			// Every button is a fresh clone, so hiding the ship icon here affects only this
			// button.
			shipIconTransform.gameObject.SetActive(false);
		}
	}// updateButtonSprite
	
	void updateResourceLabelAndIcon(GameObject button, string costText, Color costTextColour, string cationText){
		UILabel price_label = button.transform.FindChild("Label (cost)").GetComponent<UILabel>();
		UILabel cation_label = button.transform.FindChild("Label (cation)").GetComponent<UILabel>();

		// The button shows either the price or the caution text, never both; the unused label is
		// hidden.
		if(string.IsNullOrEmpty(cationText)){
			price_label.text = costText;
			price_label.color = costTextColour;
		
			cation_label.gameObject.SetActive(false);
		}else{
			price_label.gameObject.SetActive(false);
			cation_label.text = cationText;
		}
	}//updateResourceLabelAndIcon	
}// class UIResearchSytem
