/*
 * Spawns and tracks the worker bots for the station this component sits on, once the level layout
 * exists. Start runs a coroutine that waits for LayoutSystem, collects the non-capital
 * "Structures" objects and the energy pauls under the station base, finds or creates a shared
 * container under the world, then creates the bots and, at home outside the tutorial, 40 bus
 * traffic objects. Created bots go into a list that Update prunes and that refreshPathAll and
 * setBuildStructureAll walk. Other code reaches the component through the static instance, which
 * is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorkerBotSystem : MonoBehaviour
{
	
	private GameObject workerContainer;
	
	public List<GameObject> structures = new List<GameObject>();
	public List<GameObject> energyPauls = new List<GameObject>();
	private List<GameObject> workerBots = new List<GameObject>();
	
	/// <summary>
	/// Holds the most recently awoken instance, so getInstance returns null before Awake or after
	/// OnDestroy.
	/// </summary>
	private static WorkerBotSystem instance = null;
	public static WorkerBotSystem getInstance()
	{
		return instance;
	}
	
	private void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	private void Start()
	{
		StartCoroutine(waitStart());
	}
	
	private IEnumerator waitStart()
	{
		// Polls once per frame, so the structure search and bot creation run only after the layout
		// has been built.
		while(LayoutSystem.instance.isCreatedLayout == false)
		yield return null;
		
		//構造物探索
		GameObject[] structureArray = GameObject.FindGameObjectsWithTag("Structures");
		for(int i = 0; i < structureArray.Length; i++)
		{
			// Every object tagged "Structures" must carry a Status component; capital structures
			// are left out of the list.
			if(structureArray[i].GetComponent<Status>().idType == Status.ID_TYPE_CAPITAL)
			continue;
			
			structures.Add(structureArray[i]);
		}
		
		GameObject stationBase = GameObject.Find("GameObject (environmentHome)/StationBase/paul");
		if(stationBase != null)
		{
			for (var i = 0; i < stationBase.transform.childCount; i++)
			{
				Transform paulTransform = stationBase.transform.GetChild(i);
				energyPauls.Add(paulTransform.gameObject);
			}
		}
		
		workerContainer = GameObject.Find("GameObject (workerContainer)");
		// The container is found by name and created only if none exists, so all bots and buses
		// share one parent under the world.
		if(workerContainer == null)
		{
			workerContainer = new GameObject();
			workerContainer.transform.parent = SceneSystem.WORLD.transform;
			workerContainer.transform.localPosition = Vector3.zero;
			workerContainer.transform.localScale = Vector3.one;
			workerContainer.name = "GameObject (workerContainer)";
		}
		
		int workerAmount = 3;
		for(int i = 0; i < workerAmount; i++)
		{
			addWorkerBot(0);
		}
		
		int unWorkerAmount = 0;
		// Level 8 or more gives 3 mode-1 bots, 4 to 7 gives 2, 2 to 3 gives 1, below 2 gives none;
		// for example, level 5 gives 2.
		int scLevel = SceneSystem.DATA.getStarCommandLevel(0);
		if(scLevel >= 8)
		{
			unWorkerAmount = 3;
		}
		else if(scLevel >= 4)
		{
			unWorkerAmount = 2;
		}
		else if(scLevel >= 2)
		{
			unWorkerAmount = 1;
		}
		else
		{
			unWorkerAmount = 0;
		}
		
		for(int i = 0; i < unWorkerAmount; i++)
		{
			addWorkerBot(1);
		}
		
		//バス
		if(SceneSystem.isHome == true && SceneSystem.isTutorial == false)
		{
			// These bus objects are not added to workerBots, so Update, the two ...All methods and
			// OnDestroy never touch them.
			for(int i = 0; i < 40; i++)
			{
				Object prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/misc/GameObject (busPlayerTraffic)", AssetSystem.LoadAssetMode.RESOURCES);
				GameObject workerBot = (GameObject)GameObject.Instantiate(prefab);
				workerBot.transform.parent = workerContainer.transform;
				workerBot.transform.localScale = Vector3.one;
				workerBot.name = "GameObject (busTraffic)";
			}
		}
	}
	
	// Update is called once per frame
	private void Update()
	{
		//ワーカー
		for(int a = 0; a < workerBots.Count; a++)
		{
			// Destroyed Unity objects compare equal to null, so bots destroyed elsewhere are
			// dropped here from the list.
			if(workerBots[a] == null)
			{
				workerBots.Remove(workerBots[a]);
				continue;
			}
		}
	}
	
	private void OnDestroy()
	{
		//ワーカー
		for(int a = 0; a < workerBots.Count; a++)
		{
			GameObject.Destroy(workerBots[a]);
		}
		
		instance = null;
	}
	
	private void addWorkerBot(int mode)
	{
		Object prefab = null;
		// Alliance picks the player or enemy prefab; modes 2 and 3 load a bus prefab, any other
		// mode a worker bot prefab.
		if(this.GetComponent<Status>().alliance == Status.TYPE_PLAYER)
		{
			if(mode == 2 || mode == 3)
			{
				prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/misc/GameObject (busPlayer)", AssetSystem.LoadAssetMode.RESOURCES);
			}
			else
			{
				prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/misc/GameObject (workerBotPlayer)", AssetSystem.LoadAssetMode.RESOURCES);
			}
		}
		else
		{
			if(mode == 2 || mode == 3)
			{
				prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/misc/GameObject (busEnemy)", AssetSystem.LoadAssetMode.RESOURCES);
			}
			else
			{
				prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/misc/GameObject (workerBotEnemy)", AssetSystem.LoadAssetMode.RESOURCES);
			}
		}
		
		GameObject workerBotInstance = (GameObject)GameObject.Instantiate(prefab);
		workerBotInstance.transform.parent = workerContainer.transform;
		workerBotInstance.transform.localPosition = Vector3.zero;
		workerBotInstance.transform.localScale = Vector3.one;
		workerBotInstance.name = "GameObject (workerBot)";
		workerBots.Add(workerBotInstance);
		
		// WorkerBot is added after instantiation, and then given this station and the mode.
		WorkerBot script = workerBotInstance.AddComponent<WorkerBot>();
		script.workStation = this.gameObject;
		script.mode = mode;
	}
	
	public void refreshPathAll()
	{
		for(int a = 0; a < workerBots.Count; a++)
		{
			if(workerBots[a] == null)
			continue;
			
			// Makes each live bot search its path again; each listed bot must have a WorkerBot
			// with a pathFinder.
			workerBots[a].GetComponent<WorkerBot>().pathFinder.searchPath(true);
		}
	}
	
	/// <summary>
	/// Passes isStart and the optional target to every live bot that has a WorkerBot component,
	/// skipping destroyed ones.
	/// </summary>
	public void setBuildStructureAll(bool isStart, GameObject target = null)
	{
		for(int a = 0; a < workerBots.Count; a++)
		{
			if(workerBots[a] == null)
			continue;
			
			WorkerBot script = workerBots[a].GetComponent<WorkerBot>();
			if(script != null)
			{
				script.setBuildStructure(isStart, target);
			}
		}
	}
}
