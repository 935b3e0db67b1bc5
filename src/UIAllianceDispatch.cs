/*
 * Drives a dispatch panel with three plans. floodData reads each plan's cost for the player's star
 * command level, each plan's duration, and the player's dispatch record. Start shows the
 * in-progress view while the record's date is not yet past, and the plan list otherwise. Choosing
 * a plan checks resource1 and asks for confirmation; finalizeDispatch then sends the operation and
 * switches to the in-progress view. The static checkForReward adds a DispatchRewardSystem once the
 * stored date has passed.
 */
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class UIAllianceDispatch : MonoBehaviour
{
    public const int STATE_SELECT_PLAN = 0;
    public const int STATE_IN_PROGRESS = 1;
    public const int STATE_COMPLETED = 2;

    public const int REWARD_TYPE_RESOURCE_2 = 1;
    public const int REWARD_TYPE_RESOURCE_3 = 2;
    public const int REWARD_TYPE_DIAMOND = 3;

    /// <summary>
    /// Positions inside the player's dispatch array: index 0 holds the end date string and index 6
    /// the chosen plan.
    /// </summary>
    public const int DISPATCH_INDEX_DATE    = 0;
    public const int DISPATCH_INDEX_DRONE_1 = 1;
    public const int DISPATCH_INDEX_DRONE_2 = 2;
    public const int DISPATCH_INDEX_DRONE_3 = 3;
    public const int DISPATCH_INDEX_DRONE_4 = 4;
    public const int DISPATCH_INDEX_DRONE_5 = 5;

    /// <summary>
    /// Plan positions within a level's cost entry and within times. DISPATCH_INDEX_COST then picks
    /// the cost from a plan's entry.
    /// </summary>
    private const int DISPATCH_INDEX_SMALL  = 0;
    private const int DISPATCH_INDEX_MEDIUM = 1;
    private const int DISPATCH_INDEX_LARGE  = 2;
    private const int DISPATCH_INDEX_COST   = 0;

    private const int DISPATCH_INDEX_TYPE   = 6;

    public GameObject plansPanel;
    public UIGrid plansGrid;

    public GameObject[] planObjects;

    public UILabel progressLabel;

    public GameObject completedPanel;
    public UIGrid completedGrid;
    public GameObject completedListObject;

    private JSONNode playerDispatch;
    /// <summary>
    /// Indexed by plan, 0 to 2, and filled by floodData.
    /// </summary>
    private int[] costs = new int[3];
    private int[] times = new int[3];

    /// <summary>
    /// The plan shown in the in-progress view, or -1 for none. With -1, showInProgress hides every
    /// plan.
    /// </summary>
    private int currentIndex = -1;
    /// <summary>
    /// Fixed rewards listed by showCompleted, pairing rewardTypes[i] with rewardValues[i].
    /// </summary>
    private int[] rewardTypes = new int[2]{ REWARD_TYPE_RESOURCE_2, REWARD_TYPE_DIAMOND };
    private int[] rewardValues = new int[2]{ 1000, 3 };

    /// <summary>
    /// The plan picked in onSelectPlan and awaiting confirmation, or -1 otherwise. With -1,
    /// finalizeDispatch does nothing.
    /// </summary>
    private int dispatchIndex = -1;

    void Start()
    {
        floodData ();

        // Set view state
        if (playerDispatch != null && !TimeSystem.timeInPast(playerDispatch[DISPATCH_INDEX_DATE].ToString())) {
            updateView(STATE_IN_PROGRESS);
        } else {
            updateView(STATE_SELECT_PLAN);
        }
    }

    /// <summary>
    /// UIの表示を更新する
    /// </summary>
    /// <param name="state"></param>
    private void updateView(int state)
    {
        switch (state)
        {
            case STATE_SELECT_PLAN:
                this.showSelectPlan();
                break;
            case STATE_IN_PROGRESS:
                this.showInProgress();
                break;
            case STATE_COMPLETED:
                this.showCompleted();
                break;
        }
    }

    /// <summary>
    /// プラン選択
    /// </summary>
    private void showSelectPlan()
    {
        disableAllPanel();
        plansPanel.SetActive(true);
        progressLabel.text = string.Empty;

        // Each plan row gets its cost and formatted duration. The cost icon is shown again because
        // showInProgress hides it on the chosen plan.
        for (int i = 0; i < 3; i++) {

            GameObject listObject = planObjects [i];
            GameObject costIcon = listObject.transform.FindChild ("Sprite (cost)").gameObject;

            UILabel costLabel = listObject.transform.FindChild ("Sprite (cost)/Label").GetComponent<UILabel> ();
            UILabel timeLabel = listObject.transform.FindChild ("Label (time)").GetComponent<UILabel> ();
            costLabel.text = costs [i].ToString ();
            timeLabel.text = TimeSystem.secondsToTime(times [i]);

            costIcon.SetActive (true);
        }
    }

    /// <summary>
    /// 進行中
    /// </summary>
    private void showInProgress()
    {
        disableAllPanel();
        plansPanel.SetActive(true);

        // Replaces the Timable so the countdown starts fresh on progressLabel. The end date string
        // goes to a Status component on the same label.
        Timable timable = progressLabel.GetComponent<Timable>();
        Destroy (timable);
        timable = progressLabel.gameObject.AddComponent<Timable>();
        progressLabel.gameObject.AddComponent<Status> ().built = playerDispatch [DISPATCH_INDEX_DATE].ToString ();
        timable.timeLabel = progressLabel;
        timable.destroyOnComplete = false;

        for (int i = 0; i < 3; i++) {
            // Only the chosen plan stays visible, and its cost icon is hidden.
            if (i == currentIndex) {
                planObjects [i].SetActive (true);
                planObjects [i].transform.FindChild ("Sprite (cost)").gameObject.SetActive (false);
            } else {
                planObjects [i].SetActive (false);
            }
        }

        plansGrid.Reposition ();
    }

    /// <summary>
    /// 完了
    /// </summary>
    private void showCompleted()
    {
        disableAllPanel();
        completedPanel.SetActive(true);
        completedListObject.SetActive(true);
        // Clears earlier reward rows but keeps the template, then clones one row per reward. With
        // the defaults this gives Common_Icon_Resource_02 with x1000 and the diamond icon with x3.
        this.destroyChild(completedGrid.transform, completedListObject.transform);

        for (int i = 0; i < 2; i++) {
            GameObject listObject = Instantiate(completedListObject) as GameObject;
            listObject.transform.parent = completedListObject.transform.parent;
            listObject.transform.localScale = Vector3.one;

            string iconPath = string.Empty;
            // An unknown reward type leaves the sprite name empty.
            switch (rewardTypes [i]) {
                case REWARD_TYPE_RESOURCE_2:
                    iconPath = "Common_Icon_Resource_02";
                    break;
                case REWARD_TYPE_RESOURCE_3:
                    iconPath = "Common_Icon_Resource_03";
                    break;
                case REWARD_TYPE_DIAMOND:
                    iconPath = "Common_Icon_Resource_Diamond";
                    break;
            }

            listObject.transform.FindChild ("Icon").GetComponent<UISprite> ().spriteName = iconPath;
            listObject.transform.FindChild ("Label").GetComponent<UILabel> ().text = "x" + rewardValues [i];
        }

        completedListObject.SetActive (false);
    }

    private void disableAllPanel()
    {
        plansPanel.SetActive(false);
        completedPanel.SetActive(false);
    }

    public void onSelectPlan()
    {
        GameObject button = UIButton.current.gameObject;
        // Plan buttons are named ListObject_ plus a 1-based number, so ListObject_2 gives plan 1.
        // Convert.ToInt32 throws on any other name.
        dispatchIndex = System.Convert.ToInt32 (button.name.Replace ("ListObject_", string.Empty)) - 1;
        // The cost is read back from the label that showSelectPlan filled. If resource1 minus the
        // cost is negative, for example 300 against 500, an announcement shows and nothing else
        // happens.
        int cost = int.Parse (button.transform.FindChild ("Sprite (cost)/Label").GetComponent<UILabel> ().text);
        if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["resource1"].AsInt - cost < 0) {
            UISystem.displayAnnouncement (Localizable.parse ("MSG_MORE_RESOURCES_TO_DISPATCH"));
            return;
        }
        // Confirmation is set up to call finalizeDispatch on this object, with the cost shown on
        // the button.
        Confirmable confirmable = this.gameObject.AddComponent<Confirmable>();
        confirmable.setConfirmation(gameObject, "finalizeDispatch", Localizable.parse("MSG_TITLE_DISPATCH_CONFIRMATION"), Localizable.parse("MSG_DISPATCH_CONFIRMATION"));
        confirmable.updateDisplay("Common_Button_01", string.Empty + cost, string.Empty);
    }

    public void finalizeDispatch()
    {
        if (dispatchIndex == -1) {
            return;
        }
        sendDispatch (dispatchIndex);
        // Cleared so a repeated confirmation does not send a second dispatch.
        dispatchIndex = -1;
    }

    public void onCollectReward()
    {
        sendCollectReward ();
    }

    /// <summary>
    /// The view changes at once, without waiting for any reply.
    /// </summary>
    private void sendDispatch(int index)
    {
        SceneSystem.DATA.setDispatchOperation (index);
        currentIndex = index;
        updateView(STATE_IN_PROGRESS);
    }

    /// <summary>
    /// Only resets local state and returns to the plan list.
    /// </summary>
    private void sendCollectReward()
    {
        currentIndex = -1;
        updateView(STATE_SELECT_PLAN);
    }

    /// <summary>
    /// Destroys every child of t that is not in exclude. Destroy is deferred, so the children are
    /// removed only at the end of the frame.
    /// </summary>
    public void destroyChild(Transform t, params Transform[] exclude)
    {
        foreach (Transform child in t) {
            if (!exclude.Contains (child)) {
                Destroy (child.gameObject);
            }
        }
    }

    public void floodData()
    {
        // Cost rows are indexed by level minus one, so level 3 reads costJson[2]. Times do not
        // depend on the level.
        int scLevel = SceneSystem.DATA.getStarCommandLevel(0);
        JSONNode costJson = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["dispatch"]["data"];
        JSONNode timeJson = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["dispatch"]["times"];

        costs[DISPATCH_INDEX_SMALL]  = costJson[scLevel - 1][DISPATCH_INDEX_SMALL][DISPATCH_INDEX_COST].AsInt;
        costs[DISPATCH_INDEX_MEDIUM] = costJson[scLevel - 1][DISPATCH_INDEX_MEDIUM][DISPATCH_INDEX_COST].AsInt;
        costs[DISPATCH_INDEX_LARGE]  = costJson[scLevel - 1][DISPATCH_INDEX_LARGE][DISPATCH_INDEX_COST].AsInt;
        times[DISPATCH_INDEX_SMALL]  = timeJson[DISPATCH_INDEX_SMALL].AsInt;
        times[DISPATCH_INDEX_MEDIUM] = timeJson[DISPATCH_INDEX_MEDIUM].AsInt;
        times[DISPATCH_INDEX_LARGE]  = timeJson[DISPATCH_INDEX_LARGE].AsInt;

        costJson = null;
        timeJson = null;

        playerDispatch = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["dispatch"];

        // For a running dispatch, the chosen plan comes from index 6 of the record and the
        // in-progress view is shown. Start then applies its own view choice again.
        if (playerDispatch != null && !TimeSystem.timeInPast(playerDispatch[DISPATCH_INDEX_DATE].ToString()))
        {
            currentIndex = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["dispatch"][DISPATCH_INDEX_TYPE].AsInt;
            updateView(STATE_IN_PROGRESS);
        }
    }

    public static void checkForReward()
    {
        // Returns early when there is no dispatch record. Each call with a past date adds another
        // DispatchRewardSystem.
        JSONNode dispatch = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["dispatch"];
        if (dispatch == null) {
            return;
        }
        if (dispatch != null && TimeSystem.timeInPast(dispatch[DISPATCH_INDEX_DATE].ToString())) {
            SceneSystem.WORLD.AddComponent<DispatchRewardSystem> ();
        }
    }
}
