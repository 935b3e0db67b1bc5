/*
 * Builds and runs the galaxy map screen. A view switch wipes the scene and then creates the galaxy
 * environment prefab. It sets pinch zoom from the screen size, marks scan-area clouds and binds
 * server map data onto star objects found by child path. Each frame, Update saves camera state in
 * static fields, fades the gas-cloud material with zoom, and routes taps to checkTouched, which
 * selects a star or cloud and has displayNPCOptions place and fill the options panel. The static
 * ATTACK_* fields carry the picked star across scenes, so a win can play fireworks on it once the
 * map is shown again. getScanAreaStatusArray works out per-area scan, unlock and next-unlock
 * flags, which star creation, cloud setup and cloud removal all read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Manages the galaxy map view: its stars, scan area clouds and the star options panel
/// </summary>
public class GalaxySystem : MonoBehaviour
{
	/// <summary>
	/// True while the galaxy view is wanted. switchView toggles or forces it, and delayWipeOut
	/// builds or destroys the map to match it.
	/// </summary>
	public bool viewGalaxy;

	/// <summary>
	/// Area of the star last picked in checkTouched. Update reads it and resets it to 0 once
	/// ATTACK_WIN is seen.
	/// </summary>
	public static int ATTACK_STAR_AREA_INDEX = 0;

	/// <summary>
	/// Star index paired with ATTACK_STAR_AREA_INDEX. It is set and cleared at the same points.
	/// </summary>
	public static int ATTACK_STAR_INDEX = 0;

	/// <summary>
	/// When true, Update shows the review or unlock window and plays fireworks on the star named by
	/// the two ATTACK_ indices, then clears all three fields.
	/// </summary>
	public static bool ATTACK_WIN = false;

	/// <summary>
	/// Read once in Start. When true, the galaxy view is forced open and the flag is cleared, so it
	/// only affects that one Start.
	/// </summary>
	public static bool OPEN_ON_START = false;

	/// <summary>
	/// When true, Update turns the galaxy 0.02 degrees around Y each frame, so the speed depends on
	/// frame rate rather than time.
	/// </summary>
	public static bool ROTATE_MAP = false;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static GalaxySystem instance { get; private set; }

	/// <summary>
	/// Request flag read by the next Update, which pans the map to movePosition, clears the flag
	/// and reopens the options panel a frame later.
	/// </summary>
	public bool moveAction;

	/// <summary>
	/// Objects switched off when delayWipeOut returns to the home view.
	/// </summary>
	public List<GameObject> clickables = new List<GameObject>();

	public GameObject galaxyButton;

	public GameObject shopButton;

	public GameObject environmentGalaxy;

	[SerializeField]
	public static bool ENABLE_STARDUST = true;

	/// <summary>
	/// Star chosen by the last tap. It is null when a cloud is chosen or after a diamond pickup,
	/// and displayNPCOptions uses that to tell the cases apart.
	/// </summary>
	public GalaxyStar selectedStar;

	/// <summary>
	/// The tapped star or cloud object. displayNPCOptions converts its world position to place the
	/// panel and uses it for scan effects.
	/// </summary>
	public GameObject selectedObj;

	/// <summary>
	/// Cached panel children by slot: 0 scout, 1 find, 2 explore, 3 remove area, 4 required-level
	/// note. displayNPCOptions looks them up on first use.
	/// </summary>
	public Transform[] npcOptionsTransform = new Transform[5];

	/// <summary>
	/// When set, addGalaxyMap calls alterMapForTutorial after all stars are built.
	/// </summary>
	public bool updateForTutorial;

	/// <summary>
	/// Target pan position for moveAction. A positive y makes Update nudge it toward the map centre
	/// before flipping x and z.
	/// </summary>
	public Vector3 movePosition = Vector3.zero;

	/// <summary>
	/// Zoom saved when the galaxy opens and swapped back in destroyGalaxyMap, so leaving the map
	/// restores the previous zoom.
	/// </summary>
	private float previousZoomLevel = 35;

	/// <summary>
	/// Seconds since the last accepted toggle. switchView ignores non-forced toggles until this
	/// exceeds 0.5.
	/// </summary>
	private float time;

	/// <summary>
	/// Options panel taken from UISystem in addGalaxyMap and cleared in destroyGalaxyMap.
	/// displayNPCOptions does nothing while it is null.
	/// </summary>
	private GameObject panelNPCOptions;

	/// <summary>
	/// Gas-cloud object whose two meshes updateGalaxyMaterial fades.
	/// </summary>
	private GameObject galaxy;

	/// <summary>
	/// Fading part of the cloud alpha, kept between 0.15 and 0.8 by the clamp in
	/// updateGalaxyMaterial.
	/// </summary>
	private float galaxyFadeAlpha = 1;

	/// <summary>
	/// Fade direction. It becomes true once zoom exceeds 40 and false once zoom drops below 40; at
	/// exactly 40 it keeps its value.
	/// </summary>
	private bool galaxyFadeDir;

	/// <summary>
	/// Created on demand by Update and parented to environmentGalaxy, so destroying the map also
	/// destroys it and the null check passes again on the next open.
	/// </summary>
	GameObject stardust;

	/// <summary>
	/// These are static so camera state outlives this component. Update writes the last two every
	/// frame while the map exists, and addGalaxyMap restores them unless the flag is false.
	/// </summary>
	private static bool isCameraInitialized = false;
	private static Vector3 lastGalaxyPosition = Vector3.zero;
	private static float lastPinchViewZoom = 35f;

	private static Dictionary<string, int> abx;

	/// <summary>
	/// Makes the next non-tutorial addGalaxyMap recentre on the player star at default zoom.
	/// </summary>
	public static void clearCameraInitializedFlag() { isCameraInitialized = false; }

	/// <summary>
	/// Per-area state built by getScanAreaStatusArray. areaIndex counts from 1, starCount and
	/// unlockScLevel come from the galaxyMapLayout settings, and the flags are derived from player
	/// data and getStarCommandLevel.
	/// </summary>
	public class ScanAreaStatus
	{
		public int areaIndex;
		public int starCount;
		public int unlockScLevel;

		/// <summary>
		/// True for every area whose unlock level equals the lowest level among still-locked areas.
		/// </summary>
		public bool nextUnLock;
		public bool unlocked;
		public bool scanned;
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Id of the alliance's current assault, read in addGalaxyStars. createStar compares titan star
	/// ids against it.
	/// </summary>
	string currentTA = string.Empty;

	void Start()
	{
		// Lets a scene request the galaxy at load. force skips the 0.5 second toggle guard.
		if (OPEN_ON_START)
		{
			switchView(true);
			OPEN_ON_START = false;
		}
	}

	/// <summary>
	/// Updates the galaxy (gas-cloud) material based on current zoom level
	/// </summary>
	void updateGalaxyMaterial()
	{
		// Called each frame from Update. Nothing happens until addGalaxyMap has created galaxy.
		if(galaxy != null)
		{
			if(galaxyFadeDir)
			{
				if(PinchView.ZOOM < 40f)
					galaxyFadeDir = false;
			}
			else
			{
				if(40f < PinchView.ZOOM)
					galaxyFadeDir = true;
			}
			
			// The fade moves 1 unit per second toward its bound. For example, after zooming past
			// 40 it climbs from 0.15 to 0.8 in 0.65 seconds.
			if(galaxyFadeDir)
				galaxyFadeAlpha = Mathf.Clamp(galaxyFadeAlpha + 1 * Time.deltaTime, 0.15f, 0.8f);
			else
				galaxyFadeAlpha = Mathf.Clamp(galaxyFadeAlpha - 1 * Time.deltaTime, 0.15f, 0.8f);

			// Adds up to 0.2 as zoom moves from 30 toward MIN_ZOOM. For example, MIN_ZOOM 70, ZOOM
			// 50 and fade 0.8 give 0.2*0.5 + 0.8 = 0.9. InverseLerp clamps, so a zoom of 30 or
			// less adds nothing.
			float alpha = 0.2f*Mathf.InverseLerp(30, PinchView.MIN_ZOOM, PinchView.ZOOM) + galaxyFadeAlpha;
			
			// The galaxy prefab must contain both named children, since .gameObject is read from
			// each FindChild result without a check.
			GameObject target = galaxy.transform.FindChild("Obj_GalaGalaxy_01galaxy").gameObject;
			target.GetComponent<MeshRenderer>().material.SetFloat("_Transparent", alpha);

			target = galaxy.transform.FindChild("Obj_GalaGalaxy_02").gameObject;
			target.GetComponent<MeshRenderer>().material.SetFloat("_Transparent", alpha);
		}
	}
	
	void Update() 
	{
        // Saved every frame so addGalaxyMap can restore the same pan and zoom after the map is
        // rebuilt.
        if (environmentGalaxy != null)
        {
            lastGalaxyPosition = environmentGalaxy.GetComponent<InertiaPanable>().position;
            lastPinchViewZoom = PinchView.ZOOM;
        }

		time += Time.deltaTime;
		
		// Rotation only runs while the options panel exists and is hidden.
		if(ROTATE_MAP && environmentGalaxy != null && panelNPCOptions != null && !panelNPCOptions.activeSelf)
			environmentGalaxy.transform.localEulerAngles = environmentGalaxy.transform.localEulerAngles + new Vector3(0f, 0.02f, 0f);
		
		// Update the gas-cloud material (change alpha based on zoom level)
		updateGalaxyMaterial();
		
		if(environmentGalaxy != null)
		{
			// A press away from UI hides the panel and the scan-ready marker. Selection happens on
			// release in checkTouched, and only when the pointer did not move and the phase is not
			// the tutorial.
			if(Inputs.mouseDown && !Inputs.isTouchingUI)
			{
				displayNPCOptions();
                destroyScanReady();
			}												
			else if(Input.GetMouseButtonUp(0) && !Inputs.didMove && SceneSystem.PHASE != SceneSystem.PHASE_TUTORIAL)
			{
                checkTouched();
			}
			
			// Stardust waits for the scene wipe to finish, and the null check limits it to one
			// instance per map.
			if(ENABLE_STARDUST && stardust == null && SceneTransition.getWipeState() == SceneTransition.WipeState.EMPTY)
			{
				UnityEngine.Object asset = SceneSystem.ASSET.preLoadAsset("Prefabs/environments/GameObject (galaxyStardust)", typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
				stardust = (GameObject)Instantiate(asset, Vector3.zero, Quaternion.identity);
				stardust.transform.SetParent(environmentGalaxy.transform, true);
			}
			
			// victory battle for npc
			if(ATTACK_WIN && SceneTransition.getWipeState() == SceneTransition.WipeState.EMPTY)
			{
				// The review window opens on every fifth win (5, 10, 15 and so on). Otherwise the
				// capital ship is recorded as a winner and the unlock window may show. A count of
				// 0 never opens the review.
				if(LocalSaveData.winCountForReview != 0 && ((LocalSaveData.winCountForReview % 5) == 0))
                {
                    UIOpenReview.openWindow("BATTLE_WIN");
				}
				else 
				{
					if(LocalSaveData.addWinShip(ShipSelectable.SELECTED_CAPITAL))
					{
						UIOpenReview.openWindow("UNLOCK_NEW_SHIP");
					}
				}

                // The indices are copied before the statics are reset, so the lookup below still
                // uses the attacked star.
                int atkStarAreaIndex = ATTACK_STAR_AREA_INDEX;
                int atkStarIndex = ATTACK_STAR_INDEX;

				// Clearing ATTACK_WIN here limits the windows and fireworks to one run per win.
				ATTACK_WIN = false;
				ATTACK_STAR_AREA_INDEX = 0;
				ATTACK_STAR_INDEX = 0;

                GameObject star = findStarGameObject(atkStarAreaIndex, atkStarIndex);
                if (star != null)
                {
                    // The fireworks are parented to the galaxy so they pan and rotate with it, and
                    // they are destroyed after 8 seconds.
                    GameObject effectEventTitan = (GameObject)GameObject.Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/Galaxy/Eff_Galaxy_Fireworks", AssetSystem.LoadAssetMode.RESOURCES));

                    effectEventTitan.transform.parent = environmentGalaxy.transform;
                    effectEventTitan.transform.position = star.transform.position;
                    effectEventTitan.transform.localRotation = Quaternion.identity;

                    // Inverting the galaxy's world scale cancels it, so the effect keeps its
                    // prefab size. For example, a galaxy lossyScale of 2 gives a local scale of
                    // 0.5.
                    Vector3 scale;
                    scale.x = 1f / environmentGalaxy.transform.lossyScale.x;
                    scale.y = 1f / environmentGalaxy.transform.lossyScale.y;
                    scale.z = 1f / environmentGalaxy.transform.lossyScale.z;
                    effectEventTitan.transform.localScale = scale;

                    Destroy(effectEventTitan, 8f);
                }
			}
		}

		// Move galaxy map (if asked)
		if (moveAction)
		{
            Vector3 move = movePosition;

			// Only a positive y triggers the nudge toward the centre. Otherwise movePosition is
			// applied as given, y included.
			if (move.y > 0)
			{
                // Calculate midpoint direction
				Vector3 centerLocation = environmentGalaxy.GetComponent<InertiaPanable>().position;
				// The panable position is the negated point under the view, as addGalaxyMap sets
				// it, so negating x and z gives that point back on the map plane.
				centerLocation.x = centerLocation.x * -1;
				centerLocation.y = 0;
				centerLocation.z = centerLocation.z * -1;

				Vector3 distanceFromCenter = Vector3.Normalize(centerLocation - Camera.main.transform.position);

				// InverseLerp(0, y, 1) is 1/y clamped to 0..1, so dividing by it scales the unit
				// direction by y when y is at least 1. For example, y 4 gives 0.25 and adds 4
				// units toward the centre; for y below 1 the divisor clamps to 1.
				float speed = Mathf.InverseLerp(0, move.y, 1);
				move += distanceFromCenter / speed;

                // Reset position (flip)
				move.x = -move.x;
				move.y = 0;
				move.z = -move.z;
			}
			
			environmentGalaxy.GetComponent<InertiaPanable>().position = move;
			environmentGalaxy.GetComponent<InertiaPanable>().touchDownPanelPosition = move;
			
			moveAction = false;
			// The panel opens one frame later with attacklog true, which pins it to a fixed
			// offset. It needs selectedObj to still be set.
			StartCoroutine(excuteDisplayNPCOptions(true, false, false, true));			
		}
	}

	/// <summary>
	/// Waits one frame so the panel is placed from the target's screen position after the frame in
	/// which the new pan position was set.
	/// </summary>
	IEnumerator excuteDisplayNPCOptions(bool enabled = false, bool explore = false, bool removeArea = false, bool attacklog = false)
	{
		yield return null;
		displayNPCOptions(enabled, explore, removeArea, attacklog);
	}
	
	/// <summary>
	/// Runs behind the wipe started in switchView. After 0.5 seconds it swaps the view and HUD;
	/// after another 0.5 seconds it waits for the layout before wiping out.
	/// </summary>
	IEnumerator delayWipeOut()
	{
		yield return new WaitForSeconds(.5f);
		
		// Scaling to zero hides this object's children without deactivating it, so this coroutine
		// and Update keep running.
		if(viewGalaxy)
			transform.localScale = Vector3.zero;
		else
			transform.localScale = Vector3.one;

        BadgeDisplayable.refreshWithCategory(110);

		// Building only when environmentGalaxy is null stops a repeated switch from creating a
		// second map.
		if(viewGalaxy)
		{
			if(environmentGalaxy == null)
				addGalaxyMap();
		}
		else if(!viewGalaxy && environmentGalaxy != null)
		{
			destroyGalaxyMap();
		}

		// Update the view
		if(viewGalaxy)
		{
			if(galaxyButton == null)
				galaxyButton = GameObject.Find("Button (galaxyView)");

			if(galaxyButton != null)
			{
				galaxyButton.transform.FindChild("Sprite (button)").GetComponent<UISprite>().spriteName = "Home_Button_Home";
				galaxyButton.GetComponent<UIButton>().normalSprite = "Home_Button_Home";
			}

            // In the home scene the base's own panning is off during galaxy view and turned back
            // on when leaving.
            if (SceneSystem.SCENE == SceneSystem.SCENE_HOME)
			    gameObject.GetComponent<InertiaPanable>().enabled = false;

			if(shopButton == null)
				shopButton = GameObject.Find("Button (shop)");
			
			if(shopButton != null)
				shopButton.SetActive(false);

			UISystem.instance.panelGalaxyCapitalShipUI.SetActive(true);
            UISystem.instance.buttonAttackLog.SetActive(true);
            UISystem.instance.buttonTALog.SetActive(true);

			UISystem.instance.buttonOpenChat.SetActive(false);
            UISystem.instance.statusDisplayContainer.SetActive(false);
			UISystem.instance.panelSideMenu.SetActive(false);
		}
		else
		{
			foreach(GameObject obj in clickables)
				obj.SetActive(false);

			if(galaxyButton == null)
				galaxyButton = GameObject.Find("Button (galaxyView)");

			if(galaxyButton != null)
			{
				galaxyButton.transform.FindChild("Sprite (button)").GetComponent<UISprite>().spriteName = "Home_Button_Galaxy";
				galaxyButton.GetComponent<UIButton>().normalSprite = "Home_Button_Galaxy";
			}

            if (SceneSystem.SCENE == SceneSystem.SCENE_HOME)
            {
                gameObject.GetComponent<InertiaPanable>().enabled = true;
                gameObject.GetComponent<InertiaPanable>().position = gameObject.GetComponent<InertiaPanable>().position;
            }
			
			if(shopButton == null)
				shopButton = GameObject.Find("Button (shop)");
			
			if(shopButton != null)
				shopButton.SetActive(true);

			UISystem.instance.panelGalaxyCapitalShipUI.SetActive(false);
            UISystem.instance.buttonAttackLog.SetActive(false);
            UISystem.instance.buttonTALog.SetActive(false);

			// The chat button returns only for players in an alliance.
			UISystem.instance.buttonOpenChat.SetActive(UIAllianceSystem.checkIsInAlliance());
            UISystem.instance.statusDisplayContainer.SetActive(true);
			
            // The side menu stays hidden in the tutorial home scene.
            if (SceneSystem.SCENE != SceneSystem.SCENE_TUTORIAL_HOME)
            {
				UISystem.instance.panelSideMenu.SetActive(true);
            }
		}

		yield return new WaitForSeconds(.5f);

		// The wipe-out waits until LayoutSystem reports the layout is created, so the new view is
		// not revealed early.
		while(!LayoutSystem.instance.isCreatedLayout)
			yield return null;

		SceneTransition.wipeOut();
	}

	/// <summary>
	/// Deselects any dragged object, then toggles or forces the view. A non-forced call within 0.5
	/// seconds of the last toggle returns early. A wipe starts only if none is running, but
	/// delayWipeOut starts on every accepted call.
	/// </summary>
	public void switchView(bool force = false)
	{
		if(SceneSystem.WORLD != null)
		{
			DragSystem dragSystem = SceneSystem.WORLD.GetComponent<DragSystem>();
			if(dragSystem != null)
				dragSystem.deselect();
		}

		if(force)
		{
			viewGalaxy = true;
		}
		else
		{
			// Example: a second tap 0.3 seconds after the first finds time at 0.3 and is ignored.
			// time resets only on an accepted toggle.
			if(time > .5f)
			{
				viewGalaxy = !viewGalaxy;
				time = 0;
			}
			else
				return;
		}
		
		if(SceneTransition.getWipeState() == SceneTransition.WipeState.EMPTY)
			SceneTransition.wipeIn();

		StartCoroutine(delayWipeOut()); 
	}
	
	/// <summary>
	/// Drops the map at once, without the wipe or the HUD changes that delayWipeOut makes.
	/// </summary>
	public void closeGalaxy()
	{
		viewGalaxy = false;
		
		if(environmentGalaxy != null)
			destroyGalaxyMap();
	}

	public void buttonClickHandler(GameObject e)
	{
		// Only the base button is handled; any other name logs a warning.
		switch(e.name) {
		case "Button (base)":
			switchView();
			break;
		default:
			Debug.LogWarning("No action found");
			break;
		}
	}
	
	/// <summary>
	/// Walks the raycast hits from Inputs in order and acts on the first hit that is a cloud or a
	/// star whose occupied time has passed, then returns. If no hit qualifies, the panel is hidden.
	/// </summary>
	void checkTouched()
	{
		if(null == Inputs.hits)
			return;

		for(int i = 0; i < Inputs.hits.Length; i++)
		{
			if(null == Inputs.hits[i].collider)
				continue;

			// The pan collider is skipped so hits behind it are still considered.
			if(Inputs.hits[i].collider.gameObject.name == "GameObject (panCollider)")
				continue;

			// A cloud clears selectedStar, so displayNPCOptions later takes the panel position
			// from the cloud's displayObject.
			GalaxyMapCloud cloud = Inputs.hits[i].collider.gameObject.GetComponent<GalaxyMapCloud>();
			if(cloud != null)
			{
				selectedStar = null;
				selectedObj = cloud.gameObject;

				displayNPCOptions(true, false, true);
				return;
			}
			GalaxyStar star = Inputs.hits[i].collider.gameObject.GetComponent<GalaxyStar>();
			if(star != null)
			{
                selectedStar = star;
                selectedObj = star.gameObject;
				
				// A star counts only when occupied is non-empty and in the past according to
				// TimeSystem; otherwise the next hit is tried.
				if(selectedStar.occupied != string.Empty && TimeSystem.timeInPast(selectedStar.occupied))
				{
					// Diamond stars are collected at once and no panel is shown.
					if(selectedStar.type == "galaxyDiamonds")
					{
						displayNPCOptions();
						displayCollectionDiamondEffect(selectedStar);						
						return;
					}
					else if(selectedStar.type == "titan")
					{
						displayNPCOptions();
                        
                        // An id of dummy requests the dummy assault. Any other titan loads only if
                        // it is the current assault or no battle is active; otherwise an
                        // announcement is shown.
                        if (selectedStar._id == "dummy")
                        {
                            SceneTransition.wipeIn();
                            SceneSystem.DATA.getDummyTitanAssault();
                        }
                        else if (selectedStar._id == SceneSystem.DATA.titanAssaultSystem.taStatus._id || (SceneSystem.DATA.titanAssaultSystem.taStatus.isBattleActive == false))
						{
							SceneTransition.wipeIn();
							SceneSystem.DATA.getTitanAssaultByUid(selectedStar._id);
						}
						else
						{
                            UISystem.displayAnnouncement(Localizable.parse("MSG_ASSAULT_ALREADY_UNDERWAY"));
						}
						
						return;
					}
					
                    // Stars named ? or empty get the explore layout; named ones get the normal
                    // layout. Both store the star in the ATTACK_ statics and clear ATTACK_WIN, so
                    // a later win targets this star.
                    if (selectedStar.starName == "?" || selectedStar.starName == string.Empty)
                    {
                        displayNPCOptions(true, true);
                        ATTACK_STAR_AREA_INDEX = star.areaIndex;
                        ATTACK_STAR_INDEX = star.starIndex;
                        ATTACK_WIN = false;                        
                    }
                    else
					{
						displayNPCOptions(true);
						
						ATTACK_STAR_AREA_INDEX = star.areaIndex;
						ATTACK_STAR_INDEX = star.starIndex;
						ATTACK_WIN = false;
					}
					
					return;
				}
			}
		}
		// Reached when nothing qualified. Calling with the defaults hides the panel.
		displayNPCOptions();
	}
	
	/// <summary>
	/// Binds the server star data onto the map in order: galaxy map entries, event map, assault
	/// stars, the noise step, planets for scanned areas, then tutorial queueing. Only the isAdd
	/// call from addGalaxyMap can queue tutorials; checkRewards calls it again with false.
	/// </summary>
	public void addGalaxyStars(bool isAdd = false)
	{
		// Check map status
		bool isFoundNewEventTA = false;
		// isFoundNewEventTA becomes true when the alliance's current assault has an opEnd in the
		// past. That assault's star is then skipped below.
		if (UIAllianceSystem.checkIsInAlliance())
		{
			currentTA = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["taStatus"]["_id"].ToString();
			if (!string.IsNullOrEmpty(currentTA)) 
			{
                DateTime operationEnd = DateTime.Parse(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["taStatus"]["opEnd"].ToString()).ToUniversalTime();

				if (operationEnd < TimeSystem.UtcNow)
				{
					isFoundNewEventTA = true;					
				}
			}
		}		
		
        if (SceneSystem.SCENE != SceneSystem.SCENE_TUTORIAL_HOME && SceneSystem.SCENE != SceneSystem.SCENE_TUTORIAL_BATTLE)
		{
			// Outside tutorials, star p1 of area 1 must exist, since GetComponent is called on the
			// lookup result without a null check.
			GameObject playerStarGameObject = findPlayerStarGameObject();
			if(playerStarGameObject.GetComponent<GalaxyPlayerStar>() == null)
			{
				playerStarGameObject.AddComponent<GalaxyPlayerStar>();
			}
		}
		
		ScanAreaStatus[] scanAreaStatusArray = getScanAreaStatusArray();

		// The first player-type entry whose occupied time has passed becomes the target of the PvP
		// tutorial.
		GameObject refTarget = null;

		for (int i = 0; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.GalaxyMap].Count; i++)
		{
			GameObject instance = createStar(SceneSystem.DATA.dataList[(int)DataSystem.DataType.GalaxyMap][i], scanAreaStatusArray);

			if (refTarget == null)
			{
				if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.GalaxyMap][i]["type"].ToString() == "player")
				{
					if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.GalaxyMap][i]["occupied"] != string.Empty)
					{
                        if(TimeSystem.timeInPast( (string)SceneSystem.DATA.dataList[(int)DataSystem.DataType.GalaxyMap][i]["occupied"] ))
						{
							refTarget = instance;
						}
					}
				}
			}
		}
		
		GameObject effect_boss = null;
		GameObject effect_event_1 = null; // Starting point of StarCommand event
        int minValue_effect_event_1 = -1;

		// Among event1 stars, the one with the lowest area is kept. For example, areas 7, 3 and 5
		// leave the area 3 star. The star with id boss_01 is kept for the boss tutorial.
		SimpleJSON.JSONNode eventMap = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["eventMap"];
		if (eventMap != null)
		{
			for (int i = 0; i < eventMap.Count; i++)
			{
				GameObject instance = createStar(eventMap[i], scanAreaStatusArray);

                if( instance.GetComponent<GalaxyStar>().type == "event1") // Initial StarCommand event marker
                {
                    if( minValue_effect_event_1 == -1  || minValue_effect_event_1 > eventMap[i]["area"].AsInt)
                    {
                        minValue_effect_event_1 = eventMap[i]["area"].AsInt;
                        effect_event_1 = instance;
                    }
                }
                else if (instance.GetComponent<GalaxyStar>()._id == "boss_01")
                {
                    effect_boss = instance;
                }                   
			}
		}

		// Players outside an alliance see one titan star built from a bundled JSON resource.
		if (!UIAllianceSystem.checkIsInAlliance())
		{
			// allianceless players get a dummy TA star
			SimpleJSON.JSONNode ta = JSON.Parse(Resources.Load<TextAsset>("Other/text/dummyTAMap").text);
			ta.Add("type", "titan");
			GameObject instance = createStar(ta, scanAreaStatusArray);
		}
		else
		{
			SimpleJSON.JSONNode taMap = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["taMap"];
			if (taMap != null) 
			{
				for (int i = 0; i < taMap.Count; i++)
				{
					if (taMap[i]["enable"].AsBool) 
					{
						// The current assault is skipped once its operation has ended.
						if (taMap[i]["_id"].ToString () == currentTA && isFoundNewEventTA)
						{
							continue;
						}
						
						// createStar reads type from the node, so it is added before the call.
						taMap[i].Add("type", "titan");
						GameObject instance = createStar(taMap[i], scanAreaStatusArray);
					}
				}
			}
		}
		
		// Only the current noise step is shown. progress picks the entry keyed by that number as a
		// string, and noiseProgress carries text such as 3/10 for the star name.
		SimpleJSON.JSONNode noise = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Noise];
		
		if(noise != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["noiseStatus"] != null)
		{
			SimpleJSON.JSONNode noiseStation = noise;
			SimpleJSON.JSONNode playerNoiseData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["noiseStatus"];
			
			int progress = playerNoiseData["progress"].AsInt;

            GameObject noiseInstance = null;

			if (progress <= noiseStation.Count)
			{
				SimpleJSON.JSONNode currentStep = noiseStation[string.Empty + progress]; // convert to string key
				currentStep.Add("type", new SimpleJSON.JSONData("noise"));
				currentStep.Add("noiseProgress", progress + "/" + noiseStation.Count);

				noiseInstance = createStar(currentStep, scanAreaStatusArray);
			}
		}
		
		// Set planets and connections for stars in areas that have been scanned
		if (!SceneSystem.isTutorial) 
		{
			for (int i = 0; i < scanAreaStatusArray.Length; i++)
			{
				int areaIndex = scanAreaStatusArray[i].areaIndex;

				if (!scanAreaStatusArray[i].scanned)
					continue;
					
				for (int j = 0 ; j <= scanAreaStatusArray[i].starCount; j++)
				{
					int starIndex = j;
					GameObject instance = findStarGameObject(areaIndex, starIndex);
					if (instance == null) 
					{
						Debug.LogWarning("not foud : " + "a" + areaIndex + " - s" + starIndex);
					}
					else if (instance.GetComponent<GalaxyStar>() == null)
					{
                        // An object without GalaxyStar is expected to carry
                        // GalaxyConstellationStar.
                        var gcs = instance.GetComponent<GalaxyConstellationStar>();

                        gcs.setPlanetGameObject( GalaxyConstellationStar.PlanetType.IDLE);

						if (!gcs.isVisibleConnection) 
						{
							gcs.setConnectionFadeIn();
						}
                    }
				}
			}
        }
		
		// for tutorial.
		if (isAdd && SceneSystem.SCENE == SceneSystem.SCENE_HOME)
		{
            if (false == AdvancedTutorialSystem.isExecTutorial(1012) && SceneSystem.DATA.getPlayerInfoData(0).level < 3)
            {
                string txt = Localizable.parse("TUTORIAL_MAP_INTRODUCTION_MSG_1");
                // A localized text of [nonetext] skips the prompt.
                if (txt != "[nonetext]")
                {
                    AdvancedTutorialSystem ats = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();
                    if (ats == null)
                        ats = SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();

                    if (ats.tutorialQueue.Count == 0)
                        ats.tutorialQueue.Enqueue(AdvancedTutorialSystem.TYPE_GALAXY_NAVI_FIRST);
                }
            }
			else if(false == AdvancedTutorialSystem.isExecTutorial(1009) 
				&& null != effect_event_1 && SceneSystem.DATA.getPlayerInfoData(0).level >= 3)
			{
                AdvancedTutorialSystem ats = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();

                if (ats == null)
                    ats = SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();

				if(ats.tutorialQueue.Count == 0)
                {
                    ats.target = effect_event_1;

					ats.tutorialQueue.Enqueue(AdvancedTutorialSystem.TYPE_GALAXY_NAVI);
				}
			}
			else if(false == AdvancedTutorialSystem.isExecTutorial(1013) && null != effect_boss 
				&& SceneSystem.DATA.getPlayerInfoData(0).level >= 3)
			{
                string txt = Localizable.parse("TUTORIAL_SHIP_BATTLE_MSG_1");
                if (txt != "[nonetext]")
                {
                    AdvancedTutorialSystem ats = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();
                    if (ats == null)
                        ats = SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();

                    if (ats.tutorialQueue.Count == 0)
                    {
                        ats.target = effect_boss;
                        ats.tutorialQueue.Enqueue(AdvancedTutorialSystem.TYPE_GALAXY_BOSS_NAVI);
                    }
                }
            }
			else if(false == AdvancedTutorialSystem.isExecTutorial(1000) && null != refTarget)
			{
                AdvancedTutorialSystem ats = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();

                if (ats == null)
                    ats = SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();

                if (ats.tutorialQueue.Count == 0)
                {
                    ats.target = refTarget;

                    ats.tutorialQueue.Enqueue(AdvancedTutorialSystem.TYPE_PVP);
                }
            }
		}
	}

	/// <summary>
    /// Parse map information for a star
    /// </summary>
    /// <param name="starData"></param>
    /// <param name="scanAreaStatusArray"></param>
    /// <returns></returns>
	GameObject createStar(SimpleJSON.JSONNode starData, ScanAreaStatus[] scanAreaStatusArray)
	{
		// Finds layout/a{area}/s{index}; if it is absent, the data is ignored and null is
		// returned. Otherwise it adds a collider and a GalaxyStar if missing and copies the
		// fields, so a second call refreshes the same star in place.
		string type = starData["type"].ToString();
		int areaIndex = starData["area"].AsInt;
		int starIndex = starData["index"].AsInt;

		GameObject instance = findStarGameObject(areaIndex, starIndex);

		if(instance != null)
		{
			BoxCollider collider = instance.GetComponent<BoxCollider>();
			if(collider == null)
				collider = instance.AddComponent<BoxCollider>();

			GalaxyStar galaxyStar = instance.GetComponent<GalaxyStar>();
			if(galaxyStar == null)
				galaxyStar = instance.AddComponent<GalaxyStar>();
			
			// The inverse of the parent's local scale cancels it. For example, a parent scale of 2
			// gives the star 0.5.
			instance.transform.localScale = new Vector3(1f/ instance.transform.parent.localScale.x,
			                                       1f/instance.transform.parent.localScale.y,
			                                       1f/instance.transform.parent.localScale.z);
			collider.size = new Vector3(10f, 10f, 10f);
			galaxyStar._id = starData["_id"].ToString();
			galaxyStar.type = type;
			galaxyStar.occupied = starData["occupied"].ToString();
			galaxyStar.areaIndex = areaIndex;
			galaxyStar.starIndex = starIndex;
			galaxyStar.starName = starData["id"].ToString();

			// set whether stars are displayed or not (derived via the scan map data)
			ScanAreaStatus scanAreaStatus = null;
			// The area must be one of the layout areas, since the matched status is read without a
			// null check.
			for (int i = 0; i < scanAreaStatusArray.Length; i++)
			{
				if (scanAreaStatusArray[i].areaIndex == areaIndex)
				{
					scanAreaStatus = scanAreaStatusArray[i];
					break;
				}
			}
			
			galaxyStar.isAreaScaned = scanAreaStatus.scanned;
			galaxyStar.isAreaUnlocked = scanAreaStatus.unlocked;			

			// Diamond stars are renamed diamond and are always unlocked.
			if(type == "galaxyDiamonds")
			{
                galaxyStar.starName = "diamond";
				galaxyStar.diamonds = starData["amount"].AsInt;
                galaxyStar.isUnlocked = true;
			}

			// Titan stars need a parseable escape time. isCurrentTA marks the alliance's current
			// assault.
			if(type == "titan")
			{
				galaxyStar.escape = DateTime.Parse(starData["escape"].ToString()).ToUniversalTime();
				galaxyStar.localizeKey = starData["localizeKey"].ToString();
				galaxyStar.titanType = 1;
				galaxyStar.isCurrentTA = galaxyStar._id == currentTA;
			}

			if(type == "noise")
			{
				galaxyStar.escape = DateTime.Parse(starData["escape"].ToString()).ToUniversalTime();
				
				string bossName = Localizable.parse("BOSS_NOISE_01");
				
				// Event 11 uses the second boss name and any other value uses the first; the
				// progress text such as 3/10 is appended.
				if (starData["event"].AsInt == 11)
				{
					bossName = Localizable.parse("BOSS_NOISE_02");
				}
				
				galaxyStar.starName = bossName + " " + (string)starData["noiseProgress"];
			}
			
			galaxyStar.level = starData["level"].AsInt;
			galaxyStar.resource1 = starData["resource1"].AsInt;
			galaxyStar.resource2 = starData["resource2"].AsInt;
			galaxyStar.resource3 = starData["resource3"].AsInt;
			galaxyStar.trophies = starData["trophies"].AsInt;
        }

        return instance;
	}

	/// <summary>
	/// Add the galaxy GameObject, all the stars, galaxy clouds, and scan area clouds, etc.
	/// </summary>
	void addGalaxyMap()
	{
		// environmentGalaxy must exist before any find call, since every lookup returns null
		// without it. Panel, environment, zoom and position therefore come first, then clouds,
		// constellations, stars and the panable setup.
		SceneSystem.setNebulaActive(false);

        if (SceneSystem.SCENE != SceneSystem.SCENE_TUTORIAL_HOME && SceneSystem.SCENE != SceneSystem.SCENE_TUTORIAL_BATTLE)
        {
			SceneSystem.WORLD.GetComponent<SoundSystem>().playBGM(0);
		}
		
		// Saves the zoom for destroyGalaxyMap to restore.
		previousZoomLevel = PinchView.ZOOM;

		panelNPCOptions = GameObject.Find("Panel (uiElements)").GetComponent<UISystem>().panelNPCOptions;

		UnityEngine.Object asset = SceneSystem.ASSET.preLoadAsset("Prefabs/environments/GameObject (environmentGalaxy)", typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
		environmentGalaxy = (GameObject)Instantiate(asset, Vector3.zero, Quaternion.identity);
		environmentGalaxy.name = "GameObject (environmentGalaxy)";	
		environmentGalaxy.transform.localScale = Vector3.one;
		
		// pinch zoom speed
		float oldMinValueXCoordinate = 2.3006134f;
		float oldMinValueYCoordinate = 10.0f;
		float oldMaxValueXCoordinate = 5.818182f;
		float oldMaxValueYCoordinate = 1.0f;
		float newMinValueXCoordinate = 1.9631902f;
		float newMaxValueXCoordiante = 5.818182f;
		float newValueXCoordinate = Mathf.Clamp(SceneSystem.getScreenVerticalInci(), newMinValueXCoordinate, newMaxValueXCoordiante);		
		float newValueYCoordinate = oldMinValueYCoordinate + 
			(oldMaxValueYCoordinate - oldMinValueYCoordinate) * ((newValueXCoordinate - oldMinValueXCoordinate)/(oldMaxValueXCoordinate - oldMinValueXCoordinate));
		PinchView.perspectiveZoomSpeed = newValueYCoordinate;
		
		// zoom range
		oldMinValueXCoordinate = 2.3006134f;
		oldMinValueYCoordinate = 20.0f;
		oldMaxValueXCoordinate = 5.818182f;
		oldMaxValueYCoordinate = 35.0f;
		newMinValueXCoordinate = 1.9631902f;
		newMaxValueXCoordiante = 5.818182f;
		newValueXCoordinate = Mathf.Clamp(SceneSystem.getScreenVerticalInci(), newMinValueXCoordinate, newMaxValueXCoordiante);		
		newValueYCoordinate = oldMinValueYCoordinate + 
			(oldMaxValueYCoordinate - oldMinValueYCoordinate) * ((newValueXCoordinate - oldMinValueXCoordinate)/(oldMaxValueXCoordinate - oldMinValueXCoordinate));
		PinchView.MAX_ZOOM = newValueYCoordinate;
		PinchView.MIN_ZOOM = 70f;
		PinchView.DEFAULT_ZOOM = 35f;	

        if( SceneSystem.SCENE != SceneSystem.SCENE_TUTORIAL_HOME && SceneSystem.SCENE != SceneSystem.SCENE_TUTORIAL_BATTLE)
		{
            // While the flag is false, the view centres on star p1 of area 1 at default zoom;
            // later opens restore the saved pan and zoom.
            if (isCameraInitialized == false)
            {
                // Set initial pinch zoom value with the default pinch zoom value
                PinchView.ZOOM = PinchView.DEFAULT_ZOOM;

                // Set start galaxy map position (the position of the player star in area #1)
                var targetAreaObject = findScanAreaGameObject(1);
                var targetAreaFirstStar = targetAreaObject.transform.FindChild("p1").gameObject;
                var targetAreaFirstStarPosition = targetAreaFirstStar.transform.position;

                environmentGalaxy.GetComponent<InertiaPanable>().position =
                    new Vector3(-targetAreaFirstStarPosition.x, 0, -targetAreaFirstStarPosition.z);

                isCameraInitialized = true;
            }
            else
            {
                PinchView.ZOOM = lastPinchViewZoom;
                environmentGalaxy.GetComponent<InertiaPanable>().position = lastGalaxyPosition;
            }
        }
		else
		{
            // Tutorial scenes always centre on star 1 of area 29 and clear the flag, so the next
            // non-tutorial open recentres on the player star.
            PinchView.ZOOM = PinchView.DEFAULT_ZOOM;

            GameObject targetStar = findStarGameObject(29, 1);

            environmentGalaxy.GetComponent<InertiaPanable>().position =
                new Vector3(-targetStar.transform.position.x, 0, -targetStar.transform.position.z);

            isCameraInitialized = false;
		}
		
		UnityEngine.Object galaxyAsset = SceneSystem.ASSET.preLoadAsset("Prefabs/environments/GameObject (galaxy)", typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
		galaxy = (GameObject)Instantiate(galaxyAsset, Vector3.zero, Quaternion.identity);
		galaxy.transform.SetParent(environmentGalaxy.transform, true);
		galaxy.transform.localScale = Vector3.one;
		galaxy.name = "GameObject (galaxy)";
		
		// The fade starts at a bound chosen by zoom 30, but updateGalaxyMaterial flips at 40. For
		// example, opening at zoom 35 starts at 0.8 and fades down from the next frame.
		if(PinchView.ZOOM < 30f)
		{
			galaxyFadeDir = false;
			galaxyFadeAlpha = 0.15f;
		}
		else
		{
			galaxyFadeDir = true;
			galaxyFadeAlpha = 0.8f;
		}

		ScanAreaStatus[] scanAreaStatusArray = getScanAreaStatusArray();

		if (scanAreaStatusArray != null)
		{
			for (int i = 0; i < scanAreaStatusArray.Length; i++)
			{
				GameObject instance = findScanAreaGameObject(scanAreaStatusArray[i].areaIndex);
				
				// A cloud goes on areas not yet scanned that are unlocked or next to unlock.
				// Scanned areas and other locked areas get none.
				bool isAddable = false;
				
				if(scanAreaStatusArray[i].scanned)
				{
					isAddable = false;
				}
				else
				{
					if (scanAreaStatusArray[i].unlocked)
					{
						isAddable = true;
					}
					else 
					{
						if (scanAreaStatusArray[i].nextUnLock)
						{
							isAddable = true;
						}
						else
						{
							isAddable = false;
						}
					}
				}
				
				if(isAddable && instance != null)
				{
					GalaxyMapCloud galaxyMapCloud = instance.AddComponent<GalaxyMapCloud>();
					galaxyMapCloud.areaIndex = scanAreaStatusArray[i].areaIndex;
					galaxyMapCloud.starCount = scanAreaStatusArray[i].starCount;
					galaxyMapCloud.unlocked = scanAreaStatusArray[i].unlocked;
					
					BoxCollider collider = instance.AddComponent<BoxCollider>();
					// Dividing by the area's local scale makes the box 10 units in its parent's
					// space. For example, a scale of 5 gives a local size of 2.
					collider.size = new Vector3(10.0f / instance.transform.localScale.x,
						10.0f / instance.transform.localScale.y,
						10.0f / instance.transform.localScale.z);
				}
			}
		}
		
		GalaxyConstellationSystem galaxyConstellationSystem = 
			environmentGalaxy.AddComponent<GalaxyConstellationSystem>();

		galaxyConstellationSystem.addGalaxyConstellationStars();
		
		// isAdd true enables the tutorial checks. Outside tutorials, checkRewards then runs
		// addGalaxyStars again without them, updating the same objects.
		addGalaxyStars(true);
		checkRewards();
		
		environmentGalaxy.GetComponent<InertiaPanable>().setGalaxy();
		
		if(updateForTutorial)
			alterMapForTutorial();
	}

	/// <summary>
	/// Hides and forgets the panel so displayNPCOptions does nothing until the next open, then
	/// restores the nebula, music and home pinch settings.
	/// </summary>
	void destroyGalaxyMap()
	{
		if(panelNPCOptions != null)
		{
			panelNPCOptions.SetActive(false);
			panelNPCOptions = null;
		}
		
		SceneSystem.setNebulaActive(true);
        if (SceneSystem.SCENE == SceneSystem.SCENE_HOME)
		{
			SceneSystem.WORLD.GetComponent<SoundSystem>().playBGM(4);
		}

		SceneSystem.setHomePinchViewSettings(0);
		
		// Swaps the values rather than copying, so previousZoomLevel now holds the galaxy zoom
		// until addGalaxyMap overwrites it.
		float temp = PinchView.ZOOM;
		PinchView.ZOOM = previousZoomLevel;
		previousZoomLevel = temp;
		
		Destroy(environmentGalaxy);
		environmentGalaxy = null;
	}
	
	/// <summary>
	/// Check clouds for removal
	/// </summary>
	public void checkCloudsForRemoval()
	{		
		ScanAreaStatus[] scanAreaStatusArray = getScanAreaStatusArray();
		if(scanAreaStatusArray != null)
		{
			for (int i = 0; i < scanAreaStatusArray.Length; i++)
			{
				if (scanAreaStatusArray[i].scanned)
				{
					GameObject gameObject = findScanAreaGameObject(scanAreaStatusArray[i].areaIndex);
					
					if(gameObject != null)
					{
						// scan cloud exists or not
						GalaxyMapCloud galaxyMapCloud = gameObject.GetComponent<GalaxyMapCloud>();
						if (galaxyMapCloud != null)
						{
							addScanEffect(gameObject.gameObject);	
							for (int j = 0; j < galaxyMapCloud.starCount + 1; j++)
							{
								GameObject star = findStarGameObject(galaxyMapCloud.areaIndex, j);
								if (star == null) 
								{
									Debug.LogWarning("not found");
								}
								else
								{
									star.SetActive(true);
									star.AddComponent<PlanetFoundEffect>();
								}
							}
							
							// Only the component is destroyed; the area object and its collider
							// stay.
							Destroy(galaxyMapCloud);
							galaxyMapCloud = null;
						}
					}
				}
			}
		}			
	}

	/// <summary>
	/// Parents a scan particle to the area, cancels the area's world scale, and removes the effect
	/// after 5 seconds.
	/// </summary>
	void addScanEffect(GameObject selectedObj)
	{
		Vector3 size = selectedObj.transform.lossyScale;

		GameObject unscannedPlanetEffect = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/Galaxy/Eff_Galaxy_ScanParticle", AssetSystem.LoadAssetMode.RESOURCES));

		unscannedPlanetEffect.transform.parent = selectedObj.transform;
		unscannedPlanetEffect.transform.localPosition = Vector3.zero;
		unscannedPlanetEffect.transform.localScale = new Vector3(1f / size.x, 1f / size.y, 1f / size.z);
		unscannedPlanetEffect.name = "GameObject (scanEffect)";
		Destroy(unscannedPlanetEffect, 5);
	}

	void addScanReady()
	{
		// Uses selectedObj, so a selection must exist. This marker has no timer and stays until
		// destroyScanReady removes it by name.
		Vector3 size = selectedObj.transform.lossyScale;
		
		GameObject scanReady = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/Galaxy/Eff_Galaxy_ScanReadyParticle", AssetSystem.LoadAssetMode.RESOURCES));
		
		scanReady.transform.parent = selectedObj.transform;
		scanReady.transform.localPosition = Vector3.zero;
		scanReady.transform.localScale = new Vector3(1f / size.x, 1f / size.y, 1f / size.z);
		scanReady.name = "GameObject (scanReady)";
	}

	void destroyScanReady()
	{
		// GameObject.Find returns a single active match, so each call removes at most one marker.
		GameObject scanReady = GameObject.Find("GameObject (scanReady)");
		if(scanReady != null)
			Destroy(scanReady);
	}
	
	/// <summary>
	/// Starts a wipe and sets the scout phase, then requestEnemyData hides the panel, requests the
	/// selected star's player and destroys the star object.
	/// </summary>
	public void scoutSelectedEnemy()
	{
		SceneTransition.wipeIn();
		SceneSystem.PHASE = SceneSystem.PHASE_SCOUT_ENEMY;
		requestEnemyData();
	}
	
	/// <summary>
	/// Shows NPC options when a star is clicked
	/// </summary>
	/// <param name="enabled"></param>
	/// <param name="explore"></param>
	/// <param name="removeArea"></param>
	void displayNPCOptions(bool enabled = false, bool explore = false, bool removeArea = false, bool attacklog = false)
	{
		if (panelNPCOptions == null)
		    return;

		if(selectedObj == null || !enabled)
		{
			panelNPCOptions.SetActive(false);
			return;
		}

		// Without removeArea or explore, a selected star is required.
		if(!removeArea)
			if(!explore)
				if(selectedStar == null)
				{
					panelNPCOptions.SetActive(false);
					return;
				}
			
		panelNPCOptions.SetActive(true);

		SoundSystem.playSE(32);
		
		// Children are looked up on first use and kept in the array after that.
		if(npcOptionsTransform[0] == null) // Scout
			npcOptionsTransform[0] = panelNPCOptions.transform.FindChild("Button (scout)");
		
		if(npcOptionsTransform[1] == null) // Find
			npcOptionsTransform[1] = panelNPCOptions.transform.FindChild("Button (find)");		
		
		if(npcOptionsTransform[2] == null) // Explor
			npcOptionsTransform[2] = panelNPCOptions.transform.FindChild("Button (explore)");
		
		if(npcOptionsTransform[3] == null) // RemoveMap
			npcOptionsTransform[3] = panelNPCOptions.transform.FindChild("Button (removeMapArea)");
		
		if(npcOptionsTransform[4] == null) // UnkonwnStar
			npcOptionsTransform[4] = panelNPCOptions.transform.FindChild("GameObject (requiredLv)");

        // Converts the target's world position through the main camera to screen space, then into
        // the UI camera's world space. The 0.15 lifts the panel above it.
        Vector3 screenPos = Camera.main.WorldToScreenPoint(selectedObj.transform.position);
        Vector3 guiPos = GameObject.Find("UI").GetComponent<Camera>().ScreenToWorldPoint(screenPos);
        
        panelNPCOptions.transform.position = 
            new Vector2(guiPos.x, guiPos.y + 0.15f);
        if (removeArea)
		{
			GalaxyMapCloud galaxyMapCloud = selectedObj.GetComponent<GalaxyMapCloud>();
			
			npcOptionsTransform[0].gameObject.SetActive(false); // Scout off
			npcOptionsTransform[1].gameObject.SetActive(false); // Find off
			npcOptionsTransform[2].gameObject.SetActive(false); // Explor off
			npcOptionsTransform[4].gameObject.SetActive(false); // UnkonwnStar
			
			// A locked cloud shows no panel, only the scan-ready marker and an announcement, and
			// returns before any sizing.
			if(galaxyMapCloud.unlocked)
			{
			 	npcOptionsTransform[3].gameObject.SetActive(true); // RemoveMap on
				
				UILabel costLabel = npcOptionsTransform[3].transform.FindChild("Label (cost)").GetComponent<UILabel>();
				costLabel.text = string.Empty + galaxyMapCloud.cost;
				
				// The cost label turns red when the player's resource1 is below the cloud cost.
				if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource1"].AsInt < galaxyMapCloud.cost)
					costLabel.color = Color.red;
				else
					costLabel.color = Color.white;
				
				UISprite sprite_icon = panelNPCOptions.transform.FindChild<UISprite>("Sprite (iconBase)/Sprite (icon)");
		
				sprite_icon.spriteName = "GalaxyMap_Img_Probe";

				addScanReady();
			}
			else
			{
			 	panelNPCOptions.SetActive(false);
				
				addScanReady();
				UISystem.displayAnnouncement(Localizable.parse("MSG_UPGRADE_SC_TO_LEVEL"));
				return;
			}
		}
		else
		{
            if (explore)
			{
				npcOptionsTransform[0].gameObject.SetActive(false); // Scout off
				npcOptionsTransform[1].gameObject.SetActive(false); // Find off
				npcOptionsTransform[2].gameObject.SetActive(true); // Explor on
				
				npcOptionsTransform[3].gameObject.SetActive(false); // RemoveMap
				npcOptionsTransform[4].gameObject.SetActive(false); // UnkonwnStar
			}
			else if(selectedStar.isCanScan == false)
			{
				npcOptionsTransform[0].gameObject.SetActive(false); // Scout off
				npcOptionsTransform[1].gameObject.SetActive(false); // Find off
				npcOptionsTransform[2].gameObject.SetActive(false); // Explor off
				npcOptionsTransform[3].gameObject.SetActive(false); // RemoveMap
				npcOptionsTransform[4].gameObject.SetActive(true); // UnkonwnStar
				
				UILabel label = npcOptionsTransform[4].FindChild("Label").GetComponent<UILabel>();
                label.text = 
                    Localizable.parse("MSG_UPGRADE_SC_TO_CERTAIN_LEVEL").Replace("<level>", SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["galaxyMapLayout"][selectedStar.areaIndex.ToString()]["lv"].ToString());
			}
			else
			{
				npcOptionsTransform[0].gameObject.SetActive(true); // Scout

				if (selectedStar.isCanFindNew)
				{
					npcOptionsTransform[1].gameObject.SetActive(true); // Find	
				}
				else
				{
					npcOptionsTransform[1].gameObject.SetActive(false); // Find
				}

                panelNPCOptions.transform.position = new Vector2(guiPos.x, guiPos.y);
                npcOptionsTransform[2].gameObject.SetActive(false); // Explor off
				npcOptionsTransform[3].gameObject.SetActive(false); // RemoveMap off
				npcOptionsTransform[4].gameObject.SetActive(false); // UnkonwnStar off
			}
				
			UISprite sprite_icon = panelNPCOptions.transform.FindChild<UISprite>("Sprite (iconBase)/Sprite (icon)");
			UISprite sprite_barrier = panelNPCOptions.transform.FindChild<UISprite>("Sprite (iconBase)/Sprite (barrier)");
			
			string spriteName = string.Empty;
			sprite_icon.spriteName = spriteName;
			
			// Boss and attention stars pick enemy art by the starName prefix BOSS100, BOSS101 or
			// BOSS102; any other prefix leaves the icon empty.
			if(selectedStar.type == "boss" || selectedStar.type == "attention")
			{
				if(selectedStar.starName.StartsWith("BOSS100"))
				{
					spriteName = "GalaxyMap_Img_Enemy_01";
				}
				else if(selectedStar.starName.StartsWith("BOSS101"))
				{
					spriteName = "GalaxyMap_Img_Enemy_02";
				}
				else if(selectedStar.starName.StartsWith("BOSS102"))
				{
					spriteName = "GalaxyMap_Img_Enemy_03";
				}
				
				if(selectedStar.type == "boss")
				{
					npcOptionsTransform[1].gameObject.SetActive(false);
					sprite_barrier.alpha = 0;
				}
				else if(selectedStar.type == "attention")
				{
					sprite_barrier.alpha = 1;
					sprite_barrier.spriteName = "GalaxyMap_Effect_Unknown";
					sprite_barrier.MakePixelPerfect();
					
					npcOptionsTransform[0].gameObject.SetActive(false); // Scout off
					npcOptionsTransform[1].gameObject.SetActive(false); // Find
					npcOptionsTransform[2].gameObject.SetActive(false); // Explor off
					npcOptionsTransform[3].gameObject.SetActive(false); // RemoveMap off
					npcOptionsTransform[4].gameObject.SetActive(false); // UnkonwnStar off
				}
			}
			else if(selectedStar.type == "noise")
			{
				spriteName = "GalaxyMap_Img_Noise";
				npcOptionsTransform[1].gameObject.SetActive(false);
				sprite_barrier.alpha = 0;
			}
			else
			{
				// Other stars show a planet image numbered with two digits; for example, a planet
				// id of 7 gives GalaxyMap_Img_07.
				spriteName = string.Format("GalaxyMap_Img_{0:00}", DataSystem.convertObjectIdToPlanetId(selectedStar._id));
				sprite_barrier.alpha = 1;
				sprite_barrier.spriteName = "GalaxyMap_Effect_Barrier";
				sprite_barrier.MakePixelPerfect();
			}
			
			sprite_icon.spriteName = spriteName;
		}

        GameObject reward = panelNPCOptions.transform.FindChild("GameObject (reward)").gameObject;
		UISprite spriteBackground = panelNPCOptions.transform.FindChild<UISprite>("Sprite (background)");
		
		Vector3 starPosition = Vector3.zero;
		
		float xDistance = 180;
		float yDistance = 100;
		
		if(removeArea)
		{
			UISprite sprite_barrier = panelNPCOptions.transform.FindChild<UISprite>("Sprite (iconBase)/Sprite (barrier)");
			sprite_barrier.alpha = 0;
			
			reward.SetActive(false);
			
			GalaxyMapCloud cloud = selectedObj.GetComponent<GalaxyMapCloud>();
			if(cloud != null)
				starPosition = cloud.displayObject.transform.localPosition;
		}
		else
		{	
			// A star with scout data shows its resources and trophies in the reward block.
			if(selectedStar.hasScoutData)
			{
				reward.SetActive(true);

				spriteBackground.height = 304;
				
				UILabel resource1 = panelNPCOptions.transform.FindChild<UILabel>("GameObject (reward)/Label (resource1)");
				UILabel resource2 = panelNPCOptions.transform.FindChild<UILabel>("GameObject (reward)/Label (resource2)");
				UILabel resource3 = panelNPCOptions.transform.FindChild<UILabel>("GameObject (reward)/Label (resource3)");
				UILabel trophies = panelNPCOptions.transform.FindChild<UILabel>("GameObject (reward)/Label (trophies)");
				
				resource1.text = selectedStar.resource1.ToString();
				resource2.text = selectedStar.resource2.ToString();
				resource3.text = selectedStar.resource3.ToString();
				trophies.text = selectedStar.trophies.ToString();
			}
			else
			{
				reward.SetActive(false);
			}
		}
		
		// A star's display position replaces the cloud's. With a cloud, selectedStar is null and
		// the cloud position stays.
		if(selectedStar != null)
			starPosition = selectedStar.displayTransfrom.localPosition;

        // The panel goes to the opposite quadrant. A target at x 0 or less and y 0 or more puts it
        // at (180, -100); x above 0 and y below 0 gives (-180, 100). Opening from the attack log
        // always uses (180, -100).
        if (attacklog)
        {
            panelNPCOptions.transform.localPosition = new Vector3(xDistance, -yDistance, 0);
        }
        else if (starPosition.x <= 0)
        {
            if (starPosition.y >= 0)
            {
                panelNPCOptions.transform.localPosition = new Vector3(xDistance, -yDistance, 0);
            }
            else if (starPosition.y < 0)
            {
                panelNPCOptions.transform.localPosition = new Vector3(xDistance, yDistance, 0);
            }
        }
        else if (starPosition.x >= 0)
        {
            if (starPosition.y >= 0)
            {
                panelNPCOptions.transform.localPosition = new Vector3(-xDistance, -yDistance, 0);
            }
            else if (starPosition.y < 0)
            {
                panelNPCOptions.transform.localPosition = new Vector3(-xDistance, yDistance, 0);
            }
        }

        UISprite background = panelNPCOptions.transform.FindChild<UISprite>("Sprite (background)");   
        
        // Width is 210 when find, the required-level note and the reward are all hidden, else 420.
        // Height is 210 with all four buttons hidden, else 320, replacing the 304 set earlier on
        // the same sprite.
        if(npcOptionsTransform[1].gameObject.activeSelf == false && npcOptionsTransform[4].gameObject.activeSelf == false && reward.activeSelf == false)
        {
            background.width = 210;
        }
        else
        {
            background.width = 420;
        }
        
        if(npcOptionsTransform[0].gameObject.activeSelf == false && npcOptionsTransform[1].gameObject.activeSelf == false && npcOptionsTransform[2].gameObject.activeSelf == false && npcOptionsTransform[3].gameObject.activeSelf == false)
        {
            background.height = 210;

        }
        else
        {
            background.height = 320;
        }
        background.SetDirty();
        
        // Anchors are refreshed so child widgets follow the new background size at once.
        foreach(UIWidget w in panelNPCOptions.GetComponentsInChildren<UIWidget>())
        {
            w.UpdateAnchors();
        }
		
		GameObject displayObject = null;
		
		GalaxyStar starScript = selectedObj.GetComponent<GalaxyStar>();
		if(starScript != null)
		{
			displayObject = starScript.displayObject;
		}
		
		GalaxyMapCloud cloudScript = selectedObj.GetComponent<GalaxyMapCloud>();
		if(cloudScript != null)
		{
			displayObject = cloudScript.displayObject;
		}
		
		if(displayObject != null)
		{
			// The line is 27 shorter than the panel-to-target distance. Its angle is measured from
			// up and negated when the direction's x is positive.
			float distance = UISystem.getDistance(panelNPCOptions, displayObject);
			Vector2 dirVector = UISystem.getDirection(displayObject, panelNPCOptions);
			
			float degree = Vector3.Angle(Vector3.up, dirVector);
			if(dirVector.x > 0)
				degree *= -1;
			
			UISprite lineSprite = panelNPCOptions.transform.FindChild<UISprite>("Sprite (line)");
			
			lineSprite.height = (int) distance - 27;
			lineSprite.transform.eulerAngles = new Vector3(0, 0, degree);
		}
	}

	/// <summary>
	/// Loads the diamond prefab asynchronously, emits quantity particles under parent, and destroys
	/// the instance after 2 seconds.
	/// </summary>
	IEnumerator resourceCollectEffectAsync(Transform parent, int quantity)
	{
		string prefabName = "Prefabs/effects/GameObject (diamondCollect)";
		
		yield return StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(prefabName, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
		GameObject prefab = SceneSystem.ASSET.getLoadedAsset<GameObject>(prefabName);
		
		Transform instance = Instantiate(prefab.transform) as Transform;
		instance.parent = parent;
		instance.ResetLocalRTS();
		ParticleSystem main = instance.FindChild<ParticleSystem>("Particle System null/Particle System Main");
		
		if(main != null) 
		{	
			main.Emit(quantity);
		}
		
		yield return new WaitForSeconds(2);
		Destroy (instance.gameObject);
	}
	
	void displayCollectionDiamondEffect(GalaxyStar star )
	{
		Vector3 position = star.transform.position;		
		int quantity = star.diamonds;
		
		// The effect caps at 15; for example, 40 diamonds emit 15 while the announcement still
		// says 40.
		if(15 < quantity)
			quantity = 15;
		
		DiamondCollectEffect tool = SceneSystem.WORLD.AddComponent<DiamondCollectEffect>();
		tool.setEffect3d(environmentGalaxy.transform, position, quantity);
		
		UISystem.displayAnnouncement(Localizable.parse("MSG_FOUND_DIAMONDS").Replace("<amount>", star.diamonds.ToString()), 1);
		
		Hashtable data = new Hashtable();
		data["area"] = star.areaIndex;
		data["index"] = star.starIndex;
		
		// Sends the area and index to the server, then destroys only the GalaxyStar component and
		// clears the selection, so the object stays but can no longer be selected as a star.
		SceneSystem.DATA.collectGalaxyMapRewardPoint(data);
		
		Destroy(star);
		selectedStar = null;
	}
	
	void checkRewards()
	{
        // Skipped in tutorial scenes; otherwise re-runs addGalaxyStars.
        if (SceneSystem.SCENE == SceneSystem.SCENE_TUTORIAL_HOME || SceneSystem.SCENE == SceneSystem.SCENE_TUTORIAL_BATTLE)
		{			
			return;
		}
		
		updateDiamondCollectionPoint();	
	}
	
	/// <summary>
	/// Hides the options panel and requests a random player to explore
	/// </summary>
	public void exploreUnknownBase()
	{
		displayNPCOptions();
		SceneSystem.DATA.pullRandomPlayer();
	}
	
	public void deselectStar()
	{
		displayNPCOptions();
		selectedStar = null;
	}
	
	void requestEnemyData()
	{		
		// Hides the panel, requests the star's player data, then destroys the whole star object so
		// it cannot be picked again.
		displayNPCOptions();
		if(selectedStar != null)
		{
			SceneSystem.DATA.getPlayerByUid(selectedStar._id, selectedStar.type, 5);
			Destroy(selectedStar.gameObject);
		}
	}
	
	/// <summary>
	/// Hides the options panel and requests clearing of the selected map area
	/// </summary>
	/// <param name="purchaseMissing"></param>
	public void clearMapArea(bool purchaseMissing = false)
	{
		displayNPCOptions();
		// Also removes the scan-ready marker shown over the cloud.
		destroyScanReady();
		SceneSystem.DATA.clearMapArea(purchaseMissing);
	}
	
	/// <summary>
	/// Updates the diamond collection point
	/// </summary>
	public void updateDiamondCollectionPoint()
	{
		addGalaxyStars();
	}
	
	// ------------------------------------------
	// Find methods for space map object
	// ------------------------------------------
	
	GameObject findScanAreaGameObject(int areaIndex)
	{
		// Every lookup is a child path under environmentGalaxy: areas at layout/a{n}, stars s{n},
		// bosses b{n}, and the player star p1 in area 1. Each returns null when the map or child
		// is absent.
		if(environmentGalaxy == null)
			return null;

		// from parent GO( environmentGalaxy ) child to search
		Transform instance = environmentGalaxy.transform.FindChild("layout/a" + areaIndex);
		if(instance == null)
		{
			return null;
		}
		
		return instance.gameObject;
	}
	
	public GameObject findStarGameObject(int areaIndex, int starIndex)
	{
		GameObject instance = findScanAreaGameObject(areaIndex);
		
		if(instance == null)
		{
			return null;
		}

		Transform temp = instance.transform.FindChild("s" + starIndex);
		if(temp == null)
		{
			return null;
		}
		
		return temp.gameObject;
	}

    public GameObject findBossGameObject(int areaIndex, int starIndex)
    {
        GameObject instance = findScanAreaGameObject(areaIndex);

        if (instance == null)
        {
            return null;
        }

        Transform temp = instance.transform.FindChild("b" + starIndex);
        if (temp == null)
        {
            return null;
        }

        return temp.gameObject;
    }
	
	public GameObject findPlayerStarGameObject()
	{
		GameObject instance = findScanAreaGameObject(1);
		if(instance == null)
		{
			return null;
		}
		
		Transform temp = instance.transform.FindChild("p1");
		
		if(temp == null)
		{
			return null;
		}
		
		return temp.gameObject;
	}
	
	public GameObject findSpecialStarGameObject(int areaIndex)
	{
		// Returns star s0 of the area.
		return findStarGameObject(areaIndex, 0);
	}
	
	/// <summary>
	/// Builds one entry per layout area using string keys 1 to count; for example, a 30-area layout
	/// reads keys 1 to 30, so the layout keys must run in order from 1.
	/// </summary>
	ScanAreaStatus[] getScanAreaStatusArray()
	{
		List<ScanAreaStatus> scanAreaStatusList = new List<ScanAreaStatus>();
		
		int scLevel = SceneSystem.DATA.getStarCommandLevel();
		
		SimpleJSON.JSONNode layout = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["galaxyMapLayout"];
		
		int layoutCount = layout.Count;
		
		for (int i = 0; i < layoutCount; i++)
		{
			int areaIndex = 1 + i; // set areaIndex as starting point
			
			ScanAreaStatus scanAreaStatus = new ScanAreaStatus();
			scanAreaStatus.areaIndex = areaIndex;
			scanAreaStatus.starCount = layout[areaIndex.ToString()]["star"].AsInt;
			scanAreaStatus.unlockScLevel = layout[areaIndex.ToString()]["lv"].AsInt;
			scanAreaStatus.nextUnLock = false;
			scanAreaStatus.unlocked = false;
			scanAreaStatus.scanned = false;
			
			scanAreaStatusList.Add(scanAreaStatus);
		}
		
		bool isTutorialAttack = false;
        if(SceneSystem.SCENE == SceneSystem.SCENE_TUTORIAL_HOME || SceneSystem.SCENE == SceneSystem.SCENE_TUTORIAL_BATTLE)
		{
			isTutorialAttack = true;
		}

		// Outside tutorials, areas in the player's scanned list are scanned and unlocked, area 1
		// always is, and any area with lv at or below the current level is unlocked. Each listed
		// area must exist in the layout, since Find's result is used without a check.
		if (!isTutorialAttack) 
		{
			SimpleJSON.JSONNode playerScanned = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["scanned"];
			
			if(playerScanned != null)
			{
				for(int i = 0; i < playerScanned.Count; i++)
				{
					int areaIndex = playerScanned[i].AsInt;
					
					ScanAreaStatus scanAreaStatus = scanAreaStatusList.Find(x => x.areaIndex == areaIndex);
					scanAreaStatus.scanned = true;
					scanAreaStatus.unlocked = true;
				}
			}

			for(int i = 0; i < scanAreaStatusList.Count; i++)
			{
				ScanAreaStatus scanAreaStatus = scanAreaStatusList[i];
				
				if(scanAreaStatus.areaIndex == 1)
				{
					scanAreaStatus.scanned = true;
					scanAreaStatus.unlocked = true;
				}
				
				if(scanAreaStatus.unlockScLevel <= scLevel)
					scanAreaStatus.unlocked = true;
			}
		}
		else
		{
			// Tutorial scenes mark every area scanned and unlocked.
			for(int i = 0; i < scanAreaStatusList.Count; i++)
			{
				ScanAreaStatus scanAreaStatus = scanAreaStatusList[i];
				scanAreaStatus.scanned = true;
				scanAreaStatus.unlocked = true;
			}
		}
		
		// Example: locked areas with lv 5, 8 and 5 give compareValue 5, so every area with lv 5
		// gets nextUnLock. With nothing locked, compareValue stays int.MaxValue.
		int compareValue = int.MaxValue;
		for(int i = 0; i < scanAreaStatusList.Count; i++)
		{
			ScanAreaStatus scanAreaStatus = scanAreaStatusList[i];
			if(!scanAreaStatus.unlocked)
			{
				if(scanAreaStatus.unlockScLevel < compareValue)
				{
					compareValue = scanAreaStatus.unlockScLevel;
				}
			}
		}

		for(int i = 0; i < scanAreaStatusList.Count; i++)
		{
			ScanAreaStatus scanAreaStatus = scanAreaStatusList[i];
			if(compareValue == scanAreaStatus.unlockScLevel)
			{
				scanAreaStatus.nextUnLock = true;
			}
		}
		
		return scanAreaStatusList.ToArray();
	}
	
	private void alterMapForTutorial()
	{
		// Keeps only stars 1 and 2 of area 29 and destroys stars 1 to starCount in every other
		// case. s0 objects are never listed, since star indices here start at 1.
		GameObject work = findStarGameObject(29, 1);
		GameObject stepDiamonds = findStarGameObject(29, 2);
		
		List<GameObject> fakeList = new List<GameObject>();
		ScanAreaStatus[] scanAreaStatusArray = getScanAreaStatusArray();
		
		if(scanAreaStatusArray != null)
		{
			for (int i = 0; i < scanAreaStatusArray.Length; i++)
			{
				for (int j = 0; j < scanAreaStatusArray[i].starCount; j++)
				{
					int starIndex = 1 + j; // set starIndex as starting point
					GameObject obj = findStarGameObject(scanAreaStatusArray[i].areaIndex, starIndex);
					fakeList.Add(obj);
				}
			}

			for(int i = 0; i < fakeList.Count; i++)
			{
				if(fakeList[i] != work &&
					fakeList[i] != stepDiamonds)
				{
					Destroy(fakeList[i]);
					fakeList[i] = null;
				}
			}
		}
	}
}
