/*
 * Drives the alliance panel as a small state machine: an integer phase picks which sub-panel is
 * shown, and each button click either changes the phase or sends a request through
 * SceneSystem.DATA. Replies come back through ALLIANCE_DATA_LOADED_EVENT, which calls refresh;
 * refresh recomputes the membership flags and the member rank, then redraws through updateUI. The
 * seqid field holds the last request so that clicks are ignored until WebSocketSystem reports it
 * sent. The static searchAllianceID, set before the panel is created, decides in Start whether it
 * opens on the own alliance, the search tab or a specific alliance, and is then cleared. Static
 * helpers turn the numeric join-type, play-style, rank and language codes into localized labels.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleJSON;
using System;

public class UIAllianceSystem : MonoBehaviour 
{
	/// <summary>
	/// Phase codes held in _phase and dispatched by updateUI. NO_PHASE closes and destroys the
	/// panel, and VIEW_ALLIANCE and SEARCH_VIEW_ALLIANCE differ only in whether the back button
	/// shows.
	/// </summary>
	private const int	NO_PHASE = -1;
	private const int 	CREATE_JOIN = 0;
	private const int	CREATE_ALLIANCE = 1;
	private const int 	SETTINGS = 2;
	private const int 	IN_ALLIANCE = 3;
	private const int 	CONFIRM_LEAVE = 4;
	private const int 	SEARCH_ALLIANCE = 5;
	private const int 	SEARCH_VIEW_ALLIANCE = 7;
	private const int 	VIEW_ALLIANCE = 8;

	/// <summary>
	/// Scene object names of the two tab buttons. They are matched both against the clicked
	/// button's name in buttonClickHandler and against each tab's name in switchTab, so they must
	/// equal the names in the scene.
	/// </summary>
	private const string MY_ALLIANCE_TAB_NAME		= "Button (myAllianceTab)";
	private const string SEARCH_ALLIANCE_TAB_NAME	= "Button (searchAllianceTab)";

	/// <summary>
	/// Join-type codes as stored in an alliance's "joinType" field and turned into labels by
	/// getJoinTypeString.
	/// </summary>
	public const int ALLIANCE_JOIN_REQUIRES_APPROVAL = 0;
	public const int ALLIANCE_JOIN_OPEN = 1;
	public const int ALLIANCE_JOIN_DENIAL = 2;

	
	/// <summary>
	/// Play-style codes. Search filters also use -1, which means any style.
	/// </summary>
	public const int ALLIANCE_PLAYSTYLE_CASUAL = 0;
	public const int ALLIANCE_PLAYSTYLE_INTERMEDIATE = 1;
	public const int ALLIANCE_PLAYSTYLE_HARDCORE = 2;
	public const int ALLIANCE_PLAYSTYLE_BEGINNER = 3;

	/// <summary>
	/// Rank codes read from a member's "rank" field, with 1 as leader. WAITING is not read from a
	/// member; checkIsLeader assigns it when the player only has a pending join request.
	/// </summary>
	public const int ALLIANCE_MEMBER_TYPE_WAITING = 4;
	public const int ALLIANCE_MEMBER_TYPE_NORMAL = 3;
	public const int ALLIANCE_MEMBER_TYPE_SUBLEADER = 2;
	public const int ALLIANCE_MEMBER_TYPE_LEADER = 1;

	/// <summary>
	/// Language codes, contiguous from 0 to 9. The search language box lists them in this order
	/// after its leading "any" entry.
	/// </summary>
	public const int ALLIANCE_LANGUAGE_GLOBAL = 0;
	public const int ALLIANCE_LANGUAGE_EN = 1;
	public const int ALLIANCE_LANGUAGE_FR = 2;
	public const int ALLIANCE_LANGUAGE_JP = 3;
	public const int ALLIANCE_LANGUAGE_ZH = 4;
	public const int ALLIANCE_LANGUAGE_KO = 5;
	public const int ALLIANCE_LANGUAGE_IT = 6;
	public const int ALLIANCE_LANGUAGE_PT = 7;
	public const int ALLIANCE_LANGUAGE_ES = 8;
	public const int ALLIANCE_LANGUAGE_DE = 9;
	
	public GameObject baseUI;

	/// <summary>
	/// The order matters: switchTab stores the matched tab's position in selectTabIndex, and the
	/// back button treats 0 as the own-alliance tab and 1 as the search tab.
	/// </summary>
	public UIButton[] tabs;

	public GameObject createJoinUI;
	public GameObject inAllianceUI;

	public GameObject searchAllianceUI;
	public UITable 	  searchAllianceTable;
	public GameObject searchAllianceListObject;
	
	public GameObject settingsUI;
	public GameObject settingsButton;
	public GameObject leaveButton;
	public GameObject joinButton;
	public GameObject recruitButton;
	public GameObject backButton;


	// search
	public UIInput		searchInput;
	public UISlideBox	searchPlayStyleBox;
	public UISlideBox 	searchLanguageBox;

	/// <summary>
	/// Shown while a getAlliance request is pending and hidden again at the start of refresh.
	/// </summary>
	public GameObject   spinObject;
	
	private int	_phase;
	/// <summary>
	/// Rank of the player in the own alliance, WAITING for a pending request only, or -1 when not
	/// involved with any alliance.
	/// </summary>
	public int		memberType = -1;
	/// <summary>
	/// Phase held just before the most recent change, written only by the phase setter.
	/// </summary>
	public int 		prevPhase;

	private int 	selectTabIndex;
	/// <summary>
	/// Sequence id of the last request sent through SceneSystem.DATA; -1 means nothing is pending.
	/// </summary>
	private int 	seqid = -1;

	/// <summary>
	/// Set in Start to the live panel, so code outside this class can reach it.
	/// </summary>
	public static UIAllianceSystem instance = null;
	/// <summary>
	/// Null opens normally, an empty string opens on the search tab, and any other value opens that
	/// alliance's view. Start reads it once and resets it to null.
	/// </summary>
	public static string searchAllianceID = null;
	
	/// <summary>
	/// Maps the device language to an alliance language code. All three Chinese variants map to ZH.
	/// </summary>
	public static Dictionary<SystemLanguage, int> langIndexLocalizeKeyTable = new Dictionary<SystemLanguage, int>()
	{
		{SystemLanguage.English,ALLIANCE_LANGUAGE_EN}
		, {SystemLanguage.Japanese,ALLIANCE_LANGUAGE_JP}
		, {SystemLanguage.French,ALLIANCE_LANGUAGE_FR}
		, {SystemLanguage.ChineseTraditional,ALLIANCE_LANGUAGE_ZH}
		, {SystemLanguage.Chinese,ALLIANCE_LANGUAGE_ZH}
		, {SystemLanguage.ChineseSimplified,ALLIANCE_LANGUAGE_ZH}
		, {SystemLanguage.Korean,ALLIANCE_LANGUAGE_KO}
		, {SystemLanguage.Italian,ALLIANCE_LANGUAGE_IT}
		, {SystemLanguage.Portuguese,ALLIANCE_LANGUAGE_PT}
		, {SystemLanguage.Spanish,ALLIANCE_LANGUAGE_ES}
		, {SystemLanguage.German,ALLIANCE_LANGUAGE_DE}
	};	

	/// <summary>
	/// Static, so it is shared by every panel instance. checkIsRequestAlliance writes it, and it is
	/// true when the player is a member or only has a pending join request.
	/// </summary>
	static bool IS_IN_ALLIANCE =  false;

	/// <summary>
	/// Moves the panel up by 300 and the close button, a child, down by 300 in local space, so the
	/// close button keeps its place while the panel shifts.
	/// </summary>
	public void OnSelect()
	{
		transform.localPosition = new Vector3(0f,300f,0f);
		transform.Find("Button (closeAlliance)").transform.localPosition = new Vector3(0f,-300f,0f);
	}

	/// <summary>
	/// Puts the panel and the close button back at their local origins, undoing OnSelect.
	/// </summary>
	public void OnDeselect()
	{
		transform.localPosition = new Vector3(0f,0f,0f);
		transform.Find("Button (closeAlliance)").transform.localPosition = new Vector3(0f,0f,0f);
	}

	/// <summary>
	/// Entry 0 of each search box is the "any" label for code -1, so box.index - 1 later yields the
	/// code itself.
	/// </summary>
	void Awake()
	{
		searchPlayStyleBox.itemList.Add(getPlayStyleString(-1));
		searchPlayStyleBox.itemList.Add(getPlayStyleString(ALLIANCE_PLAYSTYLE_CASUAL));
		searchPlayStyleBox.itemList.Add(getPlayStyleString(ALLIANCE_PLAYSTYLE_INTERMEDIATE));
		searchPlayStyleBox.itemList.Add(getPlayStyleString(ALLIANCE_PLAYSTYLE_HARDCORE));
		searchPlayStyleBox.itemList.Add(getPlayStyleString(ALLIANCE_PLAYSTYLE_BEGINNER));

		searchLanguageBox.itemList.Add(getLanguageString(-1));
		// Inclusive loop up to maxLanguageIndex from the Settings data. For example, a maximum of
		// 9 gives codes 0 to 9, and with the "any" entry the box holds 11 items.
		for (int i = 0; i <= SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["maxLanguageIndex"].AsInt; i++)
		{
			searchLanguageBox.itemList.Add(getLanguageString(i));
		}
	}

	// Use this for initialization
	void Start () 
	{
		instance = this;
		
		// Hides every sub-panel first, so that only the one the branch below picks becomes
		// visible.
		disableAllUI();

		// Redraws whenever alliance data arrives. The handler is removed in OnDestroy so a
		// destroyed panel is not called.
		SceneSystem.DATA.ALLIANCE_DATA_LOADED_EVENT += refresh;
		
		// Sets IS_IN_ALLIANCE, which the branch below relies on.
		checkIsRequestAlliance();

		if (searchAllianceID == null)
		{
			if (IS_IN_ALLIANCE)
			{
				// Fetches the own alliance (empty id) and leaves the panel blank behind the
				// spinner. _phase still holds its default of 0, which is CREATE_JOIN, so refresh
				// turns it into IN_ALLIANCE once the data arrives.
				spinObject.SetActive(true);
				seqid = SceneSystem.DATA.getAlliance(string.Empty,true);
			}
			else
			{
				phase = CREATE_JOIN;
				updateUI();
			}

			// Preloads search results with no keyword and no filters (-1, -1), so the search tab
			// already has content.
			SceneSystem.DATA.searchAlliance(string.Empty,-1,-1);
		}
		else
		{
			if (searchAllianceID == string.Empty)
			{
				SceneSystem.DATA.searchAlliance(string.Empty,-1,-1);
				phase = SEARCH_ALLIANCE;
				updateUI();
			}else{
				// Requests the named alliance and sets the phase without drawing; the redraw
				// happens in refresh once the data event fires.
				spinObject.SetActive(true);
				seqid = SceneSystem.DATA.getAlliance(searchAllianceID,false);
				phase = VIEW_ALLIANCE;
			}

			// Highlights the search tab and sets selectTabIndex to its position, so the back
			// button returns to search.
			switchTab(SEARCH_ALLIANCE_TAB_NAME);
			
			searchAllianceID = null;
		}
	}

	void OnDestroy()
	{
		SceneSystem.DATA.ALLIANCE_DATA_LOADED_EVENT -= refresh;
	}

	/// <summary>
	/// Click handler for every button on the panel. It branches on the clicked object's name, which
	/// for list rows encodes an id.
	/// </summary>
	public void buttonClickHandler()
	{
		// While the previous request is not yet sent the click is dropped entirely. Once it is
		// sent, the id is cleared so later clicks pass.
		if(seqid != -1){
			if(!WebSocketSystem.isSent(seqid)){
				return;
			}else{
				seqid = -1;
			}
		}	

		GameObject sender = UIButton.current.gameObject;	
		// Branches that set this to false leave the redraw to the data event or to a confirm
		// dialog.
		bool shouldUpdateUI = true;
		
		switch (sender.name)
		{
			case "Button (closeAlliance)":
				phase = NO_PHASE;
				break;
			case "Button (backAlliance)":
				
				// Returns to the base phase of the selected tab. Any other index leaves the phase
				// unchanged, although refresh still runs.
				if(selectTabIndex == 0){

					phase = CREATE_JOIN;

				}else if(selectTabIndex == 1){
					phase = SEARCH_ALLIANCE;
				}
				break;	
			case "Button (createAlliance)":
				phase = CREATE_ALLIANCE;
				break;	
			case "Button (settings)":
				phase = SETTINGS;
				break;
			case "Button (createSettings)":
			case "Button (saveSettings)":	
				// Sends the request only when the name label has text; otherwise it shows a prompt
				// and nothing changes. In both cases there is no immediate redraw, and refresh
				// later turns CREATE_JOIN into IN_ALLIANCE if membership now holds.
				if(settingsUI.GetComponent<UIAllianceSetting>().nameLabel.transform.Find("Label").GetComponent<UILabel>().text != string.Empty)
				{
					seqid = SceneSystem.DATA.createOrUpdateAlliance(false);
					phase = CREATE_JOIN;
				}
				else
				{
					UISystem.displayAnnouncement(Localizable.parse("MSG_INPUT_ALLIANCE_NAME"));
				}

				shouldUpdateUI = false;
				break;

			case "Button (search)":
				// search
				
				string keyword = GameObject.Find("Input (searchField)").GetComponent<UIInput>().value;
				// Undoes the leading "any" entry. For example, a language box index of 3 gives
				// code 2 (FR), and index 0 gives -1 (any).
				int playStyle = searchPlayStyleBox.index -1;
				int language = searchLanguageBox.index -1;

				seqid = SceneSystem.DATA.searchAlliance(keyword,playStyle,language);
				shouldUpdateUI = false;
				break;	

			case "Button (joinAlliance)":
				phase = SEARCH_ALLIANCE;
				switchTab(SEARCH_ALLIANCE_TAB_NAME);
				break;	

			case SEARCH_ALLIANCE_TAB_NAME:
				phase = SEARCH_ALLIANCE;
				switchTab(SEARCH_ALLIANCE_TAB_NAME);
				break;

			case MY_ALLIANCE_TAB_NAME:
				phase = CREATE_JOIN;
				switchTab(MY_ALLIANCE_TAB_NAME);
				break;	
			
			case "Button (join)":
				UICommonConfirm confirm = UICommonConfirm.create();
				confirm.title = Localizable.parse("MSG_TITLE_SEND_APPLICATION");
				confirm.message = string.Empty;
				// When a request is already pending only the text changes; choosing YES still
				// sends a join request for the viewed alliance.
				if(memberType == ALLIANCE_MEMBER_TYPE_WAITING)
				{
					confirm.title = Localizable.parse("MSG_TITLE_ALREADY_APPLIED");
					confirm.message = Localizable.parse("MSG_ALREADY_APPLIED");
				}
				confirm.positive = UICommonConfirm.NO;
				// Runs later, when the user answers. It sets seqid and the phase but does not
				// redraw, so the next data event draws the result.
				confirm.onClickButton += delegate(int result) {
					if(result == UICommonConfirm.YES){
						// dataList[(int)DataSystem.DataType.ViewedAlliance] holds the alliance currently being viewed.
						seqid = SceneSystem.DATA.joinAlliance(SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["_id"],false);
						phase = CREATE_JOIN;
					}
				};
				shouldUpdateUI = false;
				break;
				
			case "Button (leave)":
				// Drawn by refresh, which calls updateUI and thus showConfirmLeaveUI. That method
				// opens the dialog and moves the phase back to CREATE_JOIN.
				phase = CONFIRM_LEAVE;
				break;	
			case "Button (recruit)":
				seqid = SceneSystem.DATA.sendAllianceRecruit();
				shouldUpdateUI = false;
				break;	
			default:	
			// Buttons built at run time carry a prefix plus an id in their name. The prefixes are
			// tested in the order VIEW, APPROVAL, REJECT, so a name containing VIEW is always
			// treated as a view. Replace removes every occurrence of the prefix to recover the id.
			if (sender.name.Contains("VIEW"))
			{
				spinObject.SetActive(true);
				seqid = SceneSystem.DATA.getAlliance(sender.name.Replace("VIEW",string.Empty),false);
				phase = SEARCH_VIEW_ALLIANCE;
				shouldUpdateUI = false;
			}
			else if (sender.name.Contains("APPROVAL"))
			{
				UICommonConfirm approvalConfirm = UICommonConfirm.create();
				approvalConfirm.title = Localizable.parse("MSG_TITLE_ALLIANCE_APPLICATION_CONFIRMATION");
				approvalConfirm.message = Localizable.parse("MSG_ALLIANCE_APPLICATION_CONFIRMATION").Replace("<name>",getWaitingName(sender.name.Replace("APPROVAL",string.Empty)));
				approvalConfirm.positive = UICommonConfirm.NO;
				// The delegate captures sender and reads its name only when the user confirms.
				approvalConfirm.onClickButton += delegate(int result) {
					if (result == UICommonConfirm.YES){
						seqid = SceneSystem.DATA.approvalAlliance(sender.name.Replace("APPROVAL",string.Empty));
						phase = CREATE_JOIN;
						
					}
				};
				
				shouldUpdateUI = false;
			}
			else if (sender.name.Contains("REJECT"))
			{
				UICommonConfirm rejectConfirm = UICommonConfirm.create();
				rejectConfirm.title = Localizable.parse("MSG_TITLE_ALLIANCE_EXPEL_CONFIRMATION");
				rejectConfirm.message = Localizable.parse("MSG_ALLIANCE_EXPEL_CONFIRMATION").Replace("<name>",getWaitingName(sender.name.Replace("REJECT",string.Empty)));
				rejectConfirm.positive = UICommonConfirm.NO;
				rejectConfirm.onClickButton += delegate(int result) {
					if (result == UICommonConfirm.YES){
						seqid = SceneSystem.DATA.rejectAlliance(sender.name.Replace("REJECT",string.Empty));
						phase = CREATE_JOIN;
					}
				};
				
				shouldUpdateUI = false;
			}
			break;
		}
		
		// Goes through refresh rather than updateUI so the membership flags and the rank are
		// recomputed before drawing.
		if (shouldUpdateUI)
		{
			refresh();
		}	
	}

	/// <summary>
	/// Finds an applicant's name in the own alliance's waiting list (dataList[(int)DataSystem.DataType.Alliance]). Returns an empty
	/// string when the id is missing, which leaves the name blank in the message.
	/// </summary>
	string getWaitingName(string target_id)
	{
		for(int i = 0; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["waiting"].Count ; i++)
		{
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["waiting"][i]["_id"].ToString() == target_id)
			{
				return SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["waiting"][i]["name"];
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Turns on the sprite and arrow of the tab whose name matches and turns off the rest. If no
	/// tab matches, selectTabIndex keeps its previous value.
	/// </summary>
	void switchTab(string tabName)
	{
		int i = 0;
		foreach(UIButton tab in tabs)
		{
			if(tab.name == tabName){
				tab.transform.Find("Background").GetComponent<UISprite>().spriteName = "Shop_Button_On_Tab";
				tab.transform.Find("Sprite (arrow)").gameObject.SetActive(true);
				selectTabIndex = i;	
			}else{
				tab.transform.Find("Background").GetComponent<UISprite>().spriteName = "Shop_Button_Off_Tab";
				tab.transform.Find("Sprite (arrow)").gameObject.SetActive(false);
			}	
			i++;	
		}	
	}

	/// <summary>
	/// Hides only the back button and the four sub-panels. Buttons inside the panels, such as
	/// settings, leave or join, are set by the show methods.
	/// </summary>
	void disableAllUI()
	{
		backButton.SetActive(false);
		createJoinUI.SetActive(false);
		inAllianceUI.SetActive(false);
		settingsUI.SetActive(false);
		searchAllianceUI.SetActive(false);

	}

	/// <summary>
	/// A phase with no case here, such as one outside the listed codes, leaves the screen as it is.
	/// </summary>
	void updateUI()
	{
		switch (phase)
		{
			case NO_PHASE:
				closeUI();
				break;
			case CREATE_JOIN:
				showCreateJoinUI();
				break;
			case CREATE_ALLIANCE:
				showSettingsUI();
				break;
			case SETTINGS:
				showSettingsUI();
				break;
			case IN_ALLIANCE:
				showAllianceUI();
				break;
			case CONFIRM_LEAVE:
				showConfirmLeaveUI();
				break;
			case SEARCH_ALLIANCE:
				showSearchUI();
				break;
			case VIEW_ALLIANCE:
				showViewAllianceUI();
				break;
			case SEARCH_VIEW_ALLIANCE:
				showViewAllianceUI();
				break;	
		}
	}

	/// <summary>
	/// Resets the global UI phase and schedules the panel for destruction. Unity destroys the
	/// object at the end of the frame, so the checks below still run.
	/// </summary>
	void closeUI()
	{
		disableAllUI();
		UISystem.PHASE = UISystem.PHASE_NONE;
		Destroy(gameObject);

		// Tutorial 1010 is started only if the alliance hall is built, the player is an actual
		// member and the tutorial has not run yet. The tutorial system is added when absent;
		// otherwise the tutorial is queued on the existing one.
		if(SceneSystem.DATA.didBuildAllianceHall(0) && checkIsInAlliance() && !AdvancedTutorialSystem.isExecTutorial(1010))
		{
			AdvancedTutorialSystem ats = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();
			if(ats == null)
			{
				SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();
			}
			else
			{
				ats.tutorialQueue.Enqueue(1010);
			}
		}

		if(SceneSystem.SCENE == SceneSystem.SCENE_TA_MAP)
		{
			UISystem.instance.backToGalaxy();
		}
	}
	/// <summary>
	/// Destroys the panel without resetting UISystem.PHASE, queuing the tutorial or returning to
	/// the galaxy, as closeUI does.
	/// </summary>
	public void popupCloseUI()
	{
		Destroy(gameObject);
	}
	
	void showCreateJoinUI()
	{
		disableAllUI();
		createJoinUI.SetActive(true);
	}

	/// <summary>
	/// Draws the own alliance from dataList[(int)DataSystem.DataType.Alliance] and forces the
	/// own-alliance tab.
	/// </summary>
	void showAllianceUI()
	{
		disableAllUI();
		inAllianceUI.SetActive(true);
		switchTab(MY_ALLIANCE_TAB_NAME);

		GameObject header = inAllianceUI.transform.FindChild("GameObject (list)/GameObject (scrollable)/GameObject (header)").gameObject;


		GameObject myMemberUI = inAllianceUI.transform.FindChild("GameObject (list)").gameObject;
		
		// Replaces the list component with a fresh one, so no rows from an earlier fill remain.
		// Unity removes the old component at the end of the frame.
		Destroy(myMemberUI.GetComponent<UIMembersListable>());
		UIMembersListable ui_mem = myMemberUI.AddComponent<UIMembersListable>();
		// memberType is passed so the list can vary by the viewer's rank.
		ui_mem.propogateList(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"], SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["waiting"], memberType);


		header.transform.FindChild("Label (allianceName)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["name"].ToString();
		header.transform.FindChild("Label (allianceDescription)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["description"];
		// Shows the current count against the cap; for example, 12 members and maxMember 30 give
		// "12/30".
		header.transform.FindChild("Label (allianceMembers)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"].Count + "/" + SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["maxMember"];
		header.transform.FindChild("Label (allianceIntel)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["intel"].ToString();
		header.transform.FindChild("Label (alliancePoint)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["point"].ToString();
		header.transform.FindChild("Label (allianceReqTrophies)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["requiredTrophies"];
		// int.Parse throws if joinType, language or playStyle is missing or not numeric, and the
		// rest of the header is then not filled.
		header.transform.FindChild("Label (allianceJoinMethod)").GetComponent<UILabel>().text = getJoinTypeString(int.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["joinType"]));
		header.transform.FindChild("Label (allianceLaunguage)").GetComponent<UILabel>().text =  getLanguageString(int.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["language"])); 
		header.transform.FindChild("Label (alliancePlayStyle)").GetComponent<UILabel>().text = getPlayStyleString(int.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["playStyle"])); 
		
		leaveButton.SetActive(true);
		joinButton.SetActive(false);
		
		// Only the leader gets the settings button.
		if (memberType == ALLIANCE_MEMBER_TYPE_LEADER)
		{
			settingsButton.SetActive(true);	
			recruitButton.SetActive(true);
		}
		else
		{
			settingsButton.SetActive(false);
			recruitButton.SetActive(false);	
		}
		recruitButton.SetActive(false);
	}

	void showEditSymbolUI()
	{

	}

	/// <summary>
	/// Draws an alliance fetched by id from dataList[(int)DataSystem.DataType.ViewedAlliance]. The
	/// layout is shared with showAllianceUI, but -1 is passed as the viewer's rank and the
	/// settings, recruit and leave buttons are hidden.
	/// </summary>
	void showViewAllianceUI()
	{
		disableAllUI();
		inAllianceUI.SetActive(true);

		// The back button appears only when the view was opened from a search row; a view opened
		// from Start has no back button.
		if(phase == SEARCH_VIEW_ALLIANCE)
		{
			backButton.SetActive(true);
		}

		GameObject header = inAllianceUI.transform.FindChild("GameObject (list)/GameObject (scrollable)/GameObject (header)").gameObject;
		GameObject memberListUI = inAllianceUI.transform.FindChild("GameObject (list)").gameObject;
		
		Destroy(memberListUI.GetComponent<UIMembersListable>());
		UIMembersListable membersListable = memberListUI.AddComponent<UIMembersListable>();
		membersListable.propogateList(SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["members"], SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["waiting"], -1);

		header.transform.FindChild("Label (allianceName)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["name"].ToString();
		header.transform.FindChild("Label (allianceDescription)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["description"];
		header.transform.FindChild("Label (allianceMembers)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["members"].Count + "/" + SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["maxMember"];
		header.transform.FindChild("Label (allianceIntel)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["intel"].ToString();
		header.transform.FindChild("Label (alliancePoint)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["point"].ToString();
		header.transform.FindChild("Label (allianceReqTrophies)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["requiredTrophies"];
		header.transform.FindChild("Label (allianceJoinMethod)").GetComponent<UILabel>().text = getJoinTypeString(int.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["joinType"]));
		header.transform.FindChild("Label (allianceLaunguage)").GetComponent<UILabel>().text =  getLanguageString(int.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["language"])); 
		header.transform.FindChild("Label (alliancePlayStyle)").GetComponent<UILabel>().text = getPlayStyleString(int.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["playStyle"]));
		
		settingsButton.SetActive(false);	
		recruitButton.SetActive(false);
		leaveButton.SetActive(false);
		joinButton.SetActive(false);
		
		// The join button shows when the player is neither a member nor an applicant. It also
		// shows when a pending request points to a different alliance than the one viewed.
		if(!IS_IN_ALLIANCE){
			joinButton.SetActive(true);
		}
		
		// 가입 신청 
		if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["requestAlliance"] != null && 
		   SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["requestAlliance"].ToString() != "-1" && 
		   SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["requestAlliance"].ToString() != SceneSystem.DATA.dataList[(int)DataSystem.DataType.ViewedAlliance]["_id"].ToString())
		{
			joinButton.SetActive(true);
		}
	}
	
	/// <summary>
	/// An unknown code gives an empty string rather than an error.
	/// </summary>
	public static string getJoinTypeString(int joinType){

		string joinTypeString = string.Empty;

		switch (joinType){
			
		case ALLIANCE_JOIN_REQUIRES_APPROVAL:
			joinTypeString = Localizable.parse("ALLIANCE_ENTRY_METHOD_APPROVAL_REQUIRED");
			break;
		case ALLIANCE_JOIN_OPEN:
			joinTypeString = Localizable.parse("ALLIANCE_ENTRY_METHOD_OPEN");
			break;
		case ALLIANCE_JOIN_DENIAL:
			joinTypeString = Localizable.parse("ALLIANCE_ENTRY_METHOD_NOT_REQRUITING");
			break;
		}

		return joinTypeString;

	}

	/// <summary>
	/// -1 gives the "any" label used by the search filter; unknown codes give an empty string.
	/// </summary>
	public static string getPlayStyleString(int playStyle){

		string playStyleString = string.Empty;

		switch (playStyle){
		case -1:
			playStyleString = Localizable.parse("ALLIANCE_STYLE_ANY");
			break;
		case ALLIANCE_PLAYSTYLE_CASUAL:
			playStyleString = Localizable.parse("ALLIANCE_STYLE_CASUAL");
			break;
		case ALLIANCE_PLAYSTYLE_INTERMEDIATE:
			playStyleString = Localizable.parse("ALLIANCE_STYLE_INTERMEDIATE");
			break;
		case ALLIANCE_PLAYSTYLE_HARDCORE:
			playStyleString = Localizable.parse("ALLIANCE_STYLE_HARDCORE");
			break;
		case ALLIANCE_PLAYSTYLE_BEGINNER:
			playStyleString = Localizable.parse("ALLIANCE_STYLE_BEGINNER_OK");
			break;
		}
		

		return playStyleString;
	}

	/// <summary>
	/// Only the leader and sub-leader have titles. Normal members, waiting applicants and unknown
	/// codes all give an empty string.
	/// </summary>
	public static string getMemberTypeString(int memberType){
		
		string memberTypeString = string.Empty;

		switch (memberType){
		case ALLIANCE_MEMBER_TYPE_LEADER:
			memberTypeString = Localizable.parse("POSITION_NAME_LEADER");
			break;
		case ALLIANCE_MEMBER_TYPE_SUBLEADER:
			memberTypeString = Localizable.parse("POSITION_NAME_SUB_LEADER");
			break;
		case ALLIANCE_MEMBER_TYPE_NORMAL:
			memberTypeString = string.Empty;
			break;
		}
		
		
		return memberTypeString;
	}

	/// <summary>
	/// -1 gives the "any" label used by the search filter; unknown codes give an empty string.
	/// </summary>
	public static string getLanguageString(int language){
		
		string languageString = string.Empty;
		
		switch (language){
		case -1:
			languageString = Localizable.parse("ALLIANCE_LANGUAGE_ANY");
			break;
		case ALLIANCE_LANGUAGE_GLOBAL:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_GLOBAL");
			break;
		case ALLIANCE_LANGUAGE_EN:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_EN");
			break;
		case ALLIANCE_LANGUAGE_FR:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_FR");
			break;
		case ALLIANCE_LANGUAGE_JP:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_JP");
			break;
		case ALLIANCE_LANGUAGE_ZH:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_ZH");
			break;
		case ALLIANCE_LANGUAGE_KO:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_KO");
			break;
		case ALLIANCE_LANGUAGE_IT:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_IT");
			break;
		case ALLIANCE_LANGUAGE_PT:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_PT");
			break;
		case ALLIANCE_LANGUAGE_ES:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_ES");
			break;
		case ALLIANCE_LANGUAGE_DE:
			languageString = Localizable.parse("SETTINGS_BUTTON_LANGUAGE_DE");
			break;
			
		}
		
		
		return languageString;
	}

	/// <summary>
	/// Serves both creating and editing an alliance. The phase decides whether the form starts
	/// empty or is filled from the own alliance.
	/// </summary>
	void showSettingsUI()
	{
		disableAllUI();
		settingsUI.SetActive(true);
		backButton.SetActive(true);

		UIAllianceSetting allianceSetting =  settingsUI.GetComponent<UIAllianceSetting>();

		// Create starts from blank fields, while settings load the own alliance (dataList[(int)DataSystem.DataType.Alliance]).
		if(phase == CREATE_ALLIANCE){
			allianceSetting.resetAllianceData();
		}else if(phase == SETTINGS){
			allianceSetting.setAllianceData(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]);
		}

	}

	/// <summary>
	/// Opens only the dialog and leaves the current panels visible. Setting CREATE_JOIN straight
	/// away keeps the next redraw from reopening the dialog. The leave request is sent only on YES,
	/// and after the data arrives refresh shows CREATE_JOIN once membership is gone.
	/// </summary>
	void showConfirmLeaveUI()
	{
		UICommonConfirm confirm = UICommonConfirm.create();
		confirm.title = Localizable.parse("MSG_TITLE_LEAVE_ALLIANCE_CONFIRMATION");
		confirm.message = Localizable.parse("MSG_LEAVE_ALLIANCE_CONFIRMATION").Replace("<allianceName>",SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["name"]);
		confirm.positive = UICommonConfirm.NO;
		confirm.onClickButton += delegate(int result) {
			if(result == UICommonConfirm.YES){
				seqid = SceneSystem.DATA.leaveAlliance();
			}
		};

		phase = CREATE_JOIN;
	}

	void showSearchUI()
	{
		disableAllUI();
		searchAllianceUI.SetActive(true);

		// An empty input shows the localized placeholder; otherwise the typed text is copied into
		// the label.
		if(searchInput.value == string.Empty){
			searchInput.gameObject.transform.Find("Label").GetComponent<UILabel>().text = Localizable.parse("MSG_KEYWORD_SEARCH_DEFAULT");
		}else{
			searchInput.gameObject.transform.Find("Label").GetComponent<UILabel>().text = searchInput.value;
		}

		// Looks up the table and its template row again on each show and hides the template.
		// propogateSearchList relies on both fields being set before it clones rows.
		searchAllianceTable = searchAllianceUI.transform.FindChild("GameObject (list)/Table").GetComponent<UITable>();
		searchAllianceListObject = searchAllianceTable.transform.FindChild("GameObject (allianceListItem)").gameObject;
		searchAllianceListObject.SetActive(false);
	}

	/// <summary>
	/// True only when the player's "alliance" field is present and not "-1". It has no side effects
	/// and ignores pending requests.
	/// </summary>
	static public bool checkIsInAlliance()
	{
		string unassignedAllianceID = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"];

		if(unassignedAllianceID != "-1" && unassignedAllianceID != null )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Unlike checkIsInAlliance, it also counts a pending join request as true and stores the
	/// result in the shared static flag.
	/// </summary>
	static public bool checkIsRequestAlliance()
	{
		string unassignedAllianceID = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"];
		
		if(unassignedAllianceID != "-1" && unassignedAllianceID != null )
		{
			IS_IN_ALLIANCE =  true;
		}
		else
		{
			string unassignedRequestAllianceID = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["requestAlliance"];
			if(unassignedRequestAllianceID != "-1" && unassignedRequestAllianceID != null )
			{
				IS_IN_ALLIANCE =  true;
			}
			else
			{
				IS_IN_ALLIANCE =  false;
			}
		}

		return IS_IN_ALLIANCE;
	}

	/// <summary>
	/// Derives memberType: WAITING when the flag is set only by a request, and otherwise the "rank"
	/// of the member whose _id matches the player's. If no member matches, memberType keeps its
	/// previous value.
	/// </summary>
	void checkIsLeader()
	{
		if (IS_IN_ALLIANCE)
		{
			string unassignedAllianceID = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"];
			if(unassignedAllianceID == "-1" || unassignedAllianceID == null ){
				memberType = ALLIANCE_MEMBER_TYPE_WAITING;
			}else{
				for (int i = 0; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"].Count; i++)
				{
					if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"][i]["_id"].ToString() == SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["_id"].ToString())
					{	
						memberType = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"][i]["rank"].AsInt;
						break;
					}
				}	
			}
		}
		else
		{
			memberType = -1;
		}
	}

	/// <summary>
	/// Rebuilds the search list from a reply. A null reply or one without "results" only shows the
	/// "no alliance found" notice and leaves the old rows in place.
	/// </summary>
	public void propogateSearchList(JSONNode searchData){

		if(searchData == null)
		{
			UISystem.displayAnnouncement(Localizable.parse("MSG_NO_ALLIANCE_FOUND"));
			return;
		}

		if(searchData["results"] == null)
		{
			UISystem.displayAnnouncement(Localizable.parse("MSG_NO_ALLIANCE_FOUND"));
			return;
		}

		searchAllianceUI.transform.FindChild("GameObject (list)").GetComponent<UIScrollView>().ResetPosition();

		// Removes every earlier row except the template, which is kept for cloning.
		foreach(Transform child in searchAllianceListObject.transform.parent.transform)
		{	
			if(child.gameObject != searchAllianceListObject)
			{
				child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}
		}

		// The template is activated while cloning so that every copy starts active; it is hidden
		// again after the loop.
		searchAllianceListObject.SetActive(true);

		// An empty result still clears the old rows before the notice is shown.
		if(searchData["results"].Count == 0){
			UISystem.displayAnnouncement(Localizable.parse("MSG_NO_ALLIANCE_FOUND"));
		}

		for (int i = 0; i < searchData["results"].Count; i++)
		{
			GameObject allianceUI = GameObject.Instantiate(searchAllianceListObject) as GameObject;
			allianceUI.transform.parent = searchAllianceListObject.transform.parent.transform;
			allianceUI.transform.localScale = Vector3.one;
			// Zero-padded index names keep name order equal to result order; for example, index 12
			// becomes "0012".
			allianceUI.name = i.ToString("0000");

			UISprite background = allianceUI.transform.FindChild("Sprite (bg)").GetComponent<UISprite>();
			// Even and odd rows get two different background colours, so neighbouring rows are
			// easy to tell apart.
			if (i % 2 == 0)
			{
				background.color = ColorExtends.SetFromHexString("0E2737"); 
			}
			else
			{
				background.color = ColorExtends.SetFromHexString("0D131C"); 
			}
			allianceUI.transform.FindChild("Label (name)").GetComponent<UILabel>().text = searchData["results"][i]["name"].ToString();
			allianceUI.transform.FindChild("Label (members)").GetComponent<UILabel>().text = searchData["results"][i]["memberCount"].ToString() + "/" + searchData["results"][i]["maxMember"].ToString();
            
            GameObject view = allianceUI.transform.FindChild("Button (view)").gameObject;
			// The id is encoded in the button name so buttonClickHandler can strip "VIEW" and
			// request that alliance.
			view.name = "VIEW" + searchData["results"][i]["_id"].ToString();

		}

		searchAllianceListObject.SetActive(false);
		// Lays out the new rows and then adds a collider fitting the table's widgets.
		searchAllianceTable.Reposition();

		NGUITools.AddWidgetCollider(searchAllianceTable.gameObject);

	}	
	
	/// <summary>
	/// Handler for the alliance-data event and the common redraw path. It only swaps CREATE_JOIN
	/// and IN_ALLIANCE to match the membership flag; any other phase, such as search or settings,
	/// is kept and redrawn.
	/// </summary>
	public void refresh()
	{	
		spinObject.SetActive(false);
		checkIsRequestAlliance();
		checkIsLeader();

		if (IS_IN_ALLIANCE)
		{
			if (phase == CREATE_JOIN)
			{
				phase = IN_ALLIANCE;
			}
		}
		else
		{
			if (phase == IN_ALLIANCE)
			{
				phase = CREATE_JOIN;
			}
		}
		
		updateUI();
	}

	/// <summary>
	/// Looks up a member's name by _id in the own alliance's member list and returns an empty
	/// string when no member matches.
	/// </summary>
	static public string getAllianceMemberName(string _id)
	{
		Debug.Log("memberCount : " + SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"].Count);
		for(int i = 0; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"].Count ; i++)
		{
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"][i]["_id"].ToString() == _id)
			{
				return SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["members"][i]["name"].ToString();
			}
		}
		return string.Empty;
	}


	#region Getter
	/// <summary>
	/// The setter records prevPhase only on a real change, so assigning the current value does
	/// nothing.
	/// </summary>
	public int phase{
		get{
			return _phase;
		}
		set{
			if(_phase != value){
				prevPhase = _phase;
				_phase = value;

			}
		}
	}
	#endregion
}
