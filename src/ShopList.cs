/*
 * Runs the shop panel, which has one tab per category. openShop hides the HUD objects, clears
 * placed selections, slides the panel up and builds the card grid for the chosen category.
 * closeShop restores the HUD, slides the panel back and deactivates it when the tween ends. Civic
 * and military cards come from fixed structure ID arrays and are filled through ShopItem. Resource
 * cards come from the purchase system's paid item list and are filled through ShopPaidItem. Every
 * button routes to buttonClickHandler, which dispatches on the GameObject name, and openShop
 * relies on the child references that Start resolves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;


public class ShopList : MonoBehaviour {
	/// <summary>
	/// Refilled by createResourceShopData each time the resources tab is built;
	/// createItemListFromCategory reads its Count, so it must be filled first.
	/// </summary>
	static List<PaidItemDetail>	paidItemList				= null;

	/// <summary>
	/// Category numbers double as tab suffixes: updateTabDisplay matches "Button (tab{N})" and the
	/// click handler maps tab1..tab4 to these values.
	/// </summary>
	public const int CATEGORY_CIVIC			= 1;
	public const int CATEGORY_MILITARY		= 2;
	public const int CATEGORY_DECORATIONS	= 3;
	public const int CATEGORY_RESOURCES			= 4;

	/// <summary>
	/// HUD objects hidden while the shop is open and reactivated in closeShop. The list is filled
	/// lazily by name lookup, so entries can be null and are null-checked.
	/// </summary>
	public List<GameObject> currentlyOpenUI;

	DataSystem gameData;

	GameObject cloneItem;
	GameObject clonePaidItem;
	GameObject tabs;

	/// <summary>
	/// Structure IDs in card order, so the card named "ShopItem_N" maps to shopItems[N-1].
	/// </summary>
	int[] shopItems;

	int selectedCategory	= CATEGORY_CIVIC;
	/// <summary>
	/// When set, the tabs other than the selected one are greyed and disabled; closeShop clears it.
	/// </summary>
	bool disableOtherTabs;
	/// <summary>
	/// Gates card taps in the default branch of the click handler, so taps during the closing slide
	/// are ignored.
	/// </summary>
	bool isOpenShop			= false;

	UIGrid grid;
	UIScrollView scrollView;
	UIWidget			vipStatus				= null;
	GameObject			noItemLabel				= null;
	GameObject			legalButton				= null;		// 特商法.

	void OnEnable() {
	}

	// Use this for initialization
	void Start () {
		// All references are looked up by child path, so renaming those children in the prefab
		// breaks this setup.
		gameData		= SceneSystem.DATA;
		cloneItem		= transform.FindChild("GameObject (container)/ShopItem").gameObject;
		clonePaidItem	= transform.FindChild("GameObject (container)/ShopPaidItem").gameObject;
		tabs 			= transform.FindChild("GameObject (tabs)").gameObject;

		grid		= transform.FindChild<UIGrid>("GameObject (container)");
		scrollView	= grid.GetComponent<UIScrollView>();

		vipStatus	= transform.FindChild< UIWidget >("Panel (vip)");
		noItemLabel	= transform.FindChild("Label (noItem)").gameObject;
		legalButton	= transform.FindChild("Button (legal)").gameObject;

		// Every tab shares one handler, which tells the tabs apart by GameObject name.
		foreach (Transform tab in tabs.transform) {
			EventDelegate.Set (tab.gameObject.GetComponent<UIButton>().onClick, buttonClickHandler);
		}

		EventDelegate.Set( legalButton.GetComponent< UIButton >().onClick, buttonClickHandler );

		// The panel stays hidden until openShop activates it.
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Rebuilds only on a real change, so tapping the current tab does nothing.
	/// </summary>
	void changeCategory(int category) {
		if (selectedCategory != category) {
			selectedCategory = category;
			buildShopItems ();
		}
	}

	/// <summary>
	/// Routes all tabs, the close button, the legal button and every card clone through one switch
	/// on UIButton.current's name.
	/// </summary>
	void buttonClickHandler () {
		UIButton buttonPressed = UIButton.current;

		// During the tutorial phase every press goes to tutorialAction and normal dispatch is
		// skipped.
		if (SceneSystem.PHASE == SceneSystem.PHASE_TUTORIAL) {
			tutorialAction (buttonPressed);
			return;
		}

		switch (buttonPressed.name) {
		case "Button (tab1)":
			changeCategory (CATEGORY_CIVIC);
			break;
		case "Button (tab2)":
			changeCategory (CATEGORY_MILITARY);
			break;
		case "Button (tab3)":
			changeCategory (CATEGORY_DECORATIONS);
			break;
		case "Button (tab4)":
			changeCategory (CATEGORY_RESOURCES);
			break;
		case "Button (closeShop)":
			closeShop ();
			break;
		case "Button (legal)":
			UITokusyo.open();
			break;
		// Reached by card clones; names containing "ShopItem_disabled" only announce
		// MSG_MAX_BUILT.
		default:
			if(!isOpenShop)
				return;

			if (!buttonPressed.name.Contains ("ShopItem_")) {
				Debug.LogWarning ("Returned - Was not a shop item");
				return;
			}

			if (buttonPressed.name.StartsWith ("ShopItem_disabled")) {
				UISystem.displayAnnouncement (Localizable.parse ("MSG_MAX_BUILT"));
				return;
			}

			// Ignores a press that was part of a drag, such as scrolling the grid.
			if (Inputs.didMove)
				return;

			if (selectedCategory == CATEGORY_MILITARY || selectedCategory == CATEGORY_CIVIC) {
				// Disabled names were rejected above, so only "ShopItem_N" reaches this parse;
				// "ShopItem_3" gives x 3 and reads shopItems[2].
				int x		= int.Parse(buttonPressed.name.Replace ("ShopItem_", string.Empty));
				ShopItem si	= buttonPressed.GetComponent<ShopItem> ();
				int sid		= shopItems [x - 1];

				if (si == null)
					return;

				if (sid == -1)
					return;

				GameObject worldGO = SceneSystem.WORLD;
				int r1	= int.Parse(si.data["costResource2"].ToString ());
				int r2	= int.Parse(si.data["costResource3"].ToString ());
				int t	= int.Parse(si.data["time"].ToString ());
			
				// Starts placement: a Warpable on the world carries the structure ID, the costs
				// and the build time, positioned at the negated world local position.
				Warpable b			= worldGO.AddComponent<Warpable> ();
				b.shipIndex			= -1;
				b.shipID			= sid;
				b.shipAlliance		= 0;
				b.location			= Vector3.zero - worldGO.transform.localPosition;
				b.setBuildable (0, r1, r2, t);
			}

			if( selectedCategory == CATEGORY_RESOURCES )
			{
				// Paid cards use a zero-based index into paidItemList, e.g. "ShopItem_1" gives 0.
				int itemNo = int.Parse(buttonPressed.name.Replace ("ShopItem_", string.Empty)) - 1;
				purchaseDiamonds( itemNo );
			}

			// Resource taps close the shop inside purchaseDiamonds, and only when the purchase
			// proceeds.
			if( selectedCategory != CATEGORY_RESOURCES )
			{
				closeShop ();
			}

			break;
		}
	}

	/// <summary>
	/// The resources tab refreshes the paid list, makes the VIP panel fully opaque with its
	/// colliders on, and shows the legal button only when the first paid item is priced in JPY. The
	/// other tabs dim the VIP panel to half alpha and turn its colliders off.
	/// </summary>
	void buildShopItems() {
		if( selectedCategory == CATEGORY_RESOURCES )
		{
			createResourceShopData();
			vipStatus.alpha	= 1.0f;
			foreach (Collider collider in vipStatus.GetComponentsInChildren< Collider >()) {	// なぜかVIPのとこの当たり判定が配置しない.
				collider.enabled	= true;
			}
			legalButton.SetActive( false );
			
			if( 0 < paidItemList.Count && paidItemList[ 0 ].currencyCode == "JPY" )
			{	// 円. //
				legalButton.SetActive( true );
			}
		}
		else
		{
			vipStatus.alpha	= 0.5f;
			foreach (Collider collider in vipStatus.GetComponentsInChildren< Collider >()) {	// なぜかVIPのとこの当たり判定が配置しない.
				collider.enabled	= false;
			}
			legalButton.SetActive( false );
		}

		// An empty list shows noItemLabel: MSG_NO_ITEM for resources, MSG_COMMING_SOON otherwise
		// (decorations is always empty).
		shopItems = createItemListFromCategory (selectedCategory);

		if (shopItems.Count () > 0) {
			noItemLabel.SetActive( false );
		} else {
			noItemLabel.SetActive( true );
			var localizable	= noItemLabel.GetComponent< UILocalizable >();
			if( selectedCategory == CATEGORY_RESOURCES )
			{
				localizable.variable	= "MSG_NO_ITEM";
			}
			else
			{
				localizable.variable	= "MSG_COMMING_SOON";
			}
			localizable.refresh();
		}

		buildGenericList ();

		updateTabDisplay (selectedCategory);
	}

	/// <summary>
	/// Replaces all cards with fresh clones. The chosen template is activated so that its clones
	/// start active, then both templates are hidden again.
	/// </summary>
	void buildGenericList() {
		destroyShopItems ();

		GameObject cloneBase;
		if( selectedCategory == CATEGORY_RESOURCES )
			cloneBase	= clonePaidItem;
		else
			cloneBase	= cloneItem;

		cloneBase.SetActive (true);

		for (int shopItemI = 0; shopItemI < shopItems.Length; shopItemI++) {
			int structureID 			= shopItems [shopItemI];

			// Current count of this structure the player owns; it is compared below with the limit
			// at the current level.
			int built 					= gameData.getPlayerStructureAmountByID (structureID);
			
			GameObject itemObj			= createListItem (shopItemI, cloneBase);

			Hashtable hash = new Hashtable ();

			if (selectedCategory == CATEGORY_MILITARY || selectedCategory == CATEGORY_CIVIC) {
				StructureLevel mapStructure 	= StructureMap.getLevel (structureID, 1);

				hash ["itemObj"] 				= itemObj;
				hash ["name"] 					= Status.getNameFromID (structureID);
				hash ["icon"] 					= UISystem.structureIconFromID (structureID);
				hash ["costResource2"] 			= mapStructure.resource2.ToString ();
				hash ["costResource3"] 			= mapStructure.resource3.ToString ();
				hash ["time"] 					= mapStructure.buildTime.ToString ();
				hash ["built"] 					= built;
				hash ["description"] 			= Status.getDescriptionFromID (structureID);
				// Placeholder immediately replaced by the real limit below.
				hash ["maxBuildable"] 			= 0;

				int maxBuildable = SceneSystem.DATA.getMaxBuildableAtCurrentSCLevel (structureID);
				hash ["maxBuildable"] = maxBuildable;
				// Example: maxBuildable 3 with built 3 gives 0, so the card is renamed disabled
				// and gets a locked message.
				int remainingNew = maxBuildable - built;

				if (remainingNew > 0) {
					// Structure 50 additionally needs didUnlockAllianceHall, even when below its
					// limit.
					if (structureID == 50 && !SceneSystem.DATA.didUnlockAllianceHall ()) {
						itemObj.name = itemObj.name.Replace ("ShopItem_", "ShopItem_disabled_");
						hash ["lockedMessage"] = Localizable.parse ("MSG_FIND_ALLIANCE_HALL");
					}
				} else {
					itemObj.name = itemObj.name.Replace ("ShopItem_", "ShopItem_disabled_");
					// Nothing is buildable yet and none is built, but level 1 has a positive
					// quantity, so the message names the level from reqScLvforQty.
					if( maxBuildable < 1 && built < 1 && (int)mapStructure.quantity > 0 ) {	// 最初の段階で建設可能数0の場合.
						hash ["lockedMessage"]	= Localizable.parse ("MSG_UPGRADE_TO_LEVEL_UNLOCK").Replace ("<structure>", Localizable.parse ("STRUCTURE_NAME_STAR_COMMAND")).Replace ("<level>", mapStructure.reqScLvforQty.ToString ());
					} else {
						// A nextLevel of 0 means no higher level raises the limit, so the card
						// reports MSG_MAX_BUILT. Otherwise an "unlock" message is shown when none
						// is built and an "upgrade" message when some are.
						int nextLevel = SceneSystem.DATA.getNextReqScLvforQty(structureID);		// 次の解除レベル.
						if( nextLevel == 0 )
						{
							hash ["lockedMessage"] = Localizable.parse ("MSG_MAX_BUILT");
						}
						else
						{
							if( built < 1 )
							{
								hash ["lockedMessage"] = Localizable.parse ("MSG_UPGRADE_TO_LEVEL_UNLOCK").Replace ("<structure>", Localizable.parse ("STRUCTURE_NAME_STAR_COMMAND")).Replace ("<level>", nextLevel.ToString ());
							}
							else
							{
								hash ["lockedMessage"] = Localizable.parse ("MSG_UPGRADE_TO_LEVEL").Replace ("<structure>", Localizable.parse ("STRUCTURE_NAME_STAR_COMMAND")).Replace ("<level>", nextLevel.ToString ());
							}
						}
					}
				}
				updateItemObjectDisplay (itemObj, hash);
			}

			if( selectedCategory == CATEGORY_RESOURCES )
			{
				var item	= itemObj.GetComponent<ShopPaidItem>();
				// Card i shows paidItemList[i], the same order used to build the resource card
				// names.
				item.updateDisplay( paidItemList[ shopItemI ] );
			}
		}

		UIWidget widget = cloneBase.GetComponent<UIWidget>();
		// Cell spacing equals the template width plus a 10-unit gap.
		grid.cellWidth					= widget.width + 10;

		// Templates stay as grid children but inactive; destroyShopItems skips them by reference.
		cloneItem.SetActive (false);
		clonePaidItem.SetActive (false);

		grid.Reposition ();

		// Destroy takes effect only at the end of the frame, so the scroll reset runs one frame
		// later.
		StartCoroutine (resetPosition ());
	}

	IEnumerator resetPosition() {
		yield return null;
		scrollView.ResetPosition ();
	}

	/// <summary>
	/// Clears any world selection in DragSystem first, then records the state that buildShopItems
	/// and updateTabDisplay read before building.
	/// </summary>
	public void openShop (int category, bool disableOtherTabs) {
		if (SceneSystem.WORLD != null) {
			DragSystem ds = SceneSystem.WORLD.GetComponent<DragSystem> ();
			if(ds != null) {
				ds.deselect();
			}
		}

		isOpenShop = true;
		selectedCategory = category;
		this.disableOtherTabs = disableOtherTabs;

		tabs.SetActive (true);

		gameObject.SetActive (true);
		closeCurrentlyOpenUI ();
		buildShopItems ();

		// Badges for all four categories are refreshed each time the shop opens.
		BadgeDisplayable.refreshWithCategory(CATEGORY_CIVIC);
		BadgeDisplayable.refreshWithCategory(CATEGORY_DECORATIONS);
		BadgeDisplayable.refreshWithCategory(CATEGORY_MILITARY);
		BadgeDisplayable.refreshWithCategory(CATEGORY_RESOURCES);

		var panelVip	= transform.FindChild< UIVipStatus >("Panel (vip)");
		panelVip.refresh( SceneSystem.DATA.vipSystem );
	}

	/// <summary>
	/// Clears isOpenShop immediately so card taps stop, then slides the anchor offset to zero over
	/// 0.1 s. When that ends, the panel deactivates and the UI phase resets to none unless an
	/// animation phase is running.
	/// </summary>
	public void closeShop () {
		isOpenShop = false;
		for (int i = 0; i < currentlyOpenUI.Count; i++) {
			if (currentlyOpenUI [i] != null) 
				currentlyOpenUI [i].SetActive (true);
		}

		TweenAnchorOffset toBottom = TweenAnchorOffset.Begin (this.gameObject, 0.1f, new Vector2 (0.0f, 0.0f));
		EventDelegate.Add(toBottom.onFinished, () => {
			this.gameObject.SetActive(false);
			if (UISystem.getUIPhase () != UIPhase.IN_ANIMATION)
				UISystem.PHASE = UISystem.PHASE_NONE;
		});

		disableOtherTabs = false;
	}

	/// <summary>
	/// Hides the HUD, resets each Selectable's Draggable touch phase and calls its saveAndDestroy.
	/// It then slides the panel to a 0.55 offset over 0.1 s.
	/// </summary>
	void closeCurrentlyOpenUI() {
		if (currentlyOpenUI == null) {
			currentlyOpenUI = new List<GameObject> ();
			currentlyOpenUI.Add(GameObject.Find ("Button (shop)"));
			currentlyOpenUI.Add(GameObject.Find ("Label (playerName)"));
			currentlyOpenUI.Add(GameObject.Find ("Button (galaxyView)"));
			currentlyOpenUI.Add(GameObject.Find ("Button (attackLog)"));

		}

		for (int i = 0; i < currentlyOpenUI.Count; i++) {
			if (currentlyOpenUI [i] != null)
				currentlyOpenUI [i].SetActive (false);
		}

		Selectable[] allSelectables = FindObjectsOfType (typeof(Selectable)) as Selectable[];
		for (int i = 0; i < allSelectables.Length; i++) {
			allSelectables[i].GetComponent<Draggable>().touchPhase = (int)Draggable.TouchPhase.None;
			allSelectables[i].saveAndDestroy();
		}


		Vector2 moveTo = new Vector2 (0.0f, 0.55f);

		TweenAnchorOffset toUp = TweenAnchorOffset.Begin (this.gameObject, 0.1f, moveTo);
		// Drops finish callbacks on the returned tween, such as closeShop's deactivate handler, so
		// they do not fire when opening ends.
		toUp.onFinished.Clear();
	}

	/// <summary>
	/// Does nothing while a store purchase is still processing. A monthly pass that cannot be
	/// repurchased yet announces the wait in days. Items priced in XTS go to debugPurchase instead
	/// of the store. Any purchase that proceeds closes the shop and plays sound effect 39.
	/// </summary>
	void purchaseDiamonds( int purchaseID )
	{
		if( SceneSystem.PURCHASE.purchaseProcessing )
		{
			return;
		}
		string productID = paidItemList[ purchaseID ].productID;
		if( paidItemList[ purchaseID ].itemType == "monthlyPass" )
		{
			if( SceneSystem.DATA.monthlyPassSystem.canRepurchasePass() == false )
			{
				UISystem.displayAnnouncement( Localizable.parse( "MSG_CANNOT_BUY_MONTHLY_DIAMOND_PASS" ).Replace( "<day>", SceneSystem.DATA.monthlyPassSystem.repurchaseDays.ToString() ) );
				return;
			}
		}
		
		if( paidItemList[ purchaseID ].currencyCode == "XTS" )
		{
			debugPurchase( productID );
		}
		else
		{
			SceneSystem.PURCHASE.purchase( productID );
		}
		
		closeShop();
		SoundSystem.playSE( 39 );
	}

	// NOTE: we only want this for debugging
	public void debugPurchase(string productID) {
		// Hands the product ID to the data system's debug purchase path, bypassing
		// SceneSystem.PURCHASE.
		SceneSystem.DATA.buyPaidItemDebug( productID );
	}

	/// <summary>
	/// The clone is parented beside the template inside the grid, with its local transform reset.
	/// Its name carries the one-based index that the click handler parses back.
	/// </summary>
	GameObject createListItem (int i, GameObject cloneBase) {
		GameObject itemObj = (GameObject) Instantiate (cloneBase);
		itemObj.transform.parent = cloneBase.transform.parent;

		itemObj.transform.ResetLocalRTS ();
		itemObj.SetActive (true);

		itemObj.name = "ShopItem_" + (i + 1);

		EventDelegate.Set (itemObj.GetComponent<UIButton>().onClick, buttonClickHandler);

		return itemObj;
	}

	void destroyShopItems() {
		foreach (Transform child in grid.transform) {
			GameObject childObj = child.gameObject;
			// Keeps both templates, which live in the same grid, and deactivates the rest at once
			// because Destroy is deferred.
			if (childObj != cloneItem && childObj != clonePaidItem) {
				childObj.SetActive(false);
				Destroy (childObj); 
			}
		}
	}

	void updateItemObjectDisplay (GameObject itemObj, Hashtable hash) {
		ShopItem display = itemObj.GetComponent<ShopItem> ();
		display.updateDisplay (selectedCategory, hash);
	}


	/// <summary>
	/// The selected tab gets the on sprite at depth 14 and its arrow; the others get the off sprite
	/// at depth 11 and are disabled only when disableOtherTabs is set.
	/// </summary>
	void updateTabDisplay(int currentCategory) {
		foreach (Transform child in tabs.transform) {
			UISprite sprite = child.FindChild ("Sprite (tab)").GetComponent<UISprite> ();
			GameObject spriteArrow = child.FindChild ("Sprite (tabArrow)").gameObject;
			UILabel label = child.GetComponent<UILabel> ();
			UIButton button = child.GetComponent<UIButton> ();

			if (child.name == String.Format ("Button (tab{0})", currentCategory)) {
				label.color = Color.white;
				sprite.spriteName = "Shop_Button_On_Tab";
				sprite.depth = 14; // needs to be higher than off tabs
				button.isEnabled = true;
				spriteArrow.SetActive (true);
			} else {
				sprite.spriteName = "Shop_Button_Off_Tab";
				sprite.depth = 11; // needs to be lower than on tab

				if (disableOtherTabs) {
					label.color = Color.gray;
					button.isEnabled = false;
				} else {
					label.color = Color.white;
					button.isEnabled = true;
				}

				spriteArrow.SetActive (false);
			}
		}
	}

	//Tutorial
	void tutorialAction(UIButton e) {
		// Only the first card responds during the tutorial: it builds a level-1 turret directly
		// instead of using Warpable placement.
		if (e.name == "ShopItem_1") {
			//buildTurret 1
			
			GameObject newTurret = (GameObject)GameObject.Instantiate ((GameObject)Resources.Load ("Prefabs/structures/GameObject (turret2)"));
			newTurret.transform.parent = SceneSystem.WORLD.transform;
			// Placed 4 units along negative z from the World object's position.
			newTurret.transform.position = new Vector3 (0.0f, 0.0f, -4.0f) + GameObject.Find ("World").transform.position;									
			newTurret.transform.rotation = Quaternion.Euler (new Vector3 (0.0f, 180.0f, 0.0f)); // NOTE: "fix" for meshes loading 180 degrees off
			newTurret.transform.localScale = Vector3.one;
			newTurret.name = "GameObject (" + 8 + ")[" + 0 + "]";

			Status currentStatus = newTurret.AddComponent<Status> ();
			currentStatus._id = "turret2_1";
			currentStatus.level = 1;
			currentStatus.alliance = Status.TYPE_PLAYER;
			currentStatus.buildTime = 3;		

			currentStatus.propogateUsingID(0, 8);						
			newTurret.AddComponent<Buildable> ();		

			StructureMeshLoader dataLoader = SceneSystem.WORLD.GetComponent<StructureMeshLoader> ();
			newTurret.GetComponent<StructureMeshControl> ().SetLevel (1, 0, dataLoader, 0);

			float y = 0.0f;

			if(gameObject.GetComponent<StructureMeshControl>() != null) {
				Bounds structureBounds = gameObject.GetComponent<StructureMeshControl>().getMeshesBounds();
				y += structureBounds.max.y;
			}
		
			// The decision panel sits at least 5 units above the turret.
			if(y < 5.0f)
				y = 5.0f;
			
			GameObject n = (GameObject)GameObject.Instantiate ((GameObject)Resources.Load ("Prefabs/ui/Panel (buildDecision)"));
			n.transform.parent = newTurret.transform;
			n.transform.localPosition = Vector3.zero;
			n.transform.localScale = Vector3.one;
			n.name = "Panel (buildDecision)";
			n.transform.localPosition = new Vector3 (0.0f, y, 0.0f);			
			TransformBillboardable tb = n.AddComponent<TransformBillboardable> ();
			tb.type = TransformBillboardable.Type.Y_AXIS_UP_Z_AXIS_FORWARD;
			
			tb.reverse = true;
			//Clean up

			closeShop();
			Destroy(GameObject.Find("Panel (bouncingArrow)"));
			TutorialSystem.incrementPhase();
		}
	}

	// ローカライズ済のアイテムリストを取得.
	static private void createResourceShopData()
	{
		// Rebuilds the list from scratch each call, so earlier entries never linger.
		paidItemList	= new List< PaidItemDetail >();
		paidItemList.AddRange( SceneSystem.PURCHASE.getPaidItemDetails() );
	}

	// カテゴリーに合わせたアイテムを取得.
	static public int[] createItemListFromCategory (int category) {
		int[] shopItems = null;
		switch (category)
		{
		case CATEGORY_CIVIC:
			shopItems = new int[]{ 2, 3, 14, 15, 16, 5, 50, 700 };
			break;
		case CATEGORY_MILITARY:
			shopItems = new int[]{ 8, 9, 24, 25, 53, 13, 58, 59, 20, 21 };
			break;
		case CATEGORY_DECORATIONS:
			shopItems = new int[]{ };
			break;
		case CATEGORY_RESOURCES:
			shopItems	= new int[ paidItemList.Count ];
			for( int i = 0; i < paidItemList.Count; ++i )
			{
				shopItems[ i ]	= i + 1;
			}
			break;
		}
		return shopItems;
	}
}
