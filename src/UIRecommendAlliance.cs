/*
 * Presents one recommended alliance, held in slot 0x13 of the shared data list, and handles the
 * player's answer. open fills the labels from that slot and pushes a blocking UI entry. Each way
 * out (more, join or close) clears the slot, pops the entry and destroys the panel. close also
 * stores a date from a span in settings, chosen by a close counter kept in encrypted player prefs.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class UIRecommendAlliance : MonoBehaviour
{
    /// <summary>
    /// These pref keys are shared by close and resetPref: the close counter and the date that close
    /// computes.
    /// </summary>
    public static string PREF_KEY_COUNT = "recommendCloseCount";
    public static string PREF_KEY_DATE = "recommendAddSpanDate";

    public void buttonClickHandler()
    {
        GameObject gameObject = UIButton.current.gameObject;
        switch (gameObject.name)
        {
            case "Button (more)":
                // An empty search ID is passed instead of this alliance's ID.
                UIAllianceSystem.searchAllianceID = string.Empty;
                SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)");
                SceneSystem.DATA.dataList[0x13] = null;
                UISystem.popBlockingUI();
                UnityEngine.Object.Destroy(base.gameObject);
                break;

            case "Button (join)":
                // The ID is read here, before the slot is cleared below.
                SceneSystem.DATA.joinAlliance(SceneSystem.DATA.dataList[0x13]["_id"].ToString(), true);
                SceneSystem.DATA.dataList[0x13] = null;
                UISystem.popBlockingUI();
                UnityEngine.Object.Destroy(base.gameObject);
                break;
        }
    }

    public void close()
    {
        int num = EncryptedPlayerPrefs.GetInt(PREF_KEY_COUNT, 0);
        JSONNode node = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["recommendSpan"];
        // The counter picks the span index and is clamped to the last entry. With spans [60, 300],
        // closes 0, 1 and later give 60, 300 and 300 seconds.
        if (node.Count <= num)
        {
            num = node.Count - 1;
        }
        int num2 = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["alliance"]["recommendSpan"][num].AsInt;
        // The span is in seconds, added to the current UTC time and stored as a round-trip "o"
        // string.
        EncryptedPlayerPrefs.SetString(PREF_KEY_DATE, TimeSystem.UtcNow.Add(new TimeSpan(0, 0, 0, num2)).ToString("o"));
        // The counter is read again and incremented, so each close moves on to the next span until
        // the last.
        EncryptedPlayerPrefs.SetInt(PREF_KEY_COUNT, EncryptedPlayerPrefs.GetInt(PREF_KEY_COUNT, 0) + 1);
        EncryptedPlayerPrefs.Save();
        SceneSystem.DATA.dataList[0x13] = null;
        UISystem.popBlockingUI();
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public static void open()
    {
        Transform transform = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (recommendAlliance)", AssetSystem.LoadAssetMode.RESOURCES);
        Transform transform2 = UnityEngine.Object.Instantiate<Transform>(transform);
        transform2.parent = UISystem.instance.transform;
        transform2.localScale = Vector3.one;
        transform2.localPosition = Vector3.zero;
        UIRecommendAlliance component = transform2.GetComponent<UIRecommendAlliance>();
        UISystem.pushBlockingUI();
        component.transform.FindChild("GameObject (alliance)/Label (allianceName)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[0x13]["name"].ToString();
        component.transform.FindChild("GameObject (alliance)/Label (allianceMemberCount)").GetComponent<UILabel>().text = SceneSystem.DATA.dataList[0x13]["memberCount"].ToString() + " / " + SceneSystem.DATA.dataList[0x13]["maxMember"].ToString();
        // Play style and language are read as strings and parsed as integers. int.Parse throws if
        // they are not numeric text.
        component.transform.FindChild("GameObject (alliance)/Label (alliancePlayStyle)").GetComponent<UILabel>().text = UIAllianceSystem.getPlayStyleString(int.Parse((string) SceneSystem.DATA.dataList[0x13]["playStyle"]));
        component.transform.FindChild("GameObject (alliance)/Label (allianceLanguage)").GetComponent<UILabel>().text = UIAllianceSystem.getLanguageString(int.Parse((string) SceneSystem.DATA.dataList[0x13]["language"]));
        // The caution label is visible only when checkIsInAlliance reports that the player is
        // already in an alliance.
        if (UIAllianceSystem.checkIsInAlliance())
        {
            component.transform.FindChild("GameObject (alliance)/Label (caution)").gameObject.SetActive(true);
        }
        else
        {
            component.transform.FindChild("GameObject (alliance)/Label (caution)").gameObject.SetActive(false);
        }
    }

    public static void resetPref()
    {
        // Stores a fixed past timestamp and a zero count, so the next close starts again from the
        // first span.
        EncryptedPlayerPrefs.SetString(PREF_KEY_DATE, "1970-01-01 00:00:00");
        EncryptedPlayerPrefs.SetInt(PREF_KEY_COUNT, 0);
        EncryptedPlayerPrefs.Save();
    }
}
