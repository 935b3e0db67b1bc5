/*
 * Shows player and alliance ranking lists in a blocking panel with tabs, starting on the player
 * tab. Each tab click highlights that tab and runs getData, which requests the ranking, waits
 * until the request is sent, then reads the ranking node and its dataCount from the shared ranking
 * data. The list builders clone a template row into a grid for each entry, with alternating
 * stripes, the player's own row tinted, and filler rows from dataCount onward. Alliance rows carry
 * their ID in their object name so their clicks come back to buttonClickHandler, while player rows
 * hand their ID to UIPlayerSubMenuButton.
 */
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;

public class UIRankings : MonoBehaviour
{
    /// <summary>
    /// The type numbers are both the argument to getRanking and the key into the ranking data.
    /// getData builds lists only for 0 and 1.
    /// </summary>
    private const int RANKING_TYPE_ALLIANCES = 0;
    private const int RANKING_TYPE_GLOBAL_PLAYERS = 1;
    private const int RANKING_TYPE_LOCAL_PLAYERS = 2;
    private const int RANKING_TYPE_LEAGUES = 3;
    [SerializeField]
    public UIButton[] tabs;
    [SerializeField]
    private GameObject spinObject;
    [SerializeField]
    private GameObject rankingRoot;
    [SerializeField]
    private UIGrid grid;
    [SerializeField]
    private Transform cloneItem;
    [SerializeField]
    private GameObject allianceRankingRoot;
    [SerializeField]
    private UIGrid allianceGrid;
    [SerializeField]
    private Transform allianceCloneItem;

