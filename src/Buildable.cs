/*
 * Keeps a building's or research item's level, costs and build time in step with its Status
 * component, and turns player requests into construction or research calls on SceneSystem.DATA.
 * refresh copies the ids and level from Status, reads the current and next level data from
 * StructureMap or SkillMap, and sets a flag. Update then waits until no galaxy view, UI phase,
 * popup or advanced tutorial is in the way, and runs the completion handling for player objects
 * whose build time has passed. The request methods send the Hashtable built by loadSlugData; the
 * checked ones first attach a DiamondUsable popup and either configure it for a shortfall or busy
 * case or remove it and go ahead. Awake must cache Status and Timable before Start calls refresh.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Buildable : MonoBehaviour {

	public int id;

	/// <summary>
	/// String id copied from Status._id on each refresh.
	/// </summary>
	public string _id = string.Empty;

	/// <summary>
	/// Set from Status.level by refresh, except on objects with a UIBuildDecision, which always get
	/// 0 and 1.
	/// </summary>
	public int currentLevel;
	public int nextLevel = 1;

	/// <summary>
	/// Costs of the current level: structure resource1 to resource3, or for skills only the
	/// research cost in the first slot.
	/// </summary>
	public int currentLevelCost1;
	public int currentLevelCost2;
	public int currentLevelCost3;

	/// <summary>
	/// Costs checked by hasEnoughResources before building or researching. For researchable
	/// structures and skills only the first slot is set (the research cost); the other two keep
	/// whatever they last held.
	/// </summary>
	public int nextLevelCost1;
	public int nextLevelCost2;
	public int nextLevelCost3;

	public int buildTime;

	public int quantityToBuild;

	/// <summary>
	/// While this is above zero, requestConstruction, requestConstructionWithoutCheck and
	/// requestConstructionAndInstantCompletion return without doing anything; nothing in this class
	/// changes it.
	/// </summary>
	public static int BuildRequesting = 0;

	/// <summary>
	/// Set at the end of refresh and cleared by Update once the UI gate opens, so the completion
	/// check runs once per refresh.
	/// </summary>
	private bool refreshRequest = false;

	private GalaxySystem galaxySystem;

	/// <summary>
	/// Every live Buildable, added in Awake and removed in OnDestroy.
	/// </summary>
	public static HashSet<Buildable> instances = new HashSet<Buildable>();
	
	// 상태
	private bool _isBuilding = false;
	
	/// <summary>
	/// Reading this has side effects: updateIsBuilding may change state, call refresh and add or
	/// remove IdleBehaviour.
	/// </summary>
	public bool isBuilding
	{
		get {
			updateIsBuilding();
			return _isBuilding;
		}
	}
	
	public Status status;
	public Timable timable;

	/// <summary>
	/// Level whose completion was last handled, so buildCompleteEvent runs at most once per level.
	/// It starts at 0.
	/// </summary>
	private int buildCompletedLevel;
    
    void Awake()
    {
        instances.Add(this);
        timable = this.GetComponent<Timable>();
        status = this.GetComponent<Status>();
   }
   
    void OnDestroy()
    {
        instances.Remove(this);
   }
	// Use this for initialization
	void Start () {
		// Runs first so the levels and costs are ready, and so the first Update checks whether a
		// build has already finished.
		refresh();
		// A structure of the base plays its builds: the build effect, and the worker bots going to it.
		if( CompareTag("Structures") ){
			gameObject.AddComponent<BuildingDirectionable>();
		}
	}
	
    void Update()
    {
		// Fetched lazily because SceneSystem.WORLD may not be ready when this object wakes.
		if( galaxySystem == null ){
			galaxySystem = SceneSystem.WORLD.GetComponent<GalaxySystem>();
		}
        
        if( refreshRequest )
        {
            if( (galaxySystem == null || (!galaxySystem.viewGalaxy && !GalaxySystem.OPEN_ON_START)) && UISystem.getUIPhase() == UISystem.PHASE_NONE && SceneSystem.POPUP_COUNT == 0 && AdvancedTutorialSystem.instance == null && LayoutSystem.instance.isCreatedLayout || SceneSystem.PHASE == SceneSystem.PHASE_TUTORIAL )
            {
                if( status != null )
                {
                    if( status.alliance == Status.TYPE_PLAYER )
                    {
                        bool isTime = false;
                        bool isExp = false;
                        
                        // Both conditions are needed: the built time must be in the past and build
                        // experience must still be pending (buildExp above 0).
                        isTime = TimeSystem.timeInPast( status.builtDateTime );
                        isExp = status.buildExp > 0;
                        
                        if( isTime && isExp ){
                            buildCompleteEvent();
                        }
                        
                    }
                }
                // Cleared only inside the gate. While a popup or UI phase blocks the gate, the
                // flag stays set and the check is retried every frame.
                refreshRequest = false;
            }
        }

    }
	
	/// <summary>
	/// Tracks whether a Timable is present. A destroyed Timable compares equal to null in Unity, so
	/// removing it ends the building state.
	/// </summary>
	private void updateIsBuilding()
	{
		if( timable == null ){
			if( _isBuilding == true )
			{
				_isBuilding = false;
				
				// Reloads levels and costs for the finished level and sets refreshRequest, so
				// Update will run the completion check.
				refresh();
                
				IdleBehaviour idle = this.GetComponent<IdleBehaviour>();
				if( idle != null )
				{
					UnityEngine.Object.Destroy( idle );
				}
			}
		}else{
			if( _isBuilding == false )
			{
				_isBuilding = true;

				IdleBehaviour idle = this.GetComponent<IdleBehaviour>();
				// Only turrets get an IdleBehaviour while building; it is removed again when
				// building ends.
				if( status.idType == Status.ID_TYPE_TURRET && idle == null )
				{
					this.gameObject.AddComponent<IdleBehaviour>();
				}
			}
		}
	}

    /// <summary>
    /// When updateCurrentConstructionAmount returns a positive count, the popup is always left open
    /// in one of the busy modes. Only when the count is zero or less and the resources suffice is
    /// the popup removed and construction started.
    /// </summary>
    public void requestConstruction()
    {
        if (BuildRequesting > 0)
        {
            return;
        }
        
        bool isEnoughResource = SceneSystem.DATA.hasEnoughResources(this.nextLevelCost1, this.nextLevelCost2, this.nextLevelCost3);
        int remainingWorkerCount = SceneSystem.DATA.updateCurrentConstructionAmount();
        
        // The popup component is added before the decision; every path that goes ahead with
        // construction must destroy it again.
        DiamondUsable du = GameObject.Find("Panel (uiElements)").GetComponent<UISystem>().panelPopup.AddComponent<DiamondUsable>();
        
        if( remainingWorkerCount > 0 )
        {
            if( isEnoughResource == false )
            {
                // The shortfall case also passes DragSystem.LAST_SELECTED to the popup.
                du.setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_AND_BUSY, this.gameObject, DragSystem.LAST_SELECTED);
            }else{
                du.setTargetAndMode(DiamondUsable.MODE_ENOUGH_AND_BUSY, this.gameObject);
            }
        }else{
            if( isEnoughResource == false )
            {
                if( remainingWorkerCount > 0 )
                {
                    du.setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_AND_BUSY, this.gameObject);
                }else{
                    du.setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_AND_NOT_BUSY, this.gameObject);
                }
                // Returning here leaves the popup open for the player to choose.
                return;
            }
            
            UnityEngine.Object.Destroy( du );

            Hashtable data = this.loadSlugData();
            SceneSystem.DATA.beginConstruction(data);
        }
    }
    
    /// <summary>
    /// Skips the resource and count checks. It adds the end ids and sets purchaseMissing so that
    /// any missing resources are bought.
    /// </summary>
    public void requestConstructionWithoutCheck( string end_id="", int endID=-1)
    {
        if (BuildRequesting > 0)
        {
            return;
        }

        Hashtable data = this.loadSlugData();
		data["end_id"] = end_id;
		data["endID"] = endID;
		
		data["purchaseMissing"] = "1";
        SceneSystem.DATA.beginConstruction(data);
    }
	
	/// <summary>
	/// Unlike requestConstructionWithoutCheck, this does not check BuildRequesting and sends no end
	/// ids.
	/// </summary>
	public void requestConstructionWithResourcePurchase()
	{
		Hashtable data = this.loadSlugData();
		data["purchaseMissing"] = "1";
        SceneSystem.DATA.beginConstruction(data);
	}

    public void requestInstantConstruction()
    {
        Hashtable data = this.loadSlugData();
        SceneSystem.DATA.instantConstruction(data);
    }
    
    /// <summary>
    /// With showPopup it only opens a popup. A non-empty end_id makes the popup target
    /// DragSystem.SELECTED instead of this object. Without the popup, construction starts at once,
    /// and end_id is added only when it is non-empty.
    /// </summary>
    public void requestConstructionAndInstantCompletion(bool showPopup=false, string end_id="")
    {
        if (BuildRequesting > 0)
        {
            return;
        }
        if( showPopup )
        {
            DiamondUsable du = GameObject.Find("Panel (uiElements)").GetComponent<UISystem>().panelPopup.AddComponent<DiamondUsable>();
            SceneSystem.DATA.updateCurrentConstructionAmount();
            if( !string.IsNullOrEmpty( end_id ) )
            {
                du.setTargetAndMode(DiamondUsable.MODE_INSTANT_ENOUGH_AND_BUSY, DragSystem.SELECTED);
            }else{
                du.setTargetAndMode(DiamondUsable.MODE_INSTANT_WITH_TIME_AND_RESOURCES, this.gameObject);
            }
        }else{
            Hashtable data = this.loadSlugData();
            if( end_id != null && end_id != string.Empty )
            {
                Debug.Log("end_id => " + end_id);
                data["end_id"] = end_id;
            }
            SceneSystem.DATA.beginConstructionWithInstantCompletion(data);
        }
    }
    
    public void requestInstantRepairs()
    {
        Debug.Log("requestInstantRepairs");
        Hashtable data = this.loadSlugData();
        // Overwrites the object_id that loadSlugData already set, using the string form of
        // Status._id.
        data["object_id"] = this.gameObject.GetComponent<Status>()._id.ToString();
        SceneSystem.DATA.instantRepairs(data);
    }

    /// <summary>
    /// The resources are checked first, then whether the research facility is busy. Both busy modes
    /// give the popup the Timable of the research in progress. Only when there are enough resources
    /// and no research is running is the popup removed and research started.
    /// </summary>
    public void requestResearch()
    {
        bool isEnoughResource = SceneSystem.DATA.hasEnoughResources( this.nextLevelCost1, this.nextLevelCost2, this.nextLevelCost3);
        DiamondUsable du = GameObject.Find("Panel (uiElements)").GetComponent<UISystem>().panelPopup.AddComponent<DiamondUsable>();
        ResearchFacility researchFacility = UnityEngine.GameObject.FindObjectOfType<ResearchFacility>();

        if (isEnoughResource == false)
        {
            if( researchFacility.isResearching ){
                du.setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_AND_RESEARCH_BUSY, this.gameObject);
				du.targetTimable = researchFacility.currentResearchStatus.GetComponent<Timable>();
                
            }else{
                du.setTargetAndMode(DiamondUsable.MODE_NOT_ENOUGH_FOR_RESEARCH, this.gameObject);
            }

            return;
        }

        if( researchFacility.isResearching ){
            du.setTargetAndMode(DiamondUsable.MODE_ENOUGH_AND_RESEARCH_BUSY, this.gameObject);
            du.targetTimable = researchFacility.currentResearchStatus.GetComponent<Timable>();
            return;
        }

        UnityEngine.Object.Destroy( du );
        requestResearchWithoutCheck();
    }
    
    /// <summary>
    /// Only opens the instant-research popup; no request is sent here.
    /// </summary>
    public void requestResearchWithInstant()
    {
        DiamondUsable du = GameObject.Find("Panel (uiElements)").GetComponent<UISystem>().panelPopup.AddComponent<DiamondUsable>();
        du.setTargetAndMode(DiamondUsable.MODE_INSTANT_WITH_TIME_AND_RESOURCES_RESEARCH, this.gameObject);
    }
    
    /// <summary>
    /// Each of the research senders below closes the research UI afterwards if one exists in the
    /// scene.
    /// </summary>
    public void requestResearchWithInstantWithoutCheck()
    {
        Hashtable data = this.loadSlugData();
        SceneSystem.DATA.setResearchWithInstant( data );
        
        UIResearchSystem uiResearch = UnityEngine.GameObject.FindObjectOfType<UIResearchSystem>();
        if( uiResearch != null )
        {
            uiResearch.closeResearch();
        }
    }
    
    public void requestInstantResearch()
    {
        SceneSystem.DATA.instantResearch();
        
        UIResearchSystem uiResearch = UnityEngine.GameObject.FindObjectOfType<UIResearchSystem>();
        if( uiResearch != null )
        {
            uiResearch.closeResearch();
        }
    }

    public void requestResearchWithoutCheck()
    {
        Hashtable data = this.loadSlugData();
        SceneSystem.DATA.setResearch( data );
        
        UIResearchSystem uiResearch = UnityEngine.GameObject.FindObjectOfType<UIResearchSystem>();
        if( uiResearch != null )
        {
            uiResearch.closeResearch();
        }
    }
    
    /// <summary>
    /// Same as requestResearchWithoutCheck, with purchaseMissing set so any shortfall is bought.
    /// </summary>
    public void requestResearchWithResourcePurchase()
    {
        Hashtable data = this.loadSlugData();
        data["purchaseMissing"] = "1";
        SceneSystem.DATA.setResearch( data );
        
        UIResearchSystem uiResearch = UnityEngine.GameObject.FindObjectOfType<UIResearchSystem>();
        if( uiResearch != null )
        {
            uiResearch.closeResearch();
        }
    }
    

    /// <summary>
    /// Payload shared by all requests: local x and z (no y), plus the numeric id under objectID and
    /// the string id under object_id, both read from Status.
    /// </summary>
    private Hashtable loadSlugData()
    {
        Hashtable data = new Hashtable();
        data["x"] = this.gameObject.transform.localPosition.x;
        data["z"] = this.gameObject.transform.localPosition.z;
        data["objectID"] = this.gameObject.GetComponent<Status>().id;
        data["object_id"] = this.gameObject.GetComponent<Status>()._id;
        return data;
    }

    public void refresh()
    {
        // Without a Status nothing is updated and refreshRequest stays unset, so no completion
        // check follows.
        if( status == null ){
            Debug.LogWarning("No status on object " + this.gameObject);
            return;
        }

        this._id = status._id;
        this.id = status.id;

        if ( this.gameObject.GetComponent<UIBuildDecision>() == null){
            currentLevel = (int)status.level;
            nextLevel = currentLevel + 1;
        }else{
            currentLevel = 0;
            nextLevel = 1;
        }

        // A level of -1 skips all lookups, leaving the costs and buildTime unchanged.
        if( currentLevel != -1 )
        {
            if( Status.getIDType(id) != Status.ID_TYPE_SKILL )
            {
                // Example: a non-researchable structure at level 3 gets its current costs from
                // level 3, and its next costs and buildTime from level 4. A null lookup (for
                // example past the top level) leaves the old values in place.
                StructureLevel currentStructureLevel = StructureMap.getLevel(id, currentLevel);
                StructureLevel nextStructureLevel = StructureMap.getLevel(id, nextLevel);
                
                if( currentStructureLevel != null )
                {
                    this.currentLevelCost1 = (int)currentStructureLevel.resource1;
                    this.currentLevelCost2 = (int)currentStructureLevel.resource2;
                    this.currentLevelCost3 = (int)currentStructureLevel.resource3;
                }
                
                if( nextStructureLevel != null )
                {
                    // Researchable structures use the research cost and research time of the next
                    // level instead of the resource costs and build time.
                    if( Status.isResearchable(id) )
                    {
                        this.nextLevelCost1 = (int)nextStructureLevel.researchCost;

                        this.buildTime = (int)nextStructureLevel.researchTime;
                    }else{
                        this.nextLevelCost1 = (int)nextStructureLevel.resource1;
                        this.nextLevelCost2 = (int)nextStructureLevel.resource2;
                        this.nextLevelCost3 = (int)nextStructureLevel.resource3;

                        this.buildTime = (int)nextStructureLevel.buildTime;
                    }
                }	
            }else{
                SkillLevel currentSkillLevel = SkillMap.getLevel(id, currentLevel);
                SkillLevel nextSkillLevel = SkillMap.getLevel(id, nextLevel);
                
                if( currentSkillLevel != null )
                {
                    this.currentLevelCost1 = (int)currentSkillLevel.researchCost;
                }
                
                if( nextSkillLevel != null )
                {
                    this.nextLevelCost1 = (int)nextSkillLevel.researchCost;
                    this.buildTime = (int)nextSkillLevel.researchTime;
                }
            }	// if else
        }	// if
        
        refreshRequest = true;
    }
	
	/// <summary>
	/// Scales the base area to the size for this type each time it is called. This happens only if
	/// the grid object exists, because a missing grid returns before the scaling.
	/// </summary>
	public static void resizeBaseArea( int type )
	{
		bool isNeedResetDropPerimeter = false;
		
		GameObject baseArea = GameObject.Find("GameObject (baseArea)");
		
		int baseAreaSize = SceneSystem.DATA.getBaseAreaSize(type);
		
        GameObject baseAreaGridGameObject = GameObject.Find("GameObject (baseAreaGrid)");
        
        if( baseAreaGridGameObject == null ){
            return;
        }
        
        BaseAreaGrid baseAreaGrid = baseAreaGridGameObject.GetComponent<BaseAreaGrid>();
        
        // The rebuild below runs only when the grid size actually changes.
        if( baseAreaGrid.girdSize != baseAreaSize )
        {
            isNeedResetDropPerimeter = true;
        }
		
		if( baseArea != null )
		{
			baseArea.transform.localScale = new Vector3(baseAreaSize, baseAreaSize, baseAreaSize);
		}
		
        if( isNeedResetDropPerimeter )
        {
			baseAreaGrid.girdSize = baseAreaSize;
			baseAreaGrid.updateGridScale();
			
            GameObject environmentHome = GameObject.Find("GameObject (environmentHome)");
			
			// The drop perimeter is replaced so that a fresh component is created after the grid
			// has its new scale.
			UnityEngine.Object.Destroy( environmentHome.GetComponent<PatternedDropPerimeter>() );
			environmentHome.AddComponent<PatternedDropPerimeter>();
			
			SceneSystem.resizeStationBase( type );
        }
        
	}
    
    /// <summary>
    /// Runs from Update once a build is past its time. It refreshes all Status objects, grants
    /// experience with an effect, and then does follow-up work by target id: resource components,
    /// base area resize, new-drone and tutorial popups, badges and displays.
    /// </summary>
    private void buildCompleteEvent()
    {
        Debug.Log("buildCompleteEvent" + buildCompletedLevel);
        
        Status status = this.gameObject.GetComponent<Status>();
        
        // Because refresh can run again after completion, Update may call this repeatedly; this
        // guard ensures a given level is handled only once.
        if( status.level == buildCompletedLevel )
        {
            return;
        }
        
        this.buildCompletedLevel = status.level;

        UnityEngine.Object[] statusList = UnityEngine.Object.FindObjectsOfType( typeof(Status) ) as Status[];
        
        for(int i = 0; i < statusList.Length; i++)
        {
            // Status objects with an empty string id are not refreshed.
            if( ((Status)statusList[i])._id != string.Empty )
            {
                ((Status)statusList[i]).refresh();
            }
        }
        
        
        // Also stops when Status has no built value or its built time is still in the future.
        if( status.built == string.Empty || ! TimeSystem.timeInPast(status.builtDateTime) )
        {
            return;
        }

        // Experience is handled only when buildExp is non-zero and the object is not one of the
        // two named UI objects. The experience update is delayed one second by the coroutine.
        if ( status.buildExp != 0 && this.gameObject.name != "GameObject (buildStatus)" && this.gameObject.name != "Panel (research)" ){
			StartCoroutine( updateExpEventTimer() );
    		
            if( status.id == 0 && status.level < 6 )
            {
                SceneSystem.DATA.syncMapData();
            }

            this.playBuildCompleteEffect( status );
        }

		int targetID = (int)this.gameObject.GetComponent<Status>().id;
		if( targetID == 2 ||
			targetID == 3 ||
			targetID == 4 ||
			targetID == 14 ||
			targetID == 15 ||
			targetID == 16 ||
			targetID == 0
		)
		{
			SceneSystem.DATA.getMaxResourceLevels(0);
		}
		
		
		
		// These ids get a ResourcePool and a StatusDisplayable if they do not already have them.
		if( targetID == 2 ||
			targetID == 3 ||
			targetID == 4 
		)
		{
			if(
				this.gameObject.GetComponent<ResourcePool>() == null
			)
			{
				this.gameObject.AddComponent<ResourcePool>();
			}
			
            if(
				this.gameObject.GetComponent<StatusDisplayable>() == null
			)
			{
				this.gameObject.AddComponent<StatusDisplayable>();
			}
			
		}
        
        if( targetID == 0 ){
            UISCLevelUp.Open();
			resizeBaseArea(0);
			SceneSystem.WORLD.GetComponent<InertiaPanable>().setDefault();
        }
		
		
		
		if( Status.getIDType(targetID) == Status.ID_TYPE_CAPITAL )
		{
			StructureLevel[] levels = StructureMap.getLevels(targetID);
			
			
			// Reads the level array at the index one below the completed level; for example, level
			// 3 reads levels[2]. Its skills field opens the new-drone popup only when it is a
			// skill id.
			StructureLevel upradedLevel = levels[buildCompletedLevel-1];
			
			if( Status.getIDType((int)upradedLevel.skills) == Status.ID_TYPE_SKILL )
			{
				UINewDrone.Open((int)upradedLevel.skills);
			}
		}
	
		if( targetID == 50 &&
			SceneSystem.DATA.didBuildAllianceHall(0) &&
			UIAllianceSystem.checkIsInAlliance() &&
			AdvancedTutorialSystem.isExecTutorial(1010) == false )
		{
			AdvancedTutorialSystem ats = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();
			
			// When no AdvancedTutorialSystem exists, a new one is added and the tutorial id is not
			// queued; otherwise the id is added to the existing queue.
			if( ats == null )
			{
				SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();
			}else{
				ats.tutorialQueue.Enqueue( 1010 );
			}
		}
		
		
		if( targetID == 700 &&
			AdvancedTutorialSystem.isExecTutorial(1016) == false )
		{
			AdvancedTutorialSystem ats = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();
			
			if( ats == null )
			{
				SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();
			}else{
				ats.tutorialQueue.Enqueue( 1016 );
			}
		}
        
		// Badges are refreshed only on the player's own home base outside the tutorial.
		if( SceneSystem.isHome == true && SceneSystem.isTutorial == false && SceneSystem.isVisit == false )
		{
            GameObject buildBadge = UnityEngine.GameObject.Find("GameObject (buildBadge)");
            GameObject achievementBadge = UnityEngine.GameObject.Find("GameObject (achievementBadge)");
            
            if( buildBadge != null )
            {
                buildBadge.GetComponent<BadgeDisplayable>().refresh();
            }
            
            if( achievementBadge != null )
            {
                achievementBadge.GetComponent<BadgeDisplayable>().refresh();
            }
		}
		
		SceneSystem.DATA.updateCurrentConstructionAmount();
        StatusDisplayable.refreshAll();
    }
    
    /// <summary>
    /// One-second delay before asking DATA to update experience.
    /// </summary>
    private IEnumerator updateExpEventTimer() {
        yield return new WaitForSeconds(1.0f);
        SceneSystem.DATA.updateExp();
    }
    
    /// <summary>
    /// Reuses or adds a DelayActionable and runs an action repeatedly, with 0.05 and
    /// (buildExp+30)/3 as the timing arguments. For example, buildExp 30 gives 20.
    /// </summary>
    private void playBuildCompleteEffect( Status status ){
        if ( status.buildExp > 0 ){
			DelayActionable da = this.GetComponent<DelayActionable>();
			if( da == null )
			{
				da = gameObject.AddComponent<DelayActionable>();
			}
			
			da.excuteAction( () => {
				// Each run flies an experience icon from this object to the player level label.
				CollectEffectable ce = CollectEffectable.create("Common_Icon_Status_Exp", this.transform, UISystem.instance.panelPlayerInfo.transform.FindChild("Label (playerLevel)"));
			}, 0.05f, ((status.buildExp+30)/3) );//30 base, 3 unit base add
        }
    }
}
