/*
 * Represents a cloud over one galaxy-map area. On Start it reads the area's removal cost from
 * settings data and spawns a cost panel under the 3D UI container that follows this object. The
 * cost label is tinted by comparing the player's resource1 against the cost. The panel's active
 * state follows this component's enable and disable, and the panel is destroyed with it.
 */
using UnityEngine;

public class GalaxyMapCloud : MonoBehaviour
{
    public const int PHASE_ALL_DISPLAYED = 0;
    public const int PHASE_ICON_DISPLAYED = 1;
    public const int PHASE_NONE_DISPLAYED = 2;

    public int areaIndex;
    public int starCount;
    public bool unlocked;
    public int cost;
    public GameObject displayObject;
    private float time;
    private UILabel costLabel;
    private UILabel scanTitleLabel;
    private UISprite resourceIcon;

    void Start ()
    {
        // areaIndex must be set before Start, because its string form is the key into
        // galaxyMapLayout.
        cost = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["galaxyMapLayout"][areaIndex.ToString()]["cost"].AsInt;

        Object prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/ui/Panel (mapCloudRemovalCost)",
            typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

        displayObject = Instantiate(prefab as GameObject);
        // Local position and scale are reset after reparenting; the panel's on-screen placement
        // comes from its WorldObjectTrackable.
        displayObject.transform.parent = UISystem.instance.galaxyMap3DUIContainer.transform;
        displayObject.transform.localPosition = Vector3.zero;
        displayObject.transform.localScale = Vector3.one;
        displayObject.name = "GameObject (removalCost)";
        //布告牌 追踪对象
        displayObject.GetComponent<WorldObjectTrackable>().target = (this.gameObject.transform);
        resourceIcon = displayObject.transform.FindChild<UISprite>("Sprite (resource1)");
        costLabel = displayObject.transform.FindChild<UILabel>("Label (cost)");
        scanTitleLabel = displayObject.transform.FindChild<UILabel>("Label (scanTitle)");

        costLabel.text = "" + cost;
        // The comparison runs once, at Start. For example, with a cost of 500 and 300 of
        // resource1, the label turns red.
        if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["resource1"].AsInt < cost) {
            costLabel.color = Color.red;
        }
        else {
            costLabel.color = Color.white;
        }

        // Locked clouds hide the icon, cost and scan title, but the panel itself stays active.
        if (unlocked == false) {
            resourceIcon.enabled = false;
            costLabel.enabled = false;
            scanTitleLabel.enabled = false;
        }
    }

    void Update ()
    {
        time += Time.deltaTime;
        if (time > 0.2F) {
            time = 0;
        }
    }

    void OnEnable()
    {
        // OnEnable can run before Start has created the panel, hence the null guard.
        if (displayObject == null) {
            return;
        }
        displayObject.SetActive(true);       
    }

    void OnDisable()
    {
        if (displayObject == null) {
            return;
        }
        displayObject.SetActive(false);
    }

    void OnDestroy () {
        Destroy(displayObject);
    }

}
