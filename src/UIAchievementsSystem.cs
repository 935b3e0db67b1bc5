/*
 * Builds and runs the achievements panel by cloning one template row per achievement from the
 * scene's AchievementsSystem state. On wake it finds that component, may call gcConnect, loads the
 * localized titles and descriptions, then calls refresh. refresh runs checkAllAchievements and
 * gcSend before rebuilding the list, so the rows read the state left by that check. Clicks close
 * the panel, claim a reward through SceneSystem.DATA, or open the platform achievements view.
 * seqid is shared between claims: a new claim goes out only after the previous request reports as
 * sent.
 */
using UnityEngine;

public class UIAchievementsSystem : MonoBehaviour
{
    /// <summary>
    /// Template row that buildList clones for each achievement. Its parent is the table that holds
    /// the rows, so it must stay a child of that table. It is hidden again at every exit of
    /// buildList.
    /// </summary>
    public GameObject listItemObject;

    private AchievementsSystem achievementsSystem;
    /// <summary>
    /// Localized text stored by achievement index and filled once in
    /// getLocalizedTitlesAndDescriptions. buildList reads these arrays at the same index as
    /// achievementsData, and they are fixed at 25 entries.
    /// </summary>
    private string[] titles = new string[25];
    private string[] descriptions = new string[25];

    /// <summary>
    /// Sequence id of the last claim request, or -1 when none is tracked. buttonClickHandler sends
    /// a new claim only when this is -1 or WebSocketSystem.isSent reports the id as sent.
    /// </summary>
    private int seqid = -1;

    private void Awake()
    {
        // The same lookup is repeated in refresh, so a component missing at wake time is looked up
        // again later.
        if (achievementsSystem == null) {
            achievementsSystem = SceneSystem.WORLD.GetComponent<AchievementsSystem>();
        }
        if (achievementsSystem != null) {
            // gcConnect runs when the stored gc_login_challenge value is 0, which is also the
            // default when the key is absent. On iPhone it runs regardless of that value.
            if (EncryptedPlayerPrefs.GetInt("gc_login_challenge", 0) == 0
                || Application.platform == RuntimePlatform.IPhonePlayer) {
                achievementsSystem.gcConnect();
            }
        }

        // The strings must be loaded before refresh, because buildList indexes titles and
        // descriptions.
        getLocalizedTitlesAndDescriptions();

        refresh();
    }