    private void buttonClickHandler()
    {
        // UIButton.current is the button whose click is being dispatched, so one handler serves
        // both tabs and every alliance row.
        UIButton button = UIButton.current;
        switch (button.name)
        {
            case "Button (tabPlayer)":
                this.displayPlayerRaning();
                break;

            case "Button (tabAlliance)":
                this.displayAllianceRaning();
                break;

            default:
                // Alliance rows are named "VIEW_ALLIANCE" plus the alliance ID, so stripping the
                // prefix leaves the ID for the alliance panel to search.
                if (button.name.Contains("VIEW_ALLIANCE"))
                {
                    UIAllianceSystem.searchAllianceID = button.name.Replace("VIEW_ALLIANCE", string.Empty);
                    SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)");
                    // The rankings panel closes once the alliance panel has been opened, which
                    // pops its blocking entry.
                    this.close();
                }
                break;
        }
    }

    public void close()
    {
        // Balances the pushBlockingUI done in open.
        UISystem.popBlockingUI();
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private IEnumerator getData(int typeNum)
    {
        // The spinner shows and both list roots stay hidden until the response arrives.
        this.spinObject.SetActive(true);
        this.rankingRoot.SetActive(false);
        this.allianceRankingRoot.SetActive(false);
        int seqID = SceneSystem.DATA.getRanking(typeNum);
        // Polls once per frame until isSent returns true for this request's sequence ID.
        while (!WebSocketSystem.isSent(seqID))
        {
            yield return null;
        }
        JSONNode node = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Ranking][typeNum.ToString()]["ranking"];
        int dataCount = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Ranking][typeNum.ToString()]["dataCount"].AsInt;
        this.spinObject.SetActive(false);
        // Any type other than 0 or 1 leaves the spinner off and both roots hidden.
        switch (typeNum)
        {
            case 0:
                this.allianceRankingRoot.SetActive(true);
                this.createAllianceList(node, dataCount);
                break;

            case 1:
                this.rankingRoot.SetActive(true);
                this.createPlayerList(node, dataCount);
                break;
        }
    }

    private void Start()
    {
        foreach (UIButton button in this.tabs)
        {
            // EventDelegate.Set replaces whatever the tab's onClick list held with the shared
            // handler.
            EventDelegate.Set(button.onClick, new EventDelegate.Callback(this.buttonClickHandler));
        }
    }

    private void createAllianceList(JSONNode data, int dataCount)
    {
        // Every sibling of the template not named "GameObject (rankingListItem)" is cleared. It is
        // deactivated first so it vanishes at once, because Destroy completes only at the end of
        // the frame.
        foreach (Transform transform in this.allianceCloneItem.transform.parent.transform)
        {
            if (transform.gameObject.name != "GameObject (rankingListItem)")
            {
                transform.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(transform.gameObject);
            }
        }
        // The template is active while it is cloned so each copy starts active, and it is
        // deactivated again after the loop.
        this.allianceCloneItem.gameObject.SetActive(true);
        // num counts the filler rows inserted so far. Adding it to i keeps the stripes alternating
        // across both real and filler rows.
        int num = 0;
        for (int i = 0; i < data.Count; i++)
        {
            // From index dataCount on, each entry is preceded by a filler row with all its content
            // hidden. The jump icon appears on every filler after the first.
            if (i >= dataCount)
            {
                Transform blankColumn = UnityEngine.Object.Instantiate<Transform>(this.allianceCloneItem);
                blankColumn.parent = this.allianceGrid.transform;
                blankColumn.localScale = Vector3.one;
                blankColumn.name = "blankColumn" + i.ToString("000");
                blankColumn.FindChild("Label (name)").gameObject.SetActive(false);
                blankColumn.FindChild("Label (rank)").gameObject.SetActive(false);
                blankColumn.FindChild("Label (score)").gameObject.SetActive(false);
                blankColumn.FindChild("Sprite (trophyIcon)").gameObject.SetActive(false);
                blankColumn.FindChild("Sprite (flex)").gameObject.SetActive(false);
                blankColumn.FindChild("Sprite (arrow)").gameObject.SetActive(false);
                blankColumn.FindChild("Label (memberCount)").gameObject.SetActive(false);
                // For example, with dataCount 3 and 5 entries: rows 0-2 are plain, then come
                // filler (num 0), row 3, filler with jump icon, and row 4, with parities 1, 0, 1,
                // 0 across those last four.
                if (i > dataCount)
                {
                    blankColumn.FindChild("Sprite (jumpIcon)").gameObject.SetActive(true);
                }
                if (((i + num) % 2) == 1)
                {
                    blankColumn.FindChild("Sprite (column)").gameObject.SetActive(false);
                }
                num++;
            }
            JSONNode node = data[i];
            Transform transform = UnityEngine.Object.Instantiate<Transform>(this.allianceCloneItem);
            transform.parent = this.allianceGrid.transform;
            transform.localScale = Vector3.one;
            transform.name = "allianceRankingColumn" + i.ToString("000");
            // This name replaces the indexed one, so buttonClickHandler recognises alliance rows
            // by the "VIEW_ALLIANCE" prefix.
            transform.name = "VIEW_ALLIANCE" + node["_id"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (name)").text = node["name"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (rank)").text = node["rank"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (score)").text = node["point"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (memberCount)").text = node["memberCount"].ToString() + " / " + node["maxMember"].ToString();
            // Odd parity hides the stripe sprite, which gives alternating row shading.
            if (((i + num) % 2) == 1)
            {
                transform.FindChild("Sprite (column)").gameObject.SetActive(false);
            }
            // The player's own alliance is matched against the player's alliance field. Its row
            // gets a forced, tinted stripe, no arrow and no click handler.
            if (node["_id"].ToString() == SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"].ToString())
            {
                transform.FindChild("Sprite (column)").gameObject.SetActive(true);
                TransformExtends.FindChild<UISprite>(transform, "Sprite (column)").color = new Color(0.196f, 0.423f, 0.427f);
                transform.FindChild("Sprite (arrow)").gameObject.SetActive(false);
            }
            else
            {
                // Only other alliances get the handler, so only their rows open the alliance
                // panel.
                EventDelegate.Set(transform.GetComponent<UIButton>().onClick, new EventDelegate.Callback(this.buttonClickHandler));
            }
            // A flex of 0 hides the icon, a negative value shows the down icon and a positive
            // value shows the up icon.
            int num3 = node["flex"].AsInt;
            UISprite sprite = TransformExtends.FindChild<UISprite>(transform, "Sprite (flex)");
            if (num3 == 0)
            {
                sprite.gameObject.SetActive(false);
            }
            else if (num3 < 0)
            {
                sprite.gameObject.SetActive(true);
                sprite.spriteName = "Ranking_Icon_Down";
            }
            else if (num3 > 0)
            {
                sprite.gameObject.SetActive(true);
                sprite.spriteName = "Ranking_Icon_Up";
            }
        }
        this.allianceCloneItem.gameObject.SetActive(false);
        // Reposition lays out the new children once every clone has been parented to the grid.
        this.allianceGrid.Reposition();
    }

    private void createPlayerList(JSONNode data, int dataCount)
    {
        // Uses the same clearing, filler and stripe scheme as the alliance list, applied to the
        // player grid and template.
        foreach (Transform transform in this.cloneItem.transform.parent.transform)
        {
            if (transform.gameObject.name != "GameObject (rankingListItem)")
            {
                transform.gameObject.SetActive(false);
                UnityEngine.Object.Destroy(transform.gameObject);
            }
        }
        this.cloneItem.gameObject.SetActive(true);
        int num = 0;
        for (int i = 0; i < data.Count; i++)
        {
            if (i >= dataCount)
            {
                Transform blankColumn = UnityEngine.Object.Instantiate<Transform>(this.cloneItem);
                blankColumn.parent = this.grid.transform;
                blankColumn.localScale = Vector3.one;
                blankColumn.name = "blankColumn" + i.ToString("000");
                blankColumn.FindChild("Label (level)").gameObject.SetActive(false);
                blankColumn.FindChild("Label (name)").gameObject.SetActive(false);
                blankColumn.FindChild("Label (rank)").gameObject.SetActive(false);
                blankColumn.FindChild("Label (score)").gameObject.SetActive(false);
                blankColumn.FindChild("Sprite (trophyIcon)").gameObject.SetActive(false);
                blankColumn.FindChild("Label (allianceName)").gameObject.SetActive(false);
                blankColumn.FindChild("Sprite (flex)").gameObject.SetActive(false);
                if (i > dataCount)
                {
                    blankColumn.FindChild("Sprite (jumpIcon)").gameObject.SetActive(true);
                }
                if (((i + num) % 2) == 1)
                {
                    blankColumn.FindChild("Sprite (column)").gameObject.SetActive(false);
                }
                num++;
            }
            JSONNode node = data[i];
            Transform transform = UnityEngine.Object.Instantiate<Transform>(this.cloneItem);
            transform.parent = this.grid.transform;
            transform.localScale = Vector3.one;
            transform.name = "rankingColumn" + i.ToString("000");
            TransformExtends.FindChild<UILabel>(transform, "Label (level)").text = node["level"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (name)").text = node["name"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (rank)").text = node["rank"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (score)").text = node["trophies"].ToString();
            TransformExtends.FindChild<UILabel>(transform, "Label (allianceName)").text = node["allianceName"].ToString();
            if (((i + num) % 2) == 1)
            {
                transform.FindChild("Sprite (column)").gameObject.SetActive(false);
            }
            // The player's own row is matched by ID and tinted, and no target ID is assigned to it
            // here.
            if (node["_id"].ToString() == SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["_id"].ToString())
            {
                transform.FindChild("Sprite (column)").gameObject.SetActive(true);
                TransformExtends.FindChild<UISprite>(transform, "Sprite (column)").color = new Color(0.196f, 0.423f, 0.427f);
            }
            else
            {
                // Other rows pass their player ID to UIPlayerSubMenuButton, whose click opens a
                // sub-menu for that player.
                transform.GetComponent<UIPlayerSubMenuButton>().targetPlayerID = node["_id"].ToString();
            }
            // flex maps to the icon exactly as in the alliance list.
            int num3 = node["flex"].AsInt;
            UISprite sprite = TransformExtends.FindChild<UISprite>(transform, "Sprite (flex)");
            if (num3 == 0)
            {
                sprite.gameObject.SetActive(false);
            }
            else if (num3 < 0)
            {
                sprite.gameObject.SetActive(true);
                sprite.spriteName = "Ranking_Icon_Down";
            }
            else if (num3 > 0)
            {
                sprite.gameObject.SetActive(true);
                sprite.spriteName = "Ranking_Icon_Up";
            }
        }
        this.cloneItem.gameObject.SetActive(false);
        this.grid.Reposition();
    }

    private void displayAllianceRaning()
    {
        this.switchTabDisplay("Button (tabAlliance)");
        // Type 0 requests the alliance ranking, which is built into the alliance root.
        base.StartCoroutine(this.getData(0));
    }

    private void displayPlayerRaning()
    {
        this.switchTabDisplay("Button (tabPlayer)");
        // Type 1 requests the player ranking.
        base.StartCoroutine(this.getData(1));
    }

    public static void open()
    {
        Transform transform = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (ranking)", AssetSystem.LoadAssetMode.RESOURCES);
        Transform transform2 = UnityEngine.Object.Instantiate<Transform>(transform);
        transform2.parent = UISystem.instance.transform;
        // Unit scale and zero local position put the panel at the UI root's origin after
        // reparenting.
        transform2.localScale = Vector3.one;
        transform2.localPosition = Vector3.zero;
        UIRankings component = transform2.GetComponent<UIRankings>();
        UISystem.pushBlockingUI();
        // The player tab is the one shown first.
        component.displayPlayerRaning();
    }

    private void switchTabDisplay(string tabName)
    {
        // The tab whose object name matches gets the "On" background and its arrow. Every other
        // tab gets the "Off" background with its arrow hidden.
        foreach (UIButton button in this.tabs)
        {
            if (button.name == tabName)
            {
                button.transform.Find("Background").GetComponent<UISprite>().spriteName = "Shop_Button_On_Tab";
                button.transform.Find("Sprite (arrow)").gameObject.SetActive(true);
            }
            else
            {
                button.transform.Find("Background").GetComponent<UISprite>().spriteName = "Shop_Button_Off_Tab";
                button.transform.Find("Sprite (arrow)").gameObject.SetActive(false);
            }
        }
    }
}
