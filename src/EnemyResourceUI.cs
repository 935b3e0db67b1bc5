/*
 * Fills the battle-screen panel that shows what can be won from the current enemy: its name and
 * level, three stealable resources with bonus amounts, trophies, intel and the quartz drop range.
 * Start stores the shared data system and calls updateStealableUI. It then resolves the name and
 * level labels by scene lookup. updateStealableUI finds unassigned labels by their full hierarchy
 * paths, reads the first Enemy record, writes the values, records them during the scouting phase,
 * and resizes or hides the intel block. All of this work is skipped unless the scene is a battle
 * that is not a tutorial.
 */
using UnityEngine;

public class EnemyResourceUI : MonoBehaviour
{
    public UILabel labelEnemyName;
    public UILabel labelEnemyLevel;

    public DataSystem dataSystem;

    public UILabel stealableLabelResource1;
    public UILabel stealableLabelResource2;
    public UILabel stealableLabelResource3;
    public UILabel stealableLabeltrophies;
    public UILabel stealableLabelintel;
    public UILabel stealableLabelResource1Bonus;
    public UILabel stealableLabelResource2Bonus;
    public UILabel stealableLabelResource3Bonus;
    public UISprite getQuartzMinSprite;
    public UISprite getQuartzMaxSprite;

    void Start()
    {
        // Cached before the battle check, so the field is set in every scene; updateStealableUI
        // reads SceneSystem.DATA directly rather than this field.
        dataSystem = SceneSystem.DATA;
        if (SceneSystem.isBattle && !SceneSystem.isTutorial)
        {
            updateStealableUI();
            // The record fetched with index 1 supplies the name and level text written below.
            PlayerInfoData enemyInfoData = dataSystem.getPlayerInfoData(1);
            // Lookup by object name happens only when no label is assigned, and the name text is
            // written only on that path.
            if (labelEnemyName == null)
            {
                GameObject enemyNameLabelObject = GameObject.Find("Label (enemyName)");
                if (enemyNameLabelObject != null)
                {
                    labelEnemyName = enemyNameLabelObject.GetComponent<UILabel>();
                    labelEnemyName.text = enemyInfoData.name;
                }
            }

            if (labelEnemyLevel == null)
            {
                GameObject enemyLevelLabelObject = GameObject.Find("Label (enemyLevel)");
                if (enemyLevelLabelObject != null)
                {
                    labelEnemyLevel = enemyLevelLabelObject.GetComponent<UILabel>();
                    labelEnemyLevel.text = enemyInfoData.level.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Public so it can be called again to refresh the values; the label lookup below runs only
    /// while the three resource labels are all unassigned.
    /// </summary>
    public void updateStealableUI()
    {
        if (SceneSystem.isBattle && !SceneSystem.isTutorial)
        {
            // Only the three resource labels are tested; if all are null, every label and both
            // quartz sprites are looked up together by absolute path under Panel
            // (enemyResourceUI).
            if (stealableLabelResource1 == null && stealableLabelResource2 == null && stealableLabelResource3 == null)
            {
                stealableLabelResource1 = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot/GameObject (resource01)/Label (resource01)").GetComponent<UILabel>();
                stealableLabelResource2 = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot/GameObject (resource02)/Label (resource02)").GetComponent<UILabel>();
                stealableLabelResource3 = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot/GameObject (resource03)/Label (resource03)").GetComponent<UILabel>();
                stealableLabeltrophies = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot/GameObject (trophiys)/Label (trophiys)").GetComponent<UILabel>();
                stealableLabelintel = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/GameObject (intel)/Label (intel)").GetComponent<UILabel>();
                stealableLabelResource1Bonus = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot/GameObject (resource01)/Label (resource01Bonus)").GetComponent<UILabel>();
                stealableLabelResource2Bonus = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot/GameObject (resource02)/Label (resource02Bonus)").GetComponent<UILabel>();
                stealableLabelResource3Bonus = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot/GameObject (resource03)/Label (resource03Bonus)").GetComponent<UILabel>();
                getQuartzMinSprite = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/GameObject (quartz)/Sprite (iconLeft)").GetComponent<UISprite>();
                getQuartzMaxSprite = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/GameObject (quartz)/Sprite (iconRight)").GetComponent<UISprite>();
            }

            // Resource amounts are stored as strings in the first Enemy record and parsed with
            // int.Parse, which throws on a non-numeric string; trophies and intel are read with
            // AsInt.
            int r1 = int.Parse((string)SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["stealableResource1"]);
            int r2 = int.Parse((string)SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["stealableResource2"]);
            int r3 = int.Parse((string)SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["stealableResource3"]);
            int t = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["winTrophies"].AsInt;
            int intel = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["winIntel"].AsInt;

            // power is a multiplier from the element board's BattleRewardUp effect; each bonus
            // below is the resource amount times power, rounded up.
            var power = SceneSystem.DATA.elementSystem.elementBoard.getElementPower(ElementType.BattleRewardUp);

            stealableLabelResource1.text = "" + r1;
            stealableLabelResource2.text = "" + r2;
            stealableLabelResource3.text = "" + r3;
            stealableLabeltrophies.text = "" + t;
            stealableLabelintel.text = "" + intel;

            // Example: r1 = 1000 and power = 0.15 gives CeilToInt(150) = 150, shown as "+150";
            // with power 0 the product is 0 and the bonus label is cleared instead of showing
            // "+0".
            if (Mathf.CeilToInt(r1 * power) > 0)
            {
                stealableLabelResource1Bonus.text = "+" + Mathf.CeilToInt(r1 * power);
            }
            else
            {
                stealableLabelResource1Bonus.text = string.Empty;
            }
            if (Mathf.CeilToInt(r2 * power) > 0)
            {
                stealableLabelResource2Bonus.text = "+" + Mathf.CeilToInt(r2 * power);
            }
            else
            {
                stealableLabelResource2Bonus.text = string.Empty;
            }
            if (Mathf.CeilToInt(r3 * power) > 0)
            {
                stealableLabelResource3Bonus.text = "+" + Mathf.CeilToInt(r3 * power);
            }
            else
            {
                stealableLabelResource3Bonus.text = string.Empty;
            }

            // The minimum and maximum quartz drop values are appended to a fixed sprite-name
            // prefix to pick each icon.
            getQuartzMinSprite.spriteName = string.Format("Common_Icon_Quartz_w_{0}", SceneSystem.DATA.elementSystem.battleDropQuartzMin);
            getQuartzMaxSprite.spriteName = string.Format("Common_Icon_Quartz_w_{0}", SceneSystem.DATA.elementSystem.battleDropQuartzMax);


            // Only during the scouting phase are the three resource values and trophies passed to
            // saveScannedStarRewardStats; intel is not included.
            if (SceneSystem.PHASE == SceneSystem.PHASE_SCOUT_ENEMY)
            {
                //敵情報をここで保存しておく。（C#側に保存）
                SceneSystem.DATA.saveScannedStarRewardStats(r1, r2, r3, t);
            }

            // Outside an alliance, or with no intel reward, the intel row is hidden, the frame
            // shrinks to size 1 and the quartz row moves up to position 1 (y = -159) to fill the
            // gap; otherwise the frame uses size 2.
            if (!UIAllianceSystem.checkIsInAlliance() || intel <= 0)
            {
                setIntelUISize(1);
                disableIntelUI();
                GameObject intelObj = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/GameObject (quartz)");
                intelObj.transform.localPosition = getIntelUIPosition(1);
            }
            else
            {
                setIntelUISize(2);
            }
        }

    }
    /// <summary>
    /// Maps a layout index to the quartz row's local position: 1 gives y = -159, 2 gives y = -190,
    /// and any other index gives the origin.
    /// </summary>
    private Vector3 getIntelUIPosition(int index)
    {
        switch (index)
        {
            case 1:
                return new Vector3(30, -159, 0);
            case 2:
                return new Vector3(30, -190, 0);
        }
        return Vector3.zero;
    }

    private void setIntelUISize(int size)
    {
        UISprite lineVSprite = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/LineV").GetComponent<UISprite>();
        UISprite baseSprite = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/Base").GetComponent<UISprite>();
        UISprite lineHSprite = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/LineH").GetComponent<UISprite>();

        switch (size)
        {
            case 1:
                lineVSprite.width = 42;
                baseSprite.height = 40;
                lineHSprite.transform.localPosition = new Vector3(7, -176, 0);
                break;
            case 2:
                lineVSprite.width = 76;
                baseSprite.height = 75;
                lineHSprite.transform.localPosition = new Vector3(7, -211, 0);
                break;
        }
    }

    /// <summary>
    /// Each block is looked up separately and skipped if absent; a second call finds nothing, since
    /// GameObject.Find does not return inactive objects.
    /// </summary>
    public void disableResourceUI()
    {
        GameObject resourceRootObject = GameObject.Find("Panel (enemyResourceUI)/ResourceRoot");
        if (resourceRootObject != null)
        {
            resourceRootObject.SetActive(false);
        }
        resourceRootObject = GameObject.Find("Panel (enemyResourceUI)/IntelRoot");
        if (resourceRootObject != null)
        {
            resourceRootObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides only the intel row; the quartz row under IntelRoot stays visible.
    /// </summary>
    public void disableIntelUI()
    {
        GameObject intelRootObject = GameObject.Find("Panel (enemyResourceUI)/IntelRoot/GameObject (intel)");
        if (intelRootObject != null)
        {
            intelRootObject.SetActive(false);
        }        
    }
}
