/*
 * Gives a world object an on-screen status badge and keeps it in step with game state. Awake
 * copies the id from the Status component, spawns a UI panel under the shared status display
 * container that follows this object, and finds its icon children. Resource ids also get a
 * floating mesh and a light particle. Update polls checkShouldDisplayIcon every 0.2 seconds and
 * turns clicks on the particle into a selection. refresh runs at Start and through refreshAll, and
 * it recomputes the building, alliance hall, ship bay and upgrade states; OnDestroy removes the
 * spawned UI.
 */
using UnityEngine;
using System.Collections;

public class StatusDisplayable : MonoBehaviour {
	
	public const string PREFAB_NAME_STATUSDISPLAY = "Prefabs/ui/Panel (statusDisplay)";
	public const string PREFAB_NAME_FLOAT_RES1 = "Prefabs/misc/GameObject (gold)";
	public const string PREFAB_NAME_FLOAT_RES2 = "Prefabs/misc/GameObject (crystal)";
	public const string PREFAB_NAME_LIGHT = "Prefabs/effects/Particle System (light)";

	/// <summary>
	/// Holds -1 until Awake copies the integer id from the Status component; every branch below
	/// compares against this copy.
	/// </summary>
	public int id = -1;
	
	public GameObject statusDisplay;
	public bool isDisplayingIcon;
	public bool isBuilding = false;
	
	private GameObject iconSprite;
	private GameObject iconSprite2;
	private GameObject iconBackground;
	private GameObject iconUpgradable;
	private UISprite iconUpgradebleSprite;
	
	private ResourceUI resourceUI;
	
	private UISprite iconBackgroundSprite;
	
	/// <summary>
	/// Seconds since the last display poll in Update; it is reset to zero after each poll.
	/// </summary>
	private float time;

	/// <summary>
	/// Caches SceneSystem.DATA.currentConstructionAmount from the last upgrade check; only
	/// checkShouldDisplayUpgradableIcon reads it.
	/// </summary>
	private int structuresBuilding = 0;
	
	private Status status;

	// floatin icon
	private GameObject iconMesh;
	/// <summary>
	/// Created only by setFloatingResource, so it stays null for ids that are not resources.
	/// </summary>
	private GameObject lightParticle;
	
	private DragSystem dragSysyem;
	
	private GameObject newIcon;
	
	/// <summary>
	/// Guards Update against touching lightParticle when setFloatingResource never ran.
	/// </summary>
	private bool hasLightParticle = false;
	/// <summary>
	/// Latches after a click on the particle, so holding the mouse down selects once instead of
	/// every frame.
	/// </summary>
	private bool didClick = false;
	
	/// <summary>
	/// Needs a Status component and a live UISystem.instance, because the panel is parented to its
	/// container. The children are found after the instance is made, so the prefab must keep these
	/// exact child names.
	/// </summary>
	void Awake () {
		status = GetComponent<Status>();
		id = (int)status.id;
		
		GameObject statusDisplayContainer = UISystem.instance.statusDisplayContainer;
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>(PREFAB_NAME_STATUSDISPLAY, AssetSystem.LoadAssetMode.RESOURCES);
		Transform o = Instantiate(prefab.transform) as Transform;
		statusDisplay = o.gameObject;
		
		o.parent = statusDisplayContainer.transform;
		o.localPosition = Vector3.zero;
		o.localScale = Vector3.one;
		o.name = "GameObject (icon)";
		
		// Makes the panel follow this object's transform on screen.
		statusDisplay.AddComponent<WorldObjectTrackable>().target = transform;
						
		iconSprite = o.FindChild("Sprite (icon)").gameObject;
		iconSprite2 = o.FindChild("Sprite (icon2)").gameObject;
		
		// set sprite for resource
		if(this.id == Status.ID_RESOURCE_1) setFloatingResource(PREFAB_NAME_FLOAT_RES1); else
		if(this.id == Status.ID_RESOURCE_2) setFloatingResource(PREFAB_NAME_FLOAT_RES2); else
		if(this.id == Status.ID_RESOURCE_3) setFloatingResource(PREFAB_NAME_FLOAT_RES2); else
		// set state for research facility
		if(this.id == Status.ID_RESEARCH_LAB) iconSprite.GetComponent<UISprite>().spriteName = "HomeBase_Icon_Researching"; else
		// set state for alliance base
		if(this.id == Status.ID_ALLIANCE_HALL) iconSprite.GetComponent<UISprite>().spriteName = "HomeBase_Icon_SOS";
		
		// Both icons start hidden; checkShouldDisplayIcon or refresh turns them on later.
		iconSprite.SetActive(false);
		this.iconSprite2.SetActive(false);

		iconBackground = o.FindChild("Sprite (background)").gameObject;
		iconBackgroundSprite = iconBackground.GetComponent<UISprite>();
		iconBackground.SetActive(false);
		// Clicking the badge background selects this object through the same path as clicking the
		// light particle.
		EventDelegate.Set(iconBackground.GetComponent<UIButton>().onClick, buttonClickHandler);

		
		iconUpgradable = statusDisplay.transform.FindChild("Sprite (upgradable)").gameObject;
		iconUpgradebleSprite = iconUpgradable.GetComponent<UISprite>();
		iconUpgradable.SetActive(false);
		
		resourceUI = UISystem.instance.panelResourceUI.GetComponent<ResourceUI>();
		
		this.dragSysyem = SceneSystem.WORLD.GetComponent<DragSystem>();
	}
	
