/*
 * Shows a panel with a receive tab and an info tab. open instantiates the prefab under the UI
 * root, pushes a blocking UI and starts getData. getData requests the data, waits each frame until
 * the request reports as sent, then fills a table with one cloned row per aliment entry in the
 * player data. openTutorial builds the same panel with only the info tab and without its two
 * buttons, and fetches no data. close then advances the tutorial phase instead of popping the
 * blocking UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class UIAliment : MonoBehaviour
{
    /// <summary>
    /// These values are the GameObject names of the tab buttons, matched in buttonClickHandler and
    /// switchTab.
    /// </summary>
    private const string RECIEVE_TAB_NAME = "Button (receiveTab)";
    private const string INFO_TAB_NAME = "Button (infoTab)";

    [SerializeField]
    private UIButton[] tabs = null;
    [SerializeField]
    private GameObject spinObject = null;
    [SerializeField]
    private GameObject receiveRoot = null;
    [SerializeField]
    private GameObject infoRoot = null;
    [SerializeField]
    private UITable table = null;
    [SerializeField]
    private Transform cloneItem = null;
    [SerializeField]
    private GameObject noResult = null;

    private int selectTabIndex = 0;
    private bool tutorial = false;

    private static Dictionary<string,int> afi = null;

    public static void open()
    {
        Transform prefab = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (aliment)", AssetSystem.LoadAssetMode.RESOURCES);
        Transform clone = Instantiate(prefab) as Transform;
        clone.parent = UISystem.instance.transform;
        clone.localScale = Vector3.one;
        clone.localPosition = Vector3.zero;

        UIAliment aliment = clone.GetComponent<UIAliment>();
        // close pops this blocking UI only when tutorial is false, and openTutorial never pushes
        // one.
        UISystem.pushBlockingUI();
        aliment.StartCoroutine(aliment.getData());
    }

    public static void openTutorial()
    {
        Transform prefab = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (aliment)", AssetSystem.LoadAssetMode.RESOURCES);
        Transform clone = Instantiate(prefab) as Transform;
        clone.parent = UISystem.instance.transform;
        clone.localScale = Vector3.one;
        clone.localPosition = Vector3.zero;

        UIAliment aliment = clone.GetComponent<UIAliment>();
        aliment.tutorial = true;

        // Tutorial mode shows only the info tab, hides the detail and subscription buttons, and
        // never starts getData.
        aliment.switchTab(INFO_TAB_NAME);
        aliment.receiveRoot.SetActive(false);
        aliment.infoRoot.SetActive(true);
        aliment.infoRoot.transform.Find("Button (detail)").gameObject.SetActive(false);
        aliment.infoRoot.transform.Find("Button (subscription)").gameObject.SetActive(false);
        foreach (var tab in aliment.tabs) {
            if (tab.name != INFO_TAB_NAME) {
                tab.gameObject.SetActive(false);
            }
        }
    }

    public void close()
    {
        // Tutorial panels advance the tutorial instead of popping the blocking UI, matching how
        // each was opened.
        if (tutorial) {
            AdvancedTutorialSystem.incrementPhase();
        } else {
            UISystem.popBlockingUI();
        }
        Destroy(this.gameObject);
    }

    public void buttonClickHandler()
    {
        GameObject button = UIButton.current.gameObject;
        switch (button.name) {
            case "Button (detail)":
                // Opens the external help page for this feature.
                Application.OpenURL("http://help.example/help.html#title_04_05");
                break;

            case "Button (subscription)":
                // Replaces this panel with the alliance panel.
                Destroy(this.gameObject);
                SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)");
                break;

            case RECIEVE_TAB_NAME:
                this.switchTab(RECIEVE_TAB_NAME);
                receiveRoot.SetActive(true);
                infoRoot.SetActive(false);
                break;

            case INFO_TAB_NAME:
                this.switchTab(INFO_TAB_NAME);
                receiveRoot.SetActive(false);
                infoRoot.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Highlights the tab whose GameObject name matches and stores its position in tabs as
    /// selectTabIndex. All other tabs get the off sprite and a hidden arrow. If no name matches,
    /// selectTabIndex keeps its old value.
    /// </summary>
    private void switchTab(string tabName)
    {
        int index = 0;
        foreach (var button in this.tabs) {
            if (button.name == tabName) {
                button.transform.Find("Background").GetComponent<UISprite>().spriteName = "Shop_Button_On_Tab";
                button.transform.Find("Sprite (arrow)").gameObject.SetActive(true);
                this.selectTabIndex = index;
            } else {
                button.transform.Find("Background").GetComponent<UISprite>().spriteName = "Shop_Button_Off_Tab";
                button.transform.Find("Sprite (arrow)").gameObject.SetActive(false);
            }

            ++index;
        }
    }

    private IEnumerator getData()
    {
        // Alliance members start on the receive tab with the spinner showing until the data
        // arrives, and the subscription button is hidden. Non-members see the info tab.
        if (UIAllianceSystem.checkIsInAlliance()) {
            infoRoot.transform.FindChild("Button (subscription)").gameObject.SetActive(false);
            this.switchTab(RECIEVE_TAB_NAME);
            spinObject.SetActive(true);
            receiveRoot.SetActive(false);
            infoRoot.SetActive(false);
        } else {
            this.switchTab(INFO_TAB_NAME);
            receiveRoot.SetActive(false);
            infoRoot.SetActive(true);
        }

        // Polls once per frame until the request's sequence id reports as sent, with no timeout.
        int seqID = SceneSystem.DATA.getAliment();
        while (!WebSocketSystem.isSent (seqID)) {
            yield return null;
        }

        // Membership is checked again after the wait, so the spinner is hidden only for members.
        if (UIAllianceSystem.checkIsInAlliance()) {
            spinObject.SetActive(false);
            receiveRoot.SetActive(true);
        }

        JSONNode data = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["aliment"];
        // Rows are built only when the aliment node exists and has a first element. The template
        // is hidden afterwards, even when no row is built.
        if (data != null && data[0] != null) {
            cloneItem.gameObject.SetActive(true);
            for (int i = 0; i < data.Count; ++i) {
                // noResult is hidden as soon as one row exists. With no rows it keeps its prefab
                // state.
                noResult.SetActive(false);
                JSONNode content = data[i];
                Transform column = Instantiate(cloneItem) as Transform;
                column.parent = this.table.transform;
                column.localScale = Vector3.one;
                // Names are padded to three digits, so index 7 gives receiveColumn007.
                column.name = "receiveColumn" + i.ToString("000");
                column.FindChild<UILabel>("Label (playerName)").text = content["playerName"].ToString();
                column.FindChild<UILabel>("Sprite (playerLevel)/Label (level)").text = content["playerLevel"].ToString();
                // Scans the layout for capital-type entries. The icon and level show the last
                // match, or stay as in the template if there is none.
                for(int j = 0; j < content["layout"].Count; j++)
                {
                    if(Status.getIDType(content["layout"][j]["id"].AsInt) == Status.ID_TYPE_CAPITAL)
                    {
                        column.FindChild<UISprite>("Sprite (icon)").spriteName = UISystem.iconFromStatusID(content["layout"][j]["id"].AsInt);
                        column.FindChild<UILabel>("Sprite (icon)/Label (level)").text = "LV." + content["layout"][j]["level"].ToString();
                    }
                }
                // Health is rounded to an integer before scaling, so 73.6 becomes 74, a fill of
                // 0.74 and the text 74/100.
                column.FindChild<UISprite>("GameObject (health)/Sprite (healthBar)").fillAmount = (int)Mathf.Round(content["capitalHealth"].AsFloat) / 100f;
                column.FindChild<UILabel>("GameObject (health)/Label (health)").text = (int)Mathf.Round(content["capitalHealth"].AsFloat) + "/100";
                // limitDate is parsed and converted to UTC for the countdown, and DateTime.Parse
                // throws on an unparsable string.
                column.FindChild("Sprite (withdrawal)/Label (time)").gameObject.GetComponent<UISosTimable>().date = DateTime.Parse(content["limitDate"]).ToUniversalTime();

                var spriteBg = column.FindChild("Sprite (bg)").GetComponent<UISprite>();
                // Even and odd rows get two different background colors.
                if (i % 2 == 0) {
                    spriteBg.color = ColorExtends.SetFromHexString("0E2737");
                } else {
                    spriteBg.color = ColorExtends.SetFromHexString("0D131C");
                }
            }
        }
        cloneItem.gameObject.SetActive(false);

        // The table repositions the new rows before the collider is added to it.
        table.Reposition();
        NGUITools.AddWidgetCollider(this.table.gameObject);
    }
}
