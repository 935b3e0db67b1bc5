/*
 * Shows a pop-up row of action buttons for whatever object DragSystem currently has selected,
 * choosing the buttons from the object's Status id and its build, research, repair or resource
 * state. Start clones one template button into four reusable slots; each display method reskins
 * and renames the first slots through updateButton, then alignActiveButtons hides the rest and
 * sizes the backing sprite. Update polls the selection every frame and redraws when it changes or
 * when forceClose, forceUpdate or a UI phase change asks for it. While a menu is on screen,
 * countDiamonds refreshes the price labels each frame, and refresh redraws the last state whenever
 * the VIP system reports new player data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UISubMenuSystem : MonoBehaviour
{
	
	// right now the icon is available as a transform lookup because they are named as such in the hierarcy
	
	public const string BUTTON_VIP = "Home_Button_Popup_VIP";
	public const string BUTTON_VIP_02 = "Home_Button_Popup_VIP_02";
	
	
	/// <summary>
	/// updateButton assigns these both as the slot's sprite and as its UIButton normal sprite;
	/// MakePixelPerfect then sizes the slot from that sprite.
	/// </summary>
	public const string BUTTON_INSTANT = "Home_Button_Popup_Instant";
	public const string BUTTON_INSTANT_02 = "Home_Button_Popup_Instant_02";
	public const string BUTTON_INFO = "Home_Button_Popup_Info";
	public const string BUTTON_RESEARCH = "Home_Button_Popup_Research";
	public const string BUTTON_UPGRADE = "Home_Button_Popup_Upgrade";
	/// <summary>
	/// Each resource has three collect skins: displayUIResource picks UNABLE when the pool holds
	/// less than one unit, FULL when it has reached maxYield, and the plain one otherwise.
	/// </summary>
	public const string BUTTON_RESOURCE1_COLLECT = "Home_Button_Popup_Coin";
	public const string BUTTON_RESOURCE1_COLLECT_FULL = "Home_Button_Popup_Coin_Full";
	public const string BUTTON_RESOURCE1_COLLECT_UNABLE = "Home_Button_Popup_Coin_X";
	public const string BUTTON_RESOURCE2_COLLECT = "Home_Button_Popup_Metal";			// metal
	public const string BUTTON_RESOURCE2_COLLECT_FULL = "Home_Button_Popup_Metal_Full";		// metal
	public const string BUTTON_RESOURCE2_COLLECT_UNABLE = "Home_Button_Popup_Metal_X";	// metal
	public const string BUTTON_CANCEL = "Home_Button_Popup_Cancel";
	public const string BUTTON_REINFORCEMENT = "Home_Button_Popup_Reinforcement";
	public const string BUTTON_SOS = "Home_Button_Popup_sos";
	
	

	/// <summary>
	/// Found by name in Start. When it is missing, Start returns before any slots exist and
	/// hideAllUIElements only logs a warning.
	/// </summary>
	public GameObject	menu;
	
		
	/// <summary>
	/// Object the menu is drawn for; Update copies DragSystem.SELECTED into it when the two differ,
	/// and forceClose clears it.
	/// </summary>
	public GameObject	selectedObj;
	public int hitObjectID;

	/// <summary>
	/// Set from outside to close the menu on the next Update, which clears the flag, drops the
	/// selection and hides everything before any other check.
	/// </summary>
	public bool forceClose = false;
	
	private bool _forceUpdate = false;
	/// <summary>
	/// When true and an object is selected, the next Update redraws once from the current selection
	/// and clears the flag.
	/// </summary>
	public bool forceUpdate {
		get {
			return this._forceUpdate;
		}
		set {
			this._forceUpdate = value;
		}
	}
	
	/// <summary>
	/// Update returns early while this is set; it is cleared in each frame where the UI is not
	/// touched and the mouse is not down.
	/// </summary>
	private bool didUpdateDisplay;
	/// <summary>
	/// Object of the menu now on screen: set at the end of displaySubMenu, cleared by
	/// hideAllUIElements; countDiamonds only runs while it is non-null.
	/// </summary>
	private GameObject lastSelected;
	/// <summary>
	/// Last id displaySubMenu worked with, replayed by refresh and when the UI phase returns to
	/// Enable; -1 means nothing to show.
	/// </summary>
	private int lastState = -1;
	/// <summary>
	/// Keeps the menu from being hidden every frame while the UI phase is Disable, and marks that
	/// it must be redrawn once the phase is Enable again.
	/// </summary>
	private bool didDisable = false;
	
	public bool isVisible { get; private set; }
	
	
	/// <summary>
	/// The four slots cloned in Start; display methods address them by index 0 to 3.
	/// </summary>
	private List<MenuButton> buttons = new List<MenuButton>();
	
	private UIGrid buttonGrid;
	private UISprite baseSprite;
	
	
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy so the static visibleUI can answer false when no menu
	/// exists.
	/// </summary>
	private static UISubMenuSystem instance = null;

	void Awake(){
		this.isVisible = false;
		instance = this;
	}
	void OnDestroy() {
		instance = null;
	}
	
	/// <summary>
	/// Per-slot state: the button object, its diamond price panel and label, where countDiamonds
	/// takes the price from, and the SOS timer panel.
	/// </summary>
	private class MenuButton {
		
		public GameObject button;
		public GameObject diamondsDisplay;
		public UILabel diamondsLabel;
		public DiamondMode diamondMode;
		
		public GameObject sosTimerDisplay;
		public UILabel sosTimerLabel;
		public bool sosMode;
		
	}
	
	/// <summary>
	/// Tells countDiamonds where a slot's price comes from; None keeps the price panel hidden.
	/// </summary>
	private enum DiamondMode {
		None,
		InstantUpgrade,
		InstantResearch,
		InstantRepair,
		InstantElementGen,
		VIP
	}
	
	// Use this for initialization
	void Start(){
		this.menu = GameObject.Find("Panel (subMenu)");
		
		if(this.menu == null){
			Debug.LogWarning("Missing Panel (submenu)");
			return;
		}
		
		baseSprite = menu.transform.FindChild<UISprite>("TweenRoot/Sprite (base)");
		buttonGrid = menu.transform.FindChild("TweenRoot/ButtonGrid").GetComponent<UIGrid>();
		
		
		// The scene holds one template button; four clones are made from it and the template is
		// destroyed afterwards, so every slot has the same children.
		Transform firstButton = menu.transform.FindChild("TweenRoot/ButtonGrid/Button (subMenu00)");
		
		for(int i=0; i<4; i++) {
			Transform buttonTransform = UnityEngine.Object.Instantiate(firstButton) as Transform;
			buttonTransform.parent = firstButton.parent;
			// Setting parent keeps the world transform, so the local position, rotation and scale
			// are reset to sit inside the grid.
			buttonTransform.ResetLocalRTS();
			buttonTransform.name = "GameObject (button)";
			UISystem.instance.setButtonCallback(buttonTransform.gameObject);
			
			MenuButton button = new MenuButton();
			button.button = buttonTransform.gameObject;
			// Each slot keeps direct references to its price and SOS panels so countDiamonds and
			// updateButton need no lookups per frame.
			button.diamondsDisplay = buttonTransform.FindChild("Panel (diamonds)").gameObject;
			button.diamondsLabel = button.diamondsDisplay.transform.FindChild<UILabel>("Label");
			
			button.sosTimerDisplay = buttonTransform.FindChild("Panel (sosTimer)").gameObject;
			button.sosTimerLabel = button.sosTimerDisplay.transform.FindChild<UILabel>("Label");
			
			buttons.Add(button);
		}
		
		UnityEngine.Object.Destroy(firstButton.gameObject);
		
		this.hideAllUIElements();
		
		
		// The panel stays inactive until a display method turns it on.
		this.menu.SetActive(false);
	}
	
	
	void OnEnable(){
		// Subscribed only while enabled; OnDisable removes the same handler so no callback reaches
		// a disabled menu.
		SceneSystem.DATA.vipSystem.onPlayerDataRefresh += refreshFromVipSystem;
	}
	
	void OnDisable(){
		SceneSystem.DATA.vipSystem.onPlayerDataRefresh -= refreshFromVipSystem;
	}

	/// <summary>
	/// Redraws with the current state so VIP-dependent buttons switch between free and paid as soon
	/// as player data changes.
	/// </summary>
	void refreshFromVipSystem(VipSystem vipSystem){
		refresh();
	}

	private void Update () {		
		if(this.lastSelected != null){
			// Price labels are refreshed before the close checks, so a price can also close the
			// menu through countDiamonds.
			countDiamonds();
		}

		if(this.forceClose == true){
			this.forceClose = false;
			this.selectedObj = null;
			this.hideAllUIElements();
			return;
		}
		
		if(this.selectedObj != null && this.forceUpdate == true){

			this.forceUpdate = false;
			this.displaySubMenu();
			return;
		}
		
		
	
		
		// Losing the selection closes an open menu, but the code below still runs in the same
		// frame.
		if ( DragSystem.SELECTED == null && this.isVisible ) {
			this.hideAllUIElements();
		}
		
		// Stop updating submenu if menu is disabled
		if(UISystem.getUIPhase() == UIPhase.Disable){
			// Hidden once on entering Disable; later Disable frames just return.
			if(!this.didDisable){
				didDisable = true;
				this.hideAllUIElements();
			}
			return;
		}
		// Coming back to Enable replays lastState, so the menu reappears for the object that was
		// selected before.
		if(UISystem.getUIPhase() == UIPhase.Enable && didDisable) {
			didDisable = false;
			this.displaySubMenu(this.lastState);
		}
		
		
		// While a touch is on the UI the selection is not followed; the only reaction is closing
		// the menu when one of the pressed hits is the galaxy view button.
		if(Inputs.isTouchingUI){
			
			if(Inputs.downHits2D == null){
				return;
			}
			
			for(int i=0; i<Inputs.downHits2D.Length; i++) {
				if(Inputs.downHits2D[i].collider == null){
					continue;
				}
				
				if(Inputs.downHits2D[i].collider.gameObject.name == "Button (galaxyView)"){
					this.hideAllUIElements();
					return;
				}
			}
			
			return;
		} else if (!Inputs.mouseDown){
			this.didUpdateDisplay = false;
		}
		
		
		if(this.didUpdateDisplay){
			return;
		}
		
		// Redraws only on a change of selection, so an unchanged selection is not rebuilt every
		// frame.
		if(DragSystem.SELECTED != this.selectedObj) {
			this.selectedObj = DragSystem.SELECTED;
			this.displaySubMenu();
		}
	}
	
	
	
	// passed in ID overwrites local one. put UI id straight out
	private void displaySubMenu(int _UIID=-2){
		// Hides everything first, then rebuilds. The default -2 reads the id from
		// DragSystem.SELECTED's Status and needs both selections set; any other value skips those
		// checks and is used as given.
		int UIID = -1;
		
		this.hideAllUIElements();
		
		
		if(_UIID != -2){
			UIID = _UIID;
		} else {
			
			if(this.selectedObj == null){
				return;
			}
			
			if(DragSystem.SELECTED == null){
				return;
			}
			UIID = DragSystem.SELECTED.GetComponent<Status>().id;
		}
		
		
		if( this.selectedObj == null ){
			return;
		}
		
		// Objects carrying UIBuildDecision get no sub-menu.
		if ( this.selectedObj.GetComponent<UIBuildDecision>() != null )
		{
			hideAllUIElements();
			return;
		}
		
	
		// Stored before the id is re-read below, so refresh replays the value that came in.
		this.lastState = UIID;
		
		//Show subMenus if necessary
		if(UIID != -1) {
			// Any id other than -1 is re-read from the selected object's Status, so a replayed
			// lastState only decides whether an id is taken from the selection; -1 matches no case
			// in the switch.
			UIID = this.selectedObj.GetComponent<Status>().id;
		}

		
		
		// handle resources....
		if(UIID == 2 || UIID == 3 || UIID == 4) {
			
			// Ids 2, 3 and 4 are handled here and have no case in the switch below.
			ResourcePool pool = this.selectedObj.GetComponent<ResourcePool>();
			
			// While the pool shows its own icon and storage is not full, no menu is built and the
			// method returns before isVisible is set.
			if ( pool != null && pool.displayIcon == true && !pool.strageFull )
			{
				return;
			}
			
			if(pool != null){
				
				// With currentYield 0.5 the pool is not collectable; with maxYield 100 and
				// currentYield 100 it is collectable and full.
				bool collectable = pool.currentYield >= 1;
				bool full = pool.maxYield <= pool.currentYield;
				
				displayUIResource(UIID, collectable, full);
				
			} else {
				// A resource id without a ResourcePool gets the construction menu.
				displayUICancelBuild();
			}
		} 
		
		
		
		// this switch handles ALL UI elements subMenus, not just resources
		switch(UIID) {
		
		case 0:
			displayUIStructure();
			break;
		
		case 100:
			displayUICapitalShip ();
			break;
		case 101:
			displayUICapitalShip ();
			break;
		case 102:
			displayUICapitalShip ();
			break;
		case 103:
			displayUICapitalShip ();
			break;
		case 104:
			displayUICapitalShip ();
			break;
			
		// research facility
		case 5:
			displayUILab();
			break;
		// shipbay
		case 6:
			displayUIShipBay();
			break;
		// shield
		case 13:
			displayUIStructure();
			break;
		// energy
		case 7:
			displayUIStructure();
			break;
		// engi
		case 8:
			displayUIStructure();
			break;
		// silo
		case 9:
			displayUIStructure ();
			break;
		case 24:
			displayUIStructure ();
			break;
		case 25:
			displayUIStructure ();
			break;
		case 26:
			displayUIStructure ();
			break;
		case 53:
			displayUIStructure();
			break;
		case 58:
			displayUIStructure ();
			break;
		case 59:
			displayUIStructure ();
			break;
		
		// traps
		case 14:
			displayUIStructure ();
			break;
		case 15: 
			displayUIStructure ();
			break;
		case 16:
			displayUIStructure ();
			break;
		case 19:
			displayMineStructure ();
			break;
		case 20:
			displayMineStructure ();
			break;
		case 21:
			displayMineStructure ();
			break;
		
		case 50:
			displayUIAllianceHall ();
			break;
		
		case 700:
			displayUIElemetLab ();
			break;
			
		default:
			break;
		}
		
		// Setting lastSelected starts the per-frame price updates in countDiamonds.
		this.lastSelected = this.selectedObj;
		playTweenAnimation();
		this.isVisible = true;
		

		// An existing UIStructureInfo is replaced by a fresh component for the newly shown menu.
		UIStructureInfo structInfo = this.selectedObj.GetComponent<UIStructureInfo>();
		
		if ( structInfo != null )
		{
			UnityEngine.Object.Destroy( structInfo );
			this.selectedObj.AddComponent<UIStructureInfo>();
		}	
	}
	
	private void displayUIShipBay(){
		
		// if we have any cruisers
		bool cruiserExists = false;
		// Any unlocked Status of the capital type counts; only then does the ship bay get the
		// upgrade button.
		foreach(Status status in Status.getAllStatusObject()){
			if(status.locked == 0 && status.idType == Status.ID_TYPE_CAPITAL) {
				cruiserExists = true;
			}
		}
		
		if(cruiserExists){
			this.displayUIStructure();
		}
		else {
			this.menu.SetActive(true);
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			alignActiveButtons(1);
			
		}
		
	}
	
	
	private void displayUIStructure(){
		this.menu.SetActive(true);
		// No Timable, or a builtDateTime already in the past, counts as finished; otherwise
		// construction is running and the cancel/instant menu is shown. The same test recurs in
		// the other display methods.
		if(this.selectedObj.GetComponent<Timable>() == null || TimeSystem.timeInPast(this.selectedObj.GetComponent<Status>().builtDateTime)){
			
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_UPGRADE, string.Empty, "Button (upgrade)", DiamondMode.None);

			alignActiveButtons(2);
		}
		else{
			
			this.displayUICancelBuild();
		}
	}
	
	/// <summary>
	/// Slots are Info, Upgrade and Collect, with the collect skin picked from the flags worked out
	/// in displaySubMenu.
	/// </summary>
	private void displayUIResource(int id, bool collectable, bool full){
		
		this.menu.SetActive(true);
		
		
		if(this.selectedObj.GetComponent<Timable>() == null || TimeSystem.timeInPast(this.selectedObj.GetComponent<Status>().builtDateTime)) {
			
			string collectButtonName = string.Empty;
			
			if(id == 2){ // resource1
				if ( !collectable ) {
					collectButtonName = BUTTON_RESOURCE1_COLLECT_UNABLE;
				} else if ( full ) {
					collectButtonName = BUTTON_RESOURCE1_COLLECT_FULL;
				} else {
					collectButtonName = BUTTON_RESOURCE1_COLLECT;
				}
			}
			else if(id == 3){ // resource2
				if ( !collectable ) {
					collectButtonName = BUTTON_RESOURCE2_COLLECT_UNABLE;
				} else if ( full ) {
					collectButtonName = BUTTON_RESOURCE2_COLLECT_FULL;
				} else {
					collectButtonName = BUTTON_RESOURCE2_COLLECT;
				}
			}
			
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_UPGRADE, string.Empty, "Button (upgrade)", DiamondMode.None);
			this.updateButton(2, collectButtonName, string.Empty, "Button (collect)", DiamondMode.None);
			
			

			alignActiveButtons(3);
		} else {
			displayUICancelBuild();
		}
	}
	
	private void displayUIElemetLab(){
		
		this.menu.SetActive(true);
		
		
		
		
		// An element generation in progress takes priority over the building's own construction
		// state.
		if(SceneSystem.DATA.elementSystem.getGenerationState() == ElementGenerationState.Generating){
			
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_CANCEL, string.Empty, "Button (cancelElementGen)", DiamondMode.None);
			// Its price comes from the element system's current generation, not from a Timable.
			this.updateButton(2, BUTTON_INSTANT_02, "Common_Icon_Make", "Button (instantElementGen)", DiamondMode.InstantElementGen);
			this.updateButton(3, "Home_Button_Popup_ElementRefinery", string.Empty, "Button (elementBoard)", DiamondMode.None);
			
			
			alignActiveButtons(4);
		} 
		else if(this.selectedObj.GetComponent<Timable>() == null || TimeSystem.timeInPast(this.selectedObj.GetComponent<Status>().builtDateTime)){
			
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_UPGRADE, string.Empty, "Button (upgrade)", DiamondMode.None);
			this.updateButton(2, "Home_Button_Popup_Make", string.Empty, "Button (elementMake)", DiamondMode.None);
			this.updateButton(3, "Home_Button_Popup_ElementRefinery", string.Empty, "Button (elementBoard)", DiamondMode.None);
			
			alignActiveButtons(4);
			
		} else {
			
			this.menu.SetActive(true);
			Debug.Log ("displayUICancelBuild");
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_CANCEL, string.Empty, "Button (cancelBuild)", DiamondMode.None);
			
			// set skin/display of build button here to instant or speedup
			
			if(SceneSystem.DATA.vipSystem.canShorten(VipShortenMode.Construction)){
				this.updateButton(2, BUTTON_VIP, string.Empty, "Button (vipBuild)", DiamondMode.VIP);
			} else {
				this.updateButton(2, BUTTON_INSTANT_02, "HomeBase_Icon_Upgrading", "Button (instantBuild)", DiamondMode.InstantUpgrade);
			}
			
			
			this.updateButton(3, "Home_Button_Popup_ElementRefinery", string.Empty, "Button (elementBoard)", DiamondMode.None);

			alignActiveButtons(4);
		}
		
	}
	
	private void displayUILab() {
		
		this.menu.SetActive(true);
		
		ResearchFacility facility = this.selectedObj.GetComponent<ResearchFacility>();
		
		// A running research takes priority over the construction check.
		if ( facility != null  && facility.currentResearchStatus != null )
		{
			displayUICancelResearch();
			return;
		}
		
		
		if ( this.selectedObj.GetComponent<Timable>() == null || TimeSystem.timeInPast( this.selectedObj.GetComponent<Status>().builtDateTime ) )
		{
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_UPGRADE, string.Empty, "Button (upgrade)", DiamondMode.None);
			this.updateButton(2, BUTTON_RESEARCH, string.Empty, "Button (research)", DiamondMode.None);
			
			this.alignActiveButtons(3);
		}
		else
		{
			displayUICancelBuild();
		}
	}
	
	private void displayUICapitalShip(){
		
		this.menu.SetActive(true);
		
		// Under construction: Info, Cancel and a VIP or instant build slot.
		if ( this.selectedObj.GetComponent<Timable>() != null && !TimeSystem.timeInPast( this.selectedObj.GetComponent<Status>().builtDateTime ) )
		{
		
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_CANCEL, string.Empty, "Button (cancelBuild)", DiamondMode.None);
			// set skin/display of build button here to instant or speedup
		
			if(SceneSystem.DATA.vipSystem.canShorten(VipShortenMode.Construction)){
				this.updateButton(2, BUTTON_VIP_02, "HomeBase_Icon_Upgrading", "Button (vipBuild)", DiamondMode.VIP);
			} else {
				// has to be 02 to fit correctly (to make pixel perfect)
				this.updateButton(2, BUTTON_INSTANT_02, "HomeBase_Icon_Upgrading", "Button (instantBuild)", DiamondMode.InstantUpgrade);
			}
			
			this.alignActiveButtons(3);
			
			if ( this.selectedObj.GetComponent<CapitalRepairsSystem>() != null )
			{
				if(SceneSystem.DATA.vipSystem.canShorten(VipShortenMode.CapitalRepair)){
					this.updateButton(3, BUTTON_VIP_02, "Common_Icon_Status_HP", "Button (vipRepair)", DiamondMode.VIP);
				} else {
					this.updateButton(3, BUTTON_INSTANT_02, "Common_Icon_Status_HP", "Button (instantRepair)", DiamondMode.InstantRepair);
				}
				
				
				// A ship with a repair system gets a fourth slot, and the row is widened again
				// from three to four.
				this.alignActiveButtons(4);
			}
		}
		else
		{
			// A locked ship only shows Info and announces that the dock must be upgraded first.
			if ( this.selectedObj.GetComponent<Status>().locked == 1 )
			{
				updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
				this.alignActiveButtons(1);
				
				UISystem.displayAnnouncement(Localizable.parse("MSG_UPGRADE_DOCK_FIRST"));
			}
			else
			{
				if ( this.selectedObj.GetComponent<CapitalRepairsSystem>() != null )
				{
					this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
					this.updateButton(1, BUTTON_UPGRADE, string.Empty, "Button (upgrade)", DiamondMode.None);
					// has to be 02 to fit correctly (to make pixel perfect)
					if(SceneSystem.DATA.vipSystem.canShorten(VipShortenMode.CapitalRepair)){
						this.updateButton(2, BUTTON_VIP_02, "Common_Icon_Status_HP", "Button (vipRepair)", DiamondMode.VIP);
					} else {
						this.updateButton(2, BUTTON_INSTANT_02, "Common_Icon_Status_HP", "Button (instantRepair)", DiamondMode.InstantRepair);
					}
					
					
					this.alignActiveButtons(3);
				}
				else
				{
					this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
					this.updateButton(1, BUTTON_UPGRADE, string.Empty, "Button (upgrade)",  DiamondMode.None);
					alignActiveButtons(2);
				}
			}
		}
	}
	
	/// <summary>
	/// Used whenever a building is still under construction; the VIP slot replaces the paid instant
	/// slot when the VIP system can shorten construction.
	/// </summary>
	private void displayUICancelBuild(){
		this.menu.SetActive(true);
		Debug.Log ("displayUICancelBuild");
		this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
		this.updateButton(1, BUTTON_CANCEL, string.Empty, "Button (cancelBuild)", DiamondMode.None);
		
		// set skin/display of build button here to instant or speedup
		
		if(SceneSystem.DATA.vipSystem.canShorten(VipShortenMode.Construction)){
			this.updateButton(2, BUTTON_VIP, string.Empty, "Button (vipBuild)", DiamondMode.VIP);
		} else {
			this.updateButton(2, BUTTON_INSTANT, string.Empty, "Button (instantBuild)", DiamondMode.InstantUpgrade);
		}
		
		
		alignActiveButtons(3);
	}
	
	private void displayUICancelResearch(){
		this.menu.SetActive(true);
		this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
		this.updateButton(1, BUTTON_CANCEL, string.Empty, "Button (cancelResearch)", DiamondMode.None);
		
		
		if(SceneSystem.DATA.vipSystem.canShorten(VipShortenMode.Research)){
			this.updateButton(2, BUTTON_VIP, string.Empty, "Button (vipResearch)", DiamondMode.VIP);
		} else {
			this.updateButton(2, BUTTON_INSTANT, string.Empty, "Button (instantResearch)", DiamondMode.InstantResearch);
		}
		
		// The fourth slot keeps the research screen reachable while research runs.
		this.updateButton(3, BUTTON_RESEARCH, string.Empty, "Button (research)", DiamondMode.None);
		
		alignActiveButtons(4);
	}
	
	/// <summary>
	/// Traps of ids 19 to 21 only offer Info.
	/// </summary>
	private void displayMineStructure(){
		this.menu.SetActive(true);
		this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
		alignActiveButtons(1);
	}
	
	private void displayUIAllianceHall()
	{	
		
		this.menu.SetActive(true);
	
		if ( this.selectedObj.GetComponent<Timable>() == null || TimeSystem.timeInPast( this.selectedObj.GetComponent<Status>().builtDateTime ) )
		{
			this.updateButton(0, BUTTON_INFO, string.Empty, "Button (info)", DiamondMode.None);
			this.updateButton(1, BUTTON_REINFORCEMENT, string.Empty, "Button (aliment)", DiamondMode.None);
			// Only this slot runs in sosMode, so its SOS timer panel shows.
			this.updateButton(2, BUTTON_SOS, string.Empty, "Button (sos)", DiamondMode.None, true);
			
			this.alignActiveButtons(3);
		}
		else
		{
			displayUICancelBuild();
		}
	}
	
	/// <summary>
	/// Enables the first count slots, disables the rest, lets the grid re-layout and sizes the base
	/// sprite at 110 per slot plus one; with 3 slots the width is 440.
	/// </summary>
	private void alignActiveButtons(int count){
		for(int i=0; i<this.buttons.Count; i++) {
			if(i < count){
				buttons[i].button.SetActive(true);
			} else {
				buttons[i].button.SetActive(false);
			}
		}
		buttonGrid.Reposition();
		baseSprite.width = 110 * (count+1);
	}
	
	/// <summary>
	/// Scale x is left at 0 so playTweenAnimation always grows the panel from nothing.
	/// </summary>
	private void hideAllUIElements(){
		if(this.menu == null){
			Debug.LogWarning("Missing Panel (submenu)");
			return;
		}
		this.menu.SetActive(false);
		this.lastSelected = null;
		this.isVisible = false;
		menu.transform.localScale = new Vector3(0, 1, 1);
		
	}
	
	/// <summary>
	/// Scales the panel from zero width to full size over 0.1 seconds.
	/// </summary>
	private void playTweenAnimation(){
		menu.transform.localScale = new Vector3(0, 1, 1);
		TweenScale.Begin(this.menu, 0.1f, Vector3.one);
	}

	/// <summary>
	/// Shows each active slot's price: the Timable's diamondsRequired for upgrade, research and
	/// repair, the element system's instant cost, or a free label for VIP. A priced slot that finds
	/// no source closes the menu and clears the DragSystem selection.
	/// </summary>
	private void countDiamonds(){
		
		foreach(MenuButton button in buttons) {

			Timable target = null;
		
			// Inactive slots and slots without a price mode keep their price panel hidden.
			if(!button.button.activeSelf || button.diamondMode == DiamondMode.None){
				button.diamondsDisplay.SetActive(false);
				continue;
			} else {
				button.diamondsDisplay.SetActive(true);
			}
			
			bool visibleDiamonds = false;
			
			if(button.diamondMode == DiamondMode.InstantUpgrade){
				
				// The instant upgrade price comes from the selected object's own Timable.
				target = lastSelected.GetComponent<Timable>();
				visibleDiamonds = true;
				
			} else if(button.diamondMode == DiamondMode.InstantResearch){
				
				ResearchFacility facility = lastSelected.GetComponent<ResearchFacility>();
				
				if(facility.currentResearchStatus != null){
					// The research price comes from the running research's Timable.
					target = facility.currentResearchStatus.GetComponent<Timable>();
					visibleDiamonds = true;
				}
						
			} else if(button.diamondMode == DiamondMode.InstantRepair){
				CapitalRepairsSystem capRepair = lastSelected.GetComponent<CapitalRepairsSystem>();
				
				
				if(capRepair != null){
					Transform repairsMeter = capRepair.repairsMeter.transform;
					
					if(repairsMeter != null){
						// The repair price comes from the Timable on the repairs meter.
						target = repairsMeter.GetComponent<Timable>();
						visibleDiamonds = true;
					}
					
				}
				
				
			} else if(button.diamondMode == DiamondMode.InstantElementGen) {

				button.diamondsLabel.text = SceneSystem.DATA.elementSystem.generating.requireInstantDiamonds.ToString();
				visibleDiamonds = true;
				
			} else if (button.diamondMode == DiamondMode.VIP){
				button.diamondsLabel.text = Localizable.parse("LABEL_FREE");
				visibleDiamonds = true;
			}
			
			
			// Numeric prices are written last, after the mode picked a Timable.
			if(target != null){
				button.diamondsLabel.text = string.Empty + target.diamondsRequired;
			}
			
			
			// A priced slot whose source is gone closes the menu and clears the selection.
			if(visibleDiamonds == false){
				this.hide();
				SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
			}
		}
	}
	
	
	/// <summary>
	/// Reskins, renames and resets one slot. Only a None price mode hides the price panel here;
	/// other modes are shown by countDiamonds on the next frame.
	/// </summary>
	private void updateButton(int index, string background, string subIconName, string name, DiamondMode diamondMode, bool sosMode = false) {
		
		GameObject button = this.buttons[index].button;
		
		this.buttons[index].diamondMode = diamondMode;
		this.buttons[index].sosMode = sosMode;
		
		button.GetComponent<UISprite>().spriteName = background;
		button.GetComponent<UIButton>().normalSprite = background;
		button.transform.FindChild<UISprite>( "Sprite (subIcon)" ).spriteName = subIconName;
		// The same cloned slot takes a different name for each action it shows.
		button.name = name;
		
		// Resizes the slot to the new background sprite, which is why the _02 skins are picked
		// where a different size is needed.
		button.GetComponent<UISprite>().MakePixelPerfect();
		if(diamondMode == DiamondMode.None){
			this.buttons[index].diamondsDisplay.SetActive(false);
		}
		
		UISosTimable timable = this.buttons[index].sosTimerDisplay.GetComponent<UISosTimable>();
		
		if(sosMode){
			this.buttons[index].sosTimerDisplay.SetActive(true);
			
			
			// Looks for an "sos" entry in the first player record; without one the timer keeps its
			// previous date.
			if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][ 0 ][ "sos" ] != null){
				
				// The stored request date is parsed and converted to UTC for the timer.
				timable.date = DateTime.Parse((string)SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][ 0 ][ "sos" ]["requestDate"]).ToUniversalTime();
				
				
			}
			
		} else {
			
			// Non-SOS slots reset the timer date to MinValue and hide its panel.
			timable.date = DateTime.MinValue;
			this.buttons[index].sosTimerDisplay.SetActive(false);
		}
		
	}
	
	public void hide( ) {
		this.hideAllUIElements ();
	}
	
	/// <summary>
	/// Static so other systems can ask without a reference; false when no instance exists.
	/// </summary>
	public static bool visibleUI {
		get { 
			if(instance == null){
				return false;
			}
			return instance.isVisible; 
		}
	}
	
	
	/// <summary>
	/// Redraws from lastState while visible and otherwise just makes sure everything is hidden.
	/// </summary>
	public void refresh(){
		if(this.isVisible){
			displaySubMenu(this.lastState);		
		} else {
			hideAllUIElements();
		}
	}
}