	void Start () {
		refresh();
	}
		
	/// <summary>
	/// With a 0.0167 s frame time, time passes 0.2 on the 12th frame and the poll runs. Any
	/// leftover past 0.2 is dropped when time is set back to zero.
	/// </summary>
	void Update () {
		time += Time.deltaTime;
		if (time > 0.2f) {
			checkShouldDisplayIcon();
			time = 0;
		}
		
		// The upgrade arrow dims to half alpha whenever some object is selected.
		if(DragSystem.SELECTED == null) {
			iconUpgradebleSprite.alpha = 1;
		} else {
			iconUpgradebleSprite.alpha = 0.5f;
		}
		
		// Particle clicks count only in the main UI phase and only while the particle is visible.
		if(UISystem.getUIPhase() == UISystem.UI_PHASE_MAIN && hasLightParticle && lightParticle.activeSelf)
		{
			// A press that has moved, or a release, falls through to the else branch and clears
			// didClick, ready for the next tap.
			if(Inputs.mouseDown && !Inputs.didMove) 
			{
				if(!didClick)
				{
					if(Inputs.hits != null)
					{
						for(int i = 0; i < Inputs.hits.Length; i++) {
							// Scans every raycast hit from Inputs and stops at the first one whose
							// collider belongs to the particle.
							if(Inputs.hits[i].collider.gameObject.Equals(lightParticle)) {
								buttonClickHandler();
								didClick = true;
								break;
							}
						}
					}
				}
			}
			else
			{
				didClick = false;
			}
		}
	}
	
	public void buttonClickHandler() {		
		dragSysyem.selectSpecified(gameObject);
	}
	
	/// <summary>
	/// Recomputes isBuilding from this object's Buildable, and for the research lab also from the
	/// Buildable of the research in progress. A building object hides all badge icons.
	/// </summary>
	public void refresh() {
		Buildable buildable = GetComponent<Buildable>();
		Buildable buildable2 = null;
		if(this.id == Status.ID_RESEARCH_LAB) // set sprite for research facilit
		{
			ResearchFacility researchFacility = GetComponent<ResearchFacility>();
			if(researchFacility != null && researchFacility.currentResearchStatus != null) {
				buildable2 = researchFacility.currentResearchStatus.GetComponent<Buildable>();
			}
		}
		else if(this.id == Status.ID_ALLIANCE_HALL) {
			// The alliance hall has three states: a count badge when responses exist, the plain
			// SOS icon when a request can be sent, or nothing.
			if(UISosRequest.getResponseCount() > 0) {
				this.iconSprite.SetActive(false);
				this.iconSprite2.SetActive(true);
				this.iconSprite2.transform.FindChild("Label (count)").GetComponent<UILabel>().text = UISosRequest.getResponseCount().ToString();
				this.iconBackground.SetActive(true);
			} else if(UIAllianceSystem.checkIsInAlliance() && UISosRequest.checkRequestPossible() && UISosRequest.checkResponseCount()) {
				this.iconSprite.SetActive(true);
				this.iconSprite2.SetActive(false);
				this.iconBackground.SetActive(true);
			} else {
				this.iconSprite.SetActive(false);
				this.iconSprite2.SetActive(false);
				this.iconBackground.SetActive(false);
			}
		}
		
		// Runs after the alliance hall branch, so a building hall hides the icons that branch may
		// have just shown.
		if(buildable.isBuilding || (buildable2 != null && buildable2.isBuilding)) {
			iconSprite.SetActive(false);
			iconSprite2.SetActive(false);
			iconBackground.SetActive(false);
			iconUpgradable.SetActive(false);

			isBuilding = true;
		} else {
			isBuilding = false;
		}

		// Started by name, so every refresh queues another delayed ship bay check.
		StartCoroutine("displayShipBayNewIconWithDelay");
		
		checkShouldDisplayUpgradableIcon();
	}

