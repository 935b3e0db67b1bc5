/*
 * Shows a damaged home structure healing back to full health. Awake looks up this structure's
 * saved health percent in the player's damage list. At 20 or below it hides the model and puts a
 * debris prefab in its place. Start adds a HealthSystem set to that health. Update heals each
 * frame, restores the model and removes the debris once health passes 20, and removes this
 * component at 100.
 */
using UnityEngine;
using SimpleJSON;

public class HealthRecoveryEffect : MonoBehaviour
{
	public const string PREFAB_NAME = "Prefabs/structures/Models/Obj_Destroyed02";
	private float time;
	public JSONNode damagedStructures;
	/// <summary>
	/// Percent of maximum health, 0 to 100, taken from the damage entry. It stays 100 when no entry
	/// matches.
	/// </summary>
	public float currentHealth = 100;
	public float recoverSpeed = 1;
	private HealthSystem healthSystem;
	private GameObject destroyedStructure;
	private bool bodyEnable = true;

	void Awake ()
	{
		damagedStructures = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["damages"];
		if (damagedStructures == null)
			return;

		int structureStatusID = (int)gameObject.GetComponent<Status> ().id;
		string structureID = (string)gameObject.GetComponent<Status> ()._id;
		// Structures of mine type keep full health and skip the lookup and debris.
		if (Status.getIDType(structureStatusID) == Status.ID_TYPE_MINE) return;

		// Status id 0 heals at three times the default rate.
		if (structureStatusID == 0) {
			recoverSpeed = 3;
		}

		for (int i = 0; i < damagedStructures.Count; i++) {
			if (damagedStructures [i] ["_id"].ToString () == structureID) {
				currentHealth = damagedStructures [i] ["health"].AsFloat;
				if(currentHealth <= 20){
					bodyEnable = false;
					//2次元対応 描画有無
					if(GetComponent<StructureMeshControl>()){
						GetComponent<StructureMeshControl>().setRendererEnabled(false);
					}
					destroyedStructure = (GameObject)Instantiate (SceneSystem.ASSET.preLoadAsset (PREFAB_NAME, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
					destroyedStructure.transform.parent = SceneSystem.WORLD.transform;
					destroyedStructure.transform.position = gameObject.transform.position;
					destroyedStructure.transform.localScale = Vector3.one;
					// A random rotation about the vertical axis makes debris piles look different
					// from one another.
					destroyedStructure.transform.localEulerAngles = new Vector3 (0, Random.Range(0,360), 0);
					destroyedStructure.name = "GameObject (destroyedStructure)";
				}
				break;
			}
		}
	}

	void Start ()
	{
		healthSystem = gameObject.AddComponent<HealthSystem> ();
		healthSystem.destruct = false;
		float maxHealth = (float)((GameObject)gameObject).GetComponent<Status> ().health;
		healthSystem.setHealth (maxHealth);
		// Converts the saved percent to an absolute value, e.g. 40 percent of a 500 maximum gives
		// 200.
		healthSystem.health = currentHealth * maxHealth / 100;
	}

	void Update ()
	{
		time += Time.deltaTime;
		if (healthSystem.percent >= 100) {
			Destroy (this);
		}

		// Heals by recoverSpeed once per frame, with no deltaTime scaling.
		healthSystem.heal (recoverSpeed);
		if (healthSystem.percent > 20 && bodyEnable == false) {
			bodyEnable = true;
			//2次元対応 描画有無
			if(GetComponent<StructureMeshControl>()){
				GetComponent<StructureMeshControl>().setRendererEnabled(true);
			}
		}

		if (bodyEnable && destroyedStructure != null) {
			Destroy(destroyedStructure);
		}
	}

	void OnDestroy ()
	{
		// Removes the HealthSystem added in Start when this component is destroyed.
		Destroy (healthSystem);
	}
}
