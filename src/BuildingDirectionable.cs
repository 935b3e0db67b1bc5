/*
 * Plays the build effect for a structure, driven each frame by its Buildable and Timable. When
 * building starts, it spawns an effect box sized from the structure's marker footprint and sends
 * the worker bots to this object; for a first build (level 1) it also hides the mesh. When the
 * Timable goes away, it completes the effect (true if the level changed since the start), destroys
 * the effect two seconds later, restores the mesh and releases the bots. OnDestroy performs the
 * same cleanup.
 */
using UnityEngine;

public class BuildingDirectionable : MonoBehaviour {
	
	private enum BuildType {
        STRUCTURE_NON=0,
        STRUCTURE_BUILD,
        STRUCTURE_UPGRADE,
	}
	
	private BuildType buildType;
	
	private bool isBusy;
	
	private GameObject buildEffect;
	
	public bool isTutorial;
	
	/// <summary>
	/// Starts true and is cleared after the first effect, or on any frame without a Timable. So
	/// openBox is set only when a build is already running on the first frame this component sees,
	/// and isTutorial is false.
	/// </summary>
	private bool isContinue = true;
	private Buildable buildable;

	private Timable timable;
	
	private int currentLevel;

	private void playEffect()
	{
		Status status = this.gameObject.GetComponent<Status>();
        
        if( buildType == BuildType.STRUCTURE_BUILD )
        {
            StructureMeshControl smc = this.gameObject.GetComponent<StructureMeshControl>();
            if( smc != null )
            {
                smc.setRendererEnabled(false);
            }
        }
        
        Marker.Size marker = Marker.getSizeFromID((int)status.id);
        // The prefab is loaded and then replaced by its instance, parented to this structure at
        // zero offset.
        buildEffect = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/GameObject (BuildEffect)", AssetSystem.LoadAssetMode.RESOURCES);
		
		buildEffect = UnityEngine.Object.Instantiate<GameObject>( buildEffect );
		
		buildEffect.transform.parent     = this.transform;
		buildEffect.transform.localPosition  = Vector3.zero;
		buildEffect.transform.localRotation  = Quaternion.identity;
		buildEffect.transform.localScale = Vector3.one;

		BuildEffectControl bec = buildEffect.GetComponent<BuildEffectControl>();
		bec.sizeX = marker.x;
		// Height is at least 4. A marker width of 2 gives 4; a width of 6 gives 6.
		bec.sizeY = Mathf.Max(4, marker.x);
		bec.sizeZ = marker.z;
		
		if( isContinue )
		{
			bec.openBox = true;
		}

		WorkerBotSystem wbs = WorkerBotSystem.getInstance();
		
		if( wbs != null )
		{
			wbs.setBuildStructureAll(true, this.gameObject);
		}
	}
	
	private void endBuilding()
	{
		if( buildType == BuildType.STRUCTURE_BUILD )
		{
			StructureMeshControl smc = gameObject.GetComponent<StructureMeshControl>();
			
			if( smc != null )
			{
				smc.setRendererEnabled( true );
			}
		}

		WorkerBotSystem wbs = WorkerBotSystem.getInstance();
		
		if( wbs != null )
		{
			wbs.setBuildStructureAll(false, null);
		}
	}
    
    void OnDestroy()
    {
		if( buildEffect != null )
		{
			UnityEngine.Object.Destroy(buildEffect);
			buildEffect = null;
		}
		
		endBuilding();
		
    }

	// Update is called once per frame
	void Update () {
		
		if( buildable == null ){
			buildable = gameObject.GetComponent<Buildable>();
		}
        
		if( buildable != null ){
			// Re-read every frame, because the Buildable's Timable becomes null once it is
			// destroyed.
			timable = buildable.timable;
		}
		
		if( timable != null )
		{
			if( buildable.isBuilding )
			{
				if( isBusy == false )
				{
                    // A structure whose level is 1 while building counts as a new build (mesh
                    // hidden); any other level counts as an upgrade.
                    if( buildable.currentLevel == 1 ){
                        buildType = BuildType.STRUCTURE_BUILD;
						currentLevel = buildable.currentLevel;
                    }else{
                        buildType = BuildType.STRUCTURE_UPGRADE;
						currentLevel = buildable.currentLevel;
                    }
					
					if( isTutorial )
					{
						isContinue = false;
					}
					
					playEffect();
					
					isBusy = true;
					isContinue = false;
				}
			}
		}else{
			isContinue = false;
			if( isBusy == true )
			{
				isBusy = false;
				
				// The level is compared with the one stored at the start to choose between
				// complete(false) and complete(true).
				if( currentLevel == buildable.currentLevel )
				{
					if( buildEffect != null )
					{
						BuildEffectControl bec = buildEffect.GetComponent<BuildEffectControl>();
						bec.complete(false);
						
						UnityEngine.Object.Destroy(buildEffect, 2.0f);
						
						buildEffect = null;
					}
					
					endBuilding();
				}else{
					if( buildEffect != null )
					{
						BuildEffectControl bec = buildEffect.GetComponent<BuildEffectControl>();
						bec.complete(true);
						
						UnityEngine.Object.Destroy(buildEffect, 2.0f);
						
						buildEffect = null;
					}
					
					endBuilding();
				}
			}
		}
	}
}