	/// <summary>
	/// Waits one second, then shows or removes the ship bay marker. The marker is looked up by name
	/// first, so an existing "GameObject (newCapitalDisplay)" is reused rather than duplicated. It
	/// is destroyed when there are no locked capitals or the bay is building.
	/// </summary>
	IEnumerator displayShipBayNewIconWithDelay() {
		yield return new WaitForSeconds(1f);
		if(this.id == Status.ID_SHIP_BAY) {
			int lockedCapitals = SceneSystem.DATA.getLockedCapitals();
			if(this.newIcon == null) this.newIcon = GameObject.Find("GameObject (newCapitalDisplay)");
			if(lockedCapitals > 0 && !gameObject.GetComponent<Buildable>().isBuilding) {
				if(this.newIcon == null && UISystem.instance.statusDisplayContainer != null) {
					GameObject statusDisplayContainer = UISystem.instance.statusDisplayContainer;
					this.newIcon = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Panel (newCapitalDisplay)"));
					this.newIcon.transform.parent = statusDisplayContainer.transform;
					this.newIcon.transform.localPosition = Vector3.zero;
					this.newIcon.transform.localScale = Vector3.one;
					this.newIcon.name = "GameObject (newCapitalDisplay)";
					this.newIcon.AddComponent<WorldObjectTrackable>().target = transform;
				}
			} else {
				Destroy(this.newIcon);
			}
		}
	}

	/// <summary>
	/// Removes the panel and marker, which live under the UI container and not under this object.
	/// </summary>
	void OnDestroy () {
		Destroy(statusDisplay);
		Destroy(this.newIcon);
	}
	
