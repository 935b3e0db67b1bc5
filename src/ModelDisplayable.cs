/*
 * Shows one structure model, or three for drones, on a Display layer seen by a camera of its own.
 * Start creates the camera and tilts this object; setDisplayable then stores an id and a level and
 * instantiates the prefab named by getPrefabName as children, placed by getModelPosition. Models
 * and camera are tracked so OnDestroy can remove them, and enabling or disabling this component
 * shows or hides the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelDisplayable : MonoBehaviour
{
    /// <summary>
    /// getModelPosition only has distinct offsets for indices 0 to 2, which matches this count.
    /// </summary>
    private const int DRONE_INSTANTIATE_COUNT = 3;

	public const float rotationRate = 800f;

	public bool isEnable = true;
	public bool onDragMode = false;
    public float autoRotateSpeed = 30f;
	public float fireCoolTime = 4f;

	/// <summary>
	/// Stays -1 until setDisplayable runs.
	/// </summary>
	private int id = -1;
    private int level;
	/// <summary>
	/// Every copy made by instantiateModel is added here so OnDestroy can remove it.
	/// </summary>
	public List<GameObject> models = new List<GameObject>();
	private GameObject displayCamera;

	void Start()
	{
		// The camera is perspective at z -3.4 and renders only the Display layer; clearing depth
		// alone at depth 1 lets it draw the model over what cameras of lower depth have already
		// drawn.
		displayCamera = new GameObject();
		displayCamera.name = "CameraDisplay";
		displayCamera.transform.position = new Vector3(0f, 0f, -3.4f);

		Camera camera = displayCamera.AddComponent<Camera>();
		camera.clearFlags = CameraClearFlags.Depth;
		camera.cullingMask = LayerMask.GetMask("Display");
		camera.orthographic = false;
		camera.fieldOfView = 40;
		camera.orthographicSize = 1f;
		camera.nearClipPlane = 1f;
		camera.farClipPlane = 10f;
		camera.depth = 1f;

		gameObject.transform.localEulerAngles = new Vector3(25.5f, 121.5f, -23.4f);
	}
	
	void OnDestroy()
	{
		foreach (GameObject model in this.models)
		{
			// The camera is not a child of this object, so it has to be destroyed here along with
			// the models.
			UnityEngine.Object.Destroy(model);
		}

		UnityEngine.Object.Destroy(displayCamera);
	}

	void OnEnable()
	{
		// The null check covers the first enable, which happens before Start has created the
		// camera.
		if (displayCamera != null)
		{
			displayCamera.SetActive(true);
		}
	}
	
	void OnDisable()
	{
		if (displayCamera != null)
        {
            displayCamera.SetActive(false);
        }
	}

	public void setDisplayable(int id, int levelOrClass)
	{
		// Both fields are stored before instantiateModel runs because it reads them; each call
		// adds new models to the list.
		this.id = id;
        this.level = levelOrClass;
		this.instantiateModel();
	}

	private void instantiateModel()
	{
		// Name model.
		string name = getPrefabName(this.id);
		if (name == "GameObject (droneBase1)" || name == "GameObject (droneBase2)" || name == "GameObject (droneBase3)") {
			name = "GameObject (droneBase)";
		}
		// Ids with no prefab mapping are logged, and nothing is created.
		if (name == "none") { // Fail
			Debug.Log("none found " + id);
			return;
		}

        int count = 1;

        // Drone ids get three copies; every other type gets one.
        if (Status.getIDType(id) == Status.ID_TYPE_DRONE)
        {
            count = DRONE_INSTANTIATE_COUNT;
        }
	
        for (int i = 0; i < count; i++)
        {
            // Instantiate.
            GameObject model = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/structures/" + name));
            model.name = "GameObject (model)";
            // Each copy becomes a child placed by its index, e.g. index 1 at (0.5, 1.5, -1), with
            // rotation and scale reset.
            model.transform.parent = this.gameObject.transform;
            model.transform.localPosition = this.getModelPosition(i);
            model.transform.localEulerAngles = Vector3.zero;
            model.transform.localScale = Vector3.one;

            // Models with a StructureMeshControl get their level mesh from the world's
            // StructureMeshLoader, scaled by 2, and are moved to the Display layer through the
            // control.
            StructureMeshLoader loader = SceneSystem.WORLD.GetComponent<StructureMeshLoader>();
            StructureMeshControl control = model.GetComponent<StructureMeshControl>();

            if (control != null)
            {
                control.SetLevel(this.level, 0, loader, 2f);
                control.SetLayer(LayerMask.NameToLayer("Display"));
                control.playAnimation();
            }
            else
            {
                // Otherwise only the root and its direct children are moved to Display, because
                // enumerating a Transform does not go deeper.
                foreach (Transform child in model.transform)
                {
                    child.gameObject.layer = LayerMask.NameToLayer("Display");
                }

                model.layer = LayerMask.NameToLayer("Display");
            }

            this.models.Add(model);
        }
	}

	/// <summary>
	/// Maps a structure id to a prefab name under Resources/Prefabs/structures, e.g. 24 gives
	/// turret4; unmapped ids give "none". Some ids share a prefab: 0, 500 and 501 all give
	/// starCommand, and 19 and 400 both give mine1.
	/// </summary>
	public static string getPrefabName(int id)
	{
		string result = "none";

		switch (id)
		{
		// Star Command
		case 0:
			result = "GameObject (starCommand)";
			break;

		// Capital Ship
		case 100:
			result = "GameObject (capitalShip1)";
			break;

		case 101:
			result = "GameObject (capitalShip2)";
			break;

		case 102:
			result = "GameObject (capitalShip3)";
			break;
		
		case 103:
			result = "GameObject (capitalShip4)";
		break;
		case 104:
			result = "GameObject (capitalShip5)";
			break;

		// Gold Refinery
		case 2:
			result = "GameObject (refineryGold)";
			break;

		// Crystal Refinery
		case 3:
			result = "GameObject (refineryCrystal)";
			break;

		// Gas Refinery
		case 4:
			result = "GameObject (miningResourcePurple)";
			break;

		// Intelligent base
		case 5:
			result = "GameObject (labMilitary)";
			break;

		// Ship Bay
		case 6:
			result = "GameObject (shipBay)";
			break;

		// Turret
		case 7:
			result = "GameObject (turret1)";
			break;

		case 8:
			result = "GameObject (turret2)";
			break;

		case 9:
			result = "GameObject (turret3)";
			break;

		case 24:
			result = "GameObject (turret4)";
			break;

		case 25:
			result = "GameObject (turret5)";
			break;

		case 26:
			result = "GameObject (turret6)";
			break;

		case 53:
			result = "GameObject (turret7)";
			break;

		// Drone
		case 10:
			result = "GameObject (drone1)";
			break;

		case 11:
			result = "GameObject (drone2)";
			break;

		case 12:
			result = "GameObject (drone3)";
			break;

		case 22:
			result = "GameObject (drone4)";
			break;

		case 23:
			result = "GameObject (drone5)";
			break;

        case 52:
            result = "GameObject (drone6)";
            break;

        case 55:
            result = "GameObject (drone7)";
            break;

        case 56:
            result = "GameObject (drone8)";
            break;

        case 57:
            result = "GameObject (drone9)";
            break;

        case 60:
            result = "GameObject (drone10)";
            break;

        case 61:
            result = "GameObject (drone11)";
            break;

        // Drone Base
		case 13:
			result = "GameObject (droneBase)";
			break;

		// 자원 저장소
		case 14:
			result = "GameObject (resourceStorage1)";
			break;

		case 15:
			result = "GameObject (resourceStorage2)";
			break;

		case 16:
			result = "GameObject (resourceStorage3)";
			break;

		// Radar
		case 17:
			result = "GameObject (radar)";
			break;

		case 19:
		case 400:
			result = "GameObject (mine1)";
			break;

		case 20:
		case 401:
			result = "GameObject (mine2)";
			break;

		case 21:
		case 402:
			result = "GameObject (mine3)";
			break;

		// Alliance hall
		case 50:
			result = "GameObject (allianceHall)";
			break;

		// Trigger
		case 200:
			result = "GameObject (neutral1)";
			break;

		case 500:
			result = "GameObject (starCommand)";
			break;

		// 각기 다른 특정 base에 대해 모양 변화
		case 501:
			result = "GameObject (starCommand)";
			break;

		case 502:
			result = "GameObject (taEnergyUnitS)";
			break;

		case 503:
			result = "GameObject (taEnergyUnitM)";
			break;

		case 504:
			result = "GameObject (taEnergyUnitL)";
			break;

        case 58:
		result = "GameObject (barrierTower)";
		break;

        case 700:
            result = "GameObject (elementRefinery)";
            break;

        case 59:
            result = "GameObject (predator)";
            break;
		}

		return result;
	}

	private Vector3 getModelPosition(int index)
	{
		// Index 0 is the origin, 1 and 2 are fixed offsets, and any higher index also returns the
		// origin.
		switch (index)
		{
		case 0:
			return Vector3.zero;

		case 1:
			return new Vector3(0.5f, 1.5f, -1f);

		case 2:
			return new Vector3(-1f, 1.5f, 0.5f);

		default:
			return Vector3.zero;
		}
	}
}