    public void buttonClickHandler()
    {
        // Buttons are told apart by GameObject name. buildList renames claim buttons to
        // claimReward plus the achievement index, so the claim and gamecenter checks match on part
        // of the name.
        UIButton button = UIButton.current;
        // Quit selection
        if (button.gameObject.name == "Button (acheivementsClose)") {
            // Destroy does not end this method. Execution goes on to the later name checks, and
            // the close button's name matches neither of them.
            Destroy(this.gameObject);
            UISystem.PHASE = UISystem.PHASE_NONE;
        }

        if (button.gameObject.name.Contains("claimReward")) {
            
            bool canSend = false;
            // Example: if a claim set seqid to 7, later clicks are ignored until isSent(7) is
            // true. That click then resets seqid to -1 and is sent.
            if(seqid != -1)
            {
                if(WebSocketSystem.isSent(seqid))
                {
                    canSend = true;
                    seqid = -1;
                }
            }
            else
            {
                canSend = true;
            }

            if(canSend)
            {
                // Reward effect
                Vector3 rewardFrom = button.transform.position;
                // Starts the effect one unit off the button's position in z.
                rewardFrom.z -= 1;
                // The amount comes from the sibling label that buildList filled, and int.Parse
                // throws if that text is not a plain integer. The cap of 15 applies only to the
                // effect: a reward of 40 plays the effect with 15.
                int collectRewardAmount = int.Parse(button.transform.parent.FindChild("Label (amount)").GetComponent<UILabel>().text);
                if (15 < collectRewardAmount) {
                    collectRewardAmount = 15;
                }
                // Every accepted claim adds a new effect component to the world object.
                DiamondCollectEffect collectEffect = SceneSystem.WORLD.AddComponent<DiamondCollectEffect>();
                collectEffect.setEffect2d(null, rewardFrom, collectRewardAmount);

                // Data clear
                int achievementIndex = int.Parse(button.gameObject.name.Replace("claimReward", string.Empty));
                // Removing the prefix recovers the index, so claimReward4 gives 4. The returned
                // sequence id gates the next claim.
                seqid = SceneSystem.DATA.collectAchievement (achievementIndex);
            }
        }

        // This button works only when the achievements system was found. On Android or iPhone it
        // shows the native achievements view if connected or signed in, and otherwise calls
        // gcConnect. Other platforms do nothing.
        if (achievementsSystem != null) {
            if (button.gameObject.name.Contains("gamecenter")) {
                if (Application.platform == RuntimePlatform.Android) {
                    if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
                    {
                        SA_Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
                    }
                    else
                    {
                        achievementsSystem.gcConnect();
                    }
                }else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    if (GameCenterManager.Player != null) {
                        GameCenterManager.ShowAchievements();
                    } else {
                        achievementsSystem.gcConnect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the rows from AchievementsSystem state. Each achievement's level comes from
    /// playerAchievementsData and is capped at 2 to pick one of three tiers in achievementsData.
    /// Rows waiting for collection get a claim button and lose the progress bar; other rows keep
    /// the bar and lose the button.
    /// </summary>
    private void buildList()
    {
        // The template is activated so its clones start active.
        listItemObject.SetActive(true);

        GameObject tableObject = listItemObject.transform.parent.transform.gameObject;

        // Build achievements list
        float tableWidth = tableObject.transform.localPosition.x;
        // Removes the rows of the previous build and keeps only the template. Destroy takes effect
        // at the end of the frame, so the old rows still exist during this call.
        foreach (Transform child in tableObject.transform)
        {
            if (child.gameObject != listItemObject)
            {
                Destroy(child.gameObject);
            }
        }

        // Without player stats the list stays empty and the template is hidden.
        if (achievementsSystem.playerStats == null) {
            this.listItemObject.SetActive (false);
            return;
        }

        int counter = 0;
        int completedNum = 0;

        int[] sortIndex = new int[achievementsSystem.achievementsData.Count];
        int idx = 0;

        // Two passes give a stable order: first the indices waiting for collection, then the rest,
        // each in their original order. For example, waiting flags 0,1,0,1 give the order 1,3,0,2.
        for (counter=0; counter<achievementsSystem.achievementsData.Count; counter++) {
            if (achievementsSystem.waitingForCollection[counter] != 0) {
                sortIndex[idx++] = counter;
            }
        }

        for (counter=0; counter<achievementsSystem.achievementsData.Count; counter++) {
            if (achievementsSystem.waitingForCollection[counter] == 0) {
                sortIndex[idx++] = counter;
            }
        }

        for (counter=0; counter<achievementsSystem.achievementsData.Count; counter++) {
            int statIndex = sortIndex[counter];

            GameObject cloneObject = Instantiate(listItemObject);

            cloneObject.transform.parent = listItemObject.transform.parent.transform;
            // Rows are placed 320 units apart along x by their sorted position, not by their
            // achievement index.
            cloneObject.transform.localPosition = listItemObject.transform.localPosition + new Vector3(counter*320, 0, 0);
            cloneObject.transform.localScale = Vector3.one;
            cloneObject.name = "GameObject (listItem)";

            // Complete check
            int completedAchievement = achievementsSystem.playerAchievementsData[statIndex].AsInt;
            // A level of 3 or more shows the last tier (index 2). The title number is the tier
            // plus one, so level 0 reads 1 and a finished achievement reads 3.
            if (completedAchievement >= 3) {
                completedAchievement = 2;
            }

            cloneObject.transform.FindChild("Label (title)").GetComponent<UILabel>().text = titles[statIndex] + " " + (completedAchievement+1);
            cloneObject.transform.FindChild("Label (amount)").GetComponent<UILabel>().text = achievementsSystem.achievementsData[statIndex][completedAchievement]["reward"].ToString();
            
            string tmpDesc = string.Empty;
            // The description's <amount> placeholder is replaced by the requirement of the shown
            // tier.
            tmpDesc = descriptions[statIndex].Replace("<amount>", achievementsSystem.achievementsData[statIndex][completedAchievement]["requirement"].ToString());
            UILabel descLabel = cloneObject.transform.FindChild("Label (desc)").GetComponent<UILabel>();
            descLabel.text = string.Empty + tmpDesc;

            // A waitingForCollection value of 0 means nothing to claim. Any other value renames
            // the button to claimReward plus the index, which buttonClickHandler parses back.
            if (achievementsSystem.waitingForCollection[statIndex] == 0) {
                Destroy(cloneObject.transform.FindChild("Button (claimReward)").gameObject);
            } else {
                cloneObject.transform.FindChild("Button (claimReward)").name = "claimReward" + statIndex;
                Destroy(cloneObject.transform.FindChild("GameObject (progressBar)").gameObject);
            }


            int starNum = 0;
            // A value of exactly 1 adds the claimable tier to the lit stars, so level 1 waiting
            // for collection lights 2 stars. The stars light from starIcon1 upward.
            if (achievementsSystem.waitingForCollection[statIndex] == 1) {
                starNum = achievementsSystem.playerAchievementsData[statIndex].AsInt + 1;
            } else {
                starNum = achievementsSystem.playerAchievementsData[statIndex].AsInt;
            }

            for (int starIdx=0; starIdx<starNum; starIdx++) {
                cloneObject.transform.FindChild("Sprite (starIcon" + (starIdx+1) + ")").GetComponent<UISprite>().spriteName
                    = "Achievement_Icon_Star_On";
            }
            // The running total feeds the completed label below.
            completedNum += starNum;

            int progressData = 0;
            // Missing progress counts as 0, and progress is clamped to the requirement. For
            // example, 130 against a requirement of 100 shows 100/100 and a full bar.
            if (achievementsSystem.progression[statIndex] != null) {
                progressData = (int)achievementsSystem.progression[statIndex];
            }
            if (progressData > achievementsSystem.achievementsData[statIndex][completedAchievement]["requirement"].AsInt) {
                progressData = achievementsSystem.achievementsData[statIndex][completedAchievement]["requirement"].AsInt;
            }
                
            // AsFloat makes this a float division, so 25 of 100 gives a fill of 0.25.
            cloneObject.transform.FindChild("GameObject (progressBar)/Foreground").GetComponent<UISprite>().fillAmount
                = progressData / achievementsSystem.achievementsData[statIndex][completedAchievement]["requirement"].AsFloat;
            cloneObject.transform.FindChild("GameObject (progressBar)/Label (amount)").GetComponent<UILabel>().text
                = progressData + "/" + achievementsSystem.achievementsData[statIndex][completedAchievement]["requirement"].ToString();
        }

        this.listItemObject.SetActive (false);

        UILabel gamcenterLabel = this.transform.FindChild<UILabel> ("Label (gamecenter)");
        // Android gets its own service description, and every other platform gets the iOS text.
        if (Application.platform == RuntimePlatform.Android) {
            gamcenterLabel.text = Localizable.parse ("ACHIEVEMENTS_GAMECENTER_DESCRIPTION_ANDROID");
        } else {
            gamcenterLabel.text = Localizable.parse ("ACHIEVEMENTS_GAMECENTER_DESCRIPTION_IOS");
        }

        UILabel completedNumLabel = this.transform.FindChild<UILabel> ("Label (completedNum)");
        // The maximum is three stars per achievement, so 25 achievements give a denominator of 75.
        completedNumLabel.text = string.Format ("{0} / {1}"
            , completedNum,
            achievementsSystem.achievementsData.Count * 3);
    }

    private void getLocalizedTitlesAndDescriptions()
    {
        // Index i receives the key numbered i+1, so titles[0] holds ACHIEVEMENTS_TITLE_1.
        titles[0] = Localizable.parse("ACHIEVEMENTS_TITLE_1");
        titles[1] = Localizable.parse("ACHIEVEMENTS_TITLE_2");
        titles[2] = Localizable.parse("ACHIEVEMENTS_TITLE_3");
        titles[3] = Localizable.parse("ACHIEVEMENTS_TITLE_4");
        titles[4] = Localizable.parse("ACHIEVEMENTS_TITLE_5");
        titles[5] = Localizable.parse("ACHIEVEMENTS_TITLE_6");
        titles[6] = Localizable.parse("ACHIEVEMENTS_TITLE_7");
        titles[7] = Localizable.parse("ACHIEVEMENTS_TITLE_8");
        titles[8] = Localizable.parse("ACHIEVEMENTS_TITLE_9");
        titles[9] = Localizable.parse("ACHIEVEMENTS_TITLE_10");
        titles[10] = Localizable.parse("ACHIEVEMENTS_TITLE_11");
        titles[11] = Localizable.parse("ACHIEVEMENTS_TITLE_12");
        titles[12] = Localizable.parse("ACHIEVEMENTS_TITLE_13");
        titles[13] = Localizable.parse("ACHIEVEMENTS_TITLE_14");
        titles[14] = Localizable.parse("ACHIEVEMENTS_TITLE_15");
        titles[15] = Localizable.parse("ACHIEVEMENTS_TITLE_16");
        titles[16] = Localizable.parse("ACHIEVEMENTS_TITLE_17");
        titles[17] = Localizable.parse("ACHIEVEMENTS_TITLE_18");
        titles[18] = Localizable.parse("ACHIEVEMENTS_TITLE_19");
        titles[19] = Localizable.parse("ACHIEVEMENTS_TITLE_20");
        titles[20] = Localizable.parse("ACHIEVEMENTS_TITLE_21");
        titles[21] = Localizable.parse("ACHIEVEMENTS_TITLE_22");
        titles[22] = Localizable.parse("ACHIEVEMENTS_TITLE_23");
        titles[23] = Localizable.parse("ACHIEVEMENTS_TITLE_24");
        titles[24] = Localizable.parse("ACHIEVEMENTS_TITLE_25");

        descriptions[0] = Localizable.parse("ACHIEVEMENTS_DESC_1");
        descriptions[1] = Localizable.parse("ACHIEVEMENTS_DESC_2");
        descriptions[2] = Localizable.parse("ACHIEVEMENTS_DESC_3");
        descriptions[3] = Localizable.parse("ACHIEVEMENTS_DESC_4");
        descriptions[4] = Localizable.parse("ACHIEVEMENTS_DESC_5");
        descriptions[5] = Localizable.parse("ACHIEVEMENTS_DESC_6");
        descriptions[6] = Localizable.parse("ACHIEVEMENTS_DESC_7");
        descriptions[7] = Localizable.parse("ACHIEVEMENTS_DESC_8");
        descriptions[8] = Localizable.parse("ACHIEVEMENTS_DESC_9");
        descriptions[9] = Localizable.parse("ACHIEVEMENTS_DESC_10");
        descriptions[10] = Localizable.parse("ACHIEVEMENTS_DESC_11");
        descriptions[11] = Localizable.parse("ACHIEVEMENTS_DESC_12");
        descriptions[12] = Localizable.parse("ACHIEVEMENTS_DESC_13");
        descriptions[13] = Localizable.parse("ACHIEVEMENTS_DESC_14");
        descriptions[14] = Localizable.parse("ACHIEVEMENTS_DESC_15");
        descriptions[15] = Localizable.parse("ACHIEVEMENTS_DESC_16");
        descriptions[16] = Localizable.parse("ACHIEVEMENTS_DESC_17");
        descriptions[17] = Localizable.parse("ACHIEVEMENTS_DESC_18");
        descriptions[18] = Localizable.parse("ACHIEVEMENTS_DESC_19");
        descriptions[19] = Localizable.parse("ACHIEVEMENTS_DESC_20");
        descriptions[20] = Localizable.parse("ACHIEVEMENTS_DESC_21");
        descriptions[21] = Localizable.parse("ACHIEVEMENTS_DESC_22");
        descriptions[22] = Localizable.parse("ACHIEVEMENTS_DESC_23");
        descriptions[23] = Localizable.parse("ACHIEVEMENTS_DESC_24");
        descriptions[24] = Localizable.parse("ACHIEVEMENTS_DESC_25");
    }

    /// <summary>
    /// Public entry point for rebuilding the list. It retries the AchievementsSystem lookup and
    /// does nothing if the component is still missing. checkAllAchievements runs before buildList,
    /// so the rows read the state left by that check.
    /// </summary>
    public void refresh()
    {
        if (achievementsSystem == null) {
            achievementsSystem = SceneSystem.WORLD.GetComponent<AchievementsSystem>();
        }
        if (achievementsSystem != null) {
            achievementsSystem.checkAllAchievements();
            achievementsSystem.gcSend();
            buildList();
        }
    }
}
