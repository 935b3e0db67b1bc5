/*
 * Builds a grid of status rows from string arrays and loads the list prefab only on first use.
 * Each setDisplayItem call destroys the rows from the previous call and clones a template row for
 * each entry, or a spacer template for a null entry. It then fills the icon and labels, hides the
 * templates again and repositions the grid. The icon-name constants are public so callers can use
 * them when building entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIStatusList : MonoBehaviour {
    private const string PREFAB_PATH = "Prefabs/ui/subParts/Panel (statusList)";

    public const string ICON_RESOURCE1 = "Common_Icon_Resource_01";
    public const string ICON_RESOURCE2 = "Common_Icon_Resource_02";
    public const string ICON_RESOURCE3 = "Common_Icon_Resource_03";
    public const string ICON_HEART = "Common_Icon_Status_HP";
    public const string ICON_ATTACK = "Common_Icon_Status_Atk";
    public const string ICON_DEFENCE = "Icon (DEF)";
    public const string ICON_EXP = "Common_Icon_Status_Exp";
    public const string ICON_DRONE_CAPACITY = "Icon (droneCapacity)";
    public const string ICON_ATTACK_FREQUENCY = "Icon(attackFrequency)";
    public const string ICON_ATTACK_RANGE = "Common_Icon_Status_AtkRange";
    public const string ICON_DAMAGE_RANGE = "Icon(damageRange)";
    public const string ICON_DRONE_SIZE = "Icon(droneSize)";
    public const string ICON_TIME = "Common_Icon_Time";
    public const string ICON_ENERGY = "Common_Icon_Status_Energy";
    public const string ICON_SHIP_CAPACITY = "Common_Icon_Status_ShipCapacity";
    public const string ICON_TRAVELING_SPEED = "Common_Icon_Status_TravelingSpeed";
    public const string ICON_DRONES_RELEASED = "Common_Icon_Status_BurstSize";


    UIGrid grid;
    /// <summary>
    /// These are the row template and the spacer template. They stay under the grid, hidden, and
    /// are cloned for each entry.
    /// </summary>
    Transform cloneBase, cloneBaseSpace;
    GameObject itemObjRoot;
    bool isInitialized;

    List<string[]> listItem = new List<string[]>();

    /// <summary>
    /// Only the first call loads and attaches the prefab, so later calls reuse the same grid and
    /// templates.
    /// </summary>
    private void initialize()
	{
		if (!isInitialized)
		{
			GameObject baseObj = SceneSystem.ASSET.preLoadAsset<GameObject>(PREFAB_PATH, AssetSystem.LoadAssetMode.RESOURCES);

			itemObjRoot = NGUITools.AddChild(gameObject, baseObj);
			itemObjRoot.name = "GameObject (statusList)";

			grid = itemObjRoot.GetComponent<UIGrid>();
			cloneBase = grid.transform.FindChild("StatusViewBase");
			cloneBaseSpace = grid.transform.FindChild("Space");
			isInitialized = true;
		}		
	}

    public void setDisplayItem(List<string[]> items)
    {
		initialize();

        listItem = items;

        // The templates are activated so their clones start active, and they are deactivated again
        // after the loop.
        cloneBase.gameObject.SetActive(true);
        cloneBaseSpace.gameObject.SetActive(true);
        // Every child except the two templates is a row from an earlier call. It is deactivated at
        // once because Destroy only takes effect later in the frame.
        foreach (Transform old in cloneBase.parent) {
            if (old != cloneBase && old != cloneBaseSpace)
			{
                old.gameObject.SetActive(false);
                GameObject.Destroy(old.gameObject);
            }
        }

        // Each entry is either null, which gives a spacer, or an array of at least five strings:
        // icon sprite name, text, addText, prefix and detail.
        for (int i = 0; i < listItem.Count; i++)
        {
            if (listItem[i] == null)
            {
                Transform item = Instantiate(cloneBaseSpace) as Transform;
                item.parent = cloneBaseSpace.parent;
                item.ResetLocalRTS();
                // Names are zero-padded indexes, so 7 becomes 00007 and alphabetical order matches
                // list order.
                item.name = i.ToString ("00000");
            }
            else
            {
                Transform item = Instantiate(cloneBase) as Transform;
                item.parent = cloneBase.parent;
                item.localScale = Vector3.one;
                item.name = i.ToString ("00000");
                updateStatusView (item, listItem [i] [0], listItem [i] [1], listItem [i] [2], listItem [i] [3], listItem [i] [4]);
            }
        }

        cloneBase.gameObject.SetActive(false);
        cloneBaseSpace.gameObject.SetActive(false);

        grid.Reposition();
    }

    /// <summary>
    /// An empty sprite name hides the icon and disables the row's collider, so the row takes no
    /// touches and no detail text is stored. Otherwise the detail text goes to the row's
    /// UIStatusViewDetail for its popup.
    /// </summary>
    private void updateStatusView(Transform item, string spriteName, string text, string addText, string prefix, string detail)
    {
        if (string.IsNullOrEmpty(spriteName))
        {
            item.FindChild<UISprite>("Sprite (icon)").gameObject.SetActive(false);
            item.GetComponent<Collider>().enabled = false;
        }
        else
        {
            item.FindChild<UISprite>("Sprite (icon)").spriteName = spriteName;
            item.GetComponent<UIStatusViewDetail>().text = detail;
        }
        item.FindChild<UILabel>("Label (text)").text = text;
        item.FindChild<UILabel>("Label (addText)").text = addText;
        item.FindChild<UILabel>("Label (prefix)").text = prefix;
    }
}