	/// <summary>
	/// Sets isDisplayingIcon by kind of object, then shows or hides the matching visuals. Objects
	/// of other kinds keep whatever value the field already holds.
	/// </summary>
	void checkShouldDisplayIcon() {
		
		// check resources
		if(id == Status.ID_RESOURCE_1 ||
		   id == Status.ID_RESOURCE_2 ||
		   id == Status.ID_RESOURCE_3) {
			
			ResourcePool resourcePool = GetComponent<ResourcePool>();
			
			if(resourcePool != null) {
				isDisplayingIcon = resourcePool.displayIcon;
				if(resourcePool != null && resourcePool.isFull) {
					// A full resource pool tints the badge background red; otherwise it goes back
					// to white.
					iconBackgroundSprite.color = new Color32(0xEA, 0x67, 0x67,0xFF);
				} else {
					iconBackgroundSprite.color = Color.white;
				}
			}
		} else
		// check reasearch
		if(this.id == Status.ID_RESEARCH_LAB) {
			
			ResearchFacility researchFacility = GetComponent<ResearchFacility>();
			
			// During the research UI phase the previous value is kept, so the icon does not
			// flicker while the player is researching.
			if(researchFacility != null && UISystem.getUIPhase() != UISystem.UI_PHASE_RESEARCH) {				
				isDisplayingIcon = researchFacility.checkAvailableResearch();
			}			
		} else
		// check alliancebase
		if(this.id == Status.ID_ALLIANCE_HALL) {			
			// Since && binds tighter than ||, this reads as (in alliance and request possible) or
			// any responses exist.
			if(UIAllianceSystem.checkIsInAlliance() && UISosRequest.checkRequestPossible() || UISosRequest.getResponseCount() > 0) {
				isDisplayingIcon = true;
			} else {
				isDisplayingIcon = false;
			}
		} else if(this.id == Status.ID_ELEMENT_REFINERY) {
			// The refinery icon changes sprite: a "make" icon when generation can start, a
			// refinery icon when output is ready.
			if(SceneSystem.DATA.elementSystem.canGenerationElement()) {
				isDisplayingIcon = true;
				iconSprite.GetComponent<UISprite>().spriteName = "Common_Icon_Make";
			} else if(SceneSystem.DATA.elementSystem.getGenerationState() == ElementGenerationState.Generated){
				isDisplayingIcon = true;
				iconSprite.GetComponent<UISprite>().spriteName = "Common_Icon_ElementRefinery";
			} else {
				isDisplayingIcon = false;
			}
		}
		
		if(isDisplayingIcon) {
			// The type-7 branch uses iconMesh and lightParticle, which exist only after
			// setFloatingResource ran in Awake.
			if(Status.getIDType (id) == 7) {
				if(!iconMesh.activeSelf) {
					iconMesh.SetActive(true);
					lightParticle.SetActive(true);
				}
			} else {
				if(!iconSprite.activeSelf) {
					// The alliance hall shows the count variant in place of the plain icon once
					// responses exist.
					if(id == Status.ID_ALLIANCE_HALL && UISosRequest.getResponseCount() > 0) {
						this.iconSprite.SetActive(false);
						this.iconSprite2.SetActive(true);
					} else {
						this.iconSprite.SetActive(true);
						this.iconSprite2.SetActive(false);
					}
					this.iconBackground.SetActive(true);
				}
			}
		} else {
			if(Status.getIDType (id) == 7) {
				if(iconMesh.activeSelf) {
					iconMesh.SetActive(false);
					lightParticle.SetActive(false);
				}
			} else {
				if(iconSprite.activeSelf) {
					iconSprite.SetActive(false);
					this.iconSprite2.SetActive(false);
					this.iconBackground.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the upgrade arrow only if every gate passes in order. There must be no construction
	/// under way, all three next-level costs must be affordable, the object must not be building,
	/// its status must be UPGRADABLE, a ship bay needs locked capitals above zero, and the UI must
	/// not be in the research phase. If resourceUI is null, isDisplay stays false.
	/// </summary>
	public void checkShouldDisplayUpgradableIcon() {
		
		bool isDisplay = false;
		bool canUpgradableOnefield = false;
		
		// 건설 중인 것이 있으면 건설유무는 체크가 안되게 한다
		if(SceneSystem.DATA.currentConstructionAmount > 0) {
			isDisplay = false;
		} else if(!canUpgradableOnefield) {
			
			Buildable buildable = GetComponent<Buildable>();
			if(resourceUI != null) {
				if(resourceUI.canUseResource1(buildable.nextLevelCost1) && resourceUI.canUseResource2(buildable.nextLevelCost2) && resourceUI.canUseResource3(buildable.nextLevelCost3)) {
					isDisplay = true;
				} else {
					isDisplay = false;
				}
			}
			
			// 건설중일때는 비활성화
			if(isBuilding) { 
				isDisplay = false;
			}
			
			// 아이콘 보이기
			if(isDisplay) {
				if(buildable.status.upgradable == Status.UPGRADABLE) {
					isDisplay = true;
				} else {
					isDisplay = false;
				}
			}

			// 5캡 제한
			if(buildable.status.id == Status.ID_SHIP_BAY && isDisplay) {
				if(SceneSystem.DATA.getLockedCapitals() > 0) {
					isDisplay = true;
				} else {
					isDisplay = false;
				}
			}
			
			// 동시에 업그레이드 체크
			this.structuresBuilding = SceneSystem.DATA.currentConstructionAmount;
			if(isDisplay && this.structuresBuilding > 0) {
				isDisplay = false;
			}

			if(isDisplay && UISystem.getUIPhase() == UISystem.UI_PHASE_RESEARCH) {
				isDisplay = false;
			}
		}
		
		// Calls SetActive only on a change, so it is not toggled on every refresh.
		if(iconUpgradable != null && iconUpgradable.activeSelf != isDisplay) {
			iconUpgradable.SetActive(isDisplay);
		}
	}

	/// <summary>
	/// Creates the floating resource mesh 4 units above the object, tilted 30 degrees, and the
	/// light particle 2 units above, pointed up by a -90 X rotation. Both start hidden until
	/// checkShouldDisplayIcon shows them.
	/// </summary>
	private void setFloatingResource(string floatPrefabName) {
		// set Mesh
		iconMesh = (GameObject) Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>(floatPrefabName, AssetSystem.LoadAssetMode.RESOURCES));
		iconMesh.transform.parent = gameObject.transform;
		iconMesh.transform.localPosition = new Vector3(0,4,0);
		iconMesh.transform.localEulerAngles = new Vector3(30,90,0);
		iconMesh.transform.localScale = Vector3.one;
		iconMesh.name = "Mesh (icon)";
		iconMesh.SetActive(false);

		lightParticle = (GameObject) Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>(PREFAB_NAME_LIGHT, AssetSystem.LoadAssetMode.RESOURCES));
		lightParticle.transform.parent = gameObject.transform;
		lightParticle.transform.localPosition = new Vector3(0,2,0);
		lightParticle.transform.localRotation = Quaternion.Euler(-90,0,0);
		lightParticle.name = "Particle (light)";
		lightParticle.SetActive (false);
		
		hasLightParticle = true;
	}
		
	/// <summary>
	/// Refreshes every active StatusDisplayable in the scene, for example after a change to shared
	/// resources or construction counts.
	/// </summary>
	public static void refreshAll() {
		StatusDisplayable[] statusDisplayables = FindObjectsOfType(typeof(StatusDisplayable)) as StatusDisplayable[];
		for(int i = 0; i < statusDisplayables.Length; i++) {
			statusDisplayables[i].refresh();
		}
	}
}
