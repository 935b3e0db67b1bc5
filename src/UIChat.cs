/*
 * Drives the slide-out chat window, which has two tabs: the chat log and the alliance log. Start
 * routes each button that has no handler to buttonClickHandler, caches the panels and four hidden
 * row templates, then deactivates the window. Later, openChatLog or openAllianceLog slides the
 * window in and rebuilds its rows from ChatSystem, one per frame. While enabled, the window
 * follows ChatSystem push and delete events so rows appear and vanish live, and each row reports
 * its first visibility so a read time is stored. The mode field and playerID are shared state that
 * createLogItem reads to pick a template.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

public class UIChat : MonoBehaviour {

    GameObject tabChatLog;
    GameObject tabAllianceLog;
    GameObject panelChatLog;
    GameObject panelAllianceLog;
    UIInput input;
    UILabel labelAllianceName;
    UITable table;
    UIScrollView scrollView;
    /// <summary>
    /// Row templates by index: 0 is others' chat, 1 is own chat, 2 is others' SOS, and 3 is
    /// alliance-log entries and the player's own SOS. The templates stay inactive and are only
    /// cloned.
    /// </summary>
    UIChatRow[] logItemClone = new UIChatRow[4];
    /// <summary>
    /// Rows currently shown. clearLog and deleteLog destroy entries from this list, and
    /// refreshTimes walks it.
    /// </summary>
    List<UIChatRow> logItems = new List<UIChatRow>();

    public const int MODE_CHAT_LOG = 0;
    public const int MODE_ALLIANCE_LOG = 1;
    /// <summary>
    /// Current tab, MODE_CHAT_LOG or MODE_ALLIANCE_LOG. createLogItem reads this field, not the
    /// argument passed to createLog.
    /// </summary>
    public int mode;

    /// <summary>
    /// Button hidden when the window slid open; closeChat reactivates it.
    /// </summary>
    GameObject openButton;
    /// <summary>
    /// Player _id, captured in openChatLog and compared with ChatData.playerID to choose
    /// own-message templates. It stays empty until the chat tab has been opened once.
    /// </summary>
    string playerID = string.Empty;


    /// <summary>
    /// Seconds since the last refresh of the relative times, accumulated in Update.
    /// </summary>
    float time = 0;
    ChatSystem chatSystem;
    void Start() {
        chatSystem = SceneSystem.DATA.chatSystem;
        foreach (UIButton button in GetComponentsInChildren<UIButton>()) {
            // Buttons that already carry an onClick handler from the prefab keep it; only bare
            // ones are routed to buttonClickHandler.
            if (0 < button.onClick.Count)
                continue;
            EventDelegate.Add(button.onClick, buttonClickHandler);
        }

        // GetComponentsInChildren without arguments skips inactive objects, so this button inside
        // the alliance panel is wired by path.
        EventDelegate.Add(transform.FindChild("Panel (allianceLog)/Button (allianceInfo)").GetComponent<UIButton>().onClick, buttonClickHandler);

        tabChatLog = transform.FindChild("Button (tabChatLog)").gameObject;
        tabAllianceLog = transform.FindChild("Button (tabAllianceLog)").gameObject;
        panelChatLog = transform.FindChild("Panel (chatLog)").gameObject;
        panelAllianceLog = transform.FindChild("Panel (allianceLog)").gameObject;
        input = transform.FindChild("Panel (chatLog)/Input").GetComponent<UIInput>();
        EventDelegate.Add(input.onChange, OnChange);
        labelAllianceName = panelAllianceLog.transform.FindChild<UILabel>("Label (allianceName)");

        table = transform.FindChild("GameObject (container)/Table").GetComponent<UITable>();
        // Sorts descending by object name. Rows are named chatLog(createAt in round-trip format),
        // so later messages sort first.
        table.onCustomSort = (a, b) => { return string.Compare(b.name, a.name); };
        scrollView = transform.FindChild<UIScrollView>("GameObject (container)");

        logItemClone[0] = table.transform.FindChild<UIChatRow>("Panel (logItemOtherPlayer)");
        logItemClone[1] = table.transform.FindChild<UIChatRow>("Panel (logItemPlayer)");
        logItemClone[2] = table.transform.FindChild<UIChatRow>("Panel (logItemSOS)");
        logItemClone[3] = table.transform.FindChild<UIChatRow>("Panel (logItemAllianceLog)");

        foreach (UIChatRow clone in logItemClone)
            clone.gameObject.SetActive(false);

        // The window starts hidden. The first OnEnable ran before chatSystem was set, so event
        // subscriptions begin only when tweenSlideOpen reactivates the object.
        gameObject.SetActive(false);
		// A player without an alliance (missing field or -1) gets no chat button at all.
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"] == null || SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"].ToString() == "-1")
		{
			UISystem.instance.buttonOpenChat.SetActive(false);
		}
    }

    void OnEnable() {
        if (chatSystem != null) {
            chatSystem.onPushChatData += pushLog;
            chatSystem.onDeleteChatData += deleteLog;
        }
    }

    void OnDisable() {
        if (chatSystem != null) {
            chatSystem.onPushChatData -= pushLog;
            chatSystem.onDeleteChatData -= deleteLog;
        }
    }

    void Update() {
        // Once more than 30 seconds have passed, the rows' "ago" labels are recomputed and the
        // counter restarts from zero.
        if (30f < time) {
            refreshTimes();
            time = 0f;
        }
        time += Time.deltaTime;
    }

    /// <summary>
    /// Dispatches by the name of the clicked button (UIButton.current). A tab button only acts when
    /// the other tab is active, so repeated clicks don't rebuild the log.
    /// </summary>
    public void buttonClickHandler() {
        var sendMessage = UIButton.current.gameObject;
        switch (sendMessage.name) {
            case "Button (closeChat)":
                closeChat();
                break;
            case "Button (tabChatLog)":
                if (mode != MODE_CHAT_LOG) {
                    openChatLog();
                }
                break;
            case "Button (tabAllianceLog)":
                if (mode != MODE_ALLIANCE_LOG) {
                    openAllianceLog();
                }
                break;
            case "Button (submit)":
                sendChat();
                break;
            case "Button (allianceInfo)":
                // The chat window slides away before the alliance panel is instantiated.
                closeChat();
                SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (alliance)");
                break;
		}
    }
    /// <summary>
    /// StringInfo counts text elements. If any element spans several chars (a surrogate-pair emoji
    /// is 1 element but 2 chars), the count drops below Length and the whole input is discarded.
    /// </summary>
    public void OnChange()
    {
		StringInfo str = new StringInfo(input.value);
		if(str.LengthInTextElements < input.value.Length)
		{
			input.value = string.Empty;
		}
	}



	void sendChat()
	{
		// A label still showing defaultText means nothing was typed, so nothing is sent. After
		// sending, both the label and the value are reset.
		if (input.label.text != input.defaultText)
		{
			SceneSystem.DATA.addChatLog(input.label.text);
			input.label.text = input.defaultText;
			input.value = string.Empty;
		}
	}

	public void openChatLog(GameObject button = null) {
		// Without an alliance, this only sets the UI phase to none and returns, leaving tabs and
		// rows as they are.
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"].ToString() == "-1")
		{
			UISystem.PHASE = UISystem.PHASE_NONE;
			return;
		}
		// Must be set before createLog so createLogItem can tell the player's own messages apart.
		playerID = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["_id"].ToString();
		scrollView.ResetPosition();
        mode = MODE_CHAT_LOG;
        tabChatLog.GetComponent<UITabButton>().isEnable = true;
        tabAllianceLog.GetComponent<UITabButton>().isEnable = false;
        panelChatLog.SetActive(true);
        panelAllianceLog.SetActive(false);

        // The window slides in only when opened from a button while no other UI phase is active.
        // Tab switches inside an open window pass no button.
        if (button != null && UISystem.getUIPhase() == UISystem.PHASE_NONE) {
            tweenSlideOpen(gameObject);
            openButton = button;
            openButton.SetActive(false);
        }

        createLog(mode);
    }

    public void openAllianceLog(GameObject button = null) {
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["alliance"].ToString() == "-1")
		{
			UISystem.PHASE = UISystem.PHASE_NONE;
			return;
		}
		scrollView.ResetPosition();
        labelAllianceName.text = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["allianceName"].ToString();

        mode = MODE_ALLIANCE_LOG;
        tabChatLog.GetComponent<UITabButton>().isEnable = false;
        tabAllianceLog.GetComponent<UITabButton>().isEnable = true;
        panelChatLog.SetActive(false);
        panelAllianceLog.SetActive(true);

        if (button != null && UISystem.getUIPhase() == UISystem.PHASE_NONE) {
            tweenSlideOpen(gameObject);
            openButton = button;
            openButton.SetActive(false);
        }

        createLog(mode);
    }

    public void closeChat() {
        // The window slides closed only while the phase is window-open, so a call in any other
        // phase moves nothing.
        if (UISystem.getUIPhase() == UISystem.PHASE_WINDOW_OPEN) {
            tweenSlideClose(gameObject);
        }

        // The badge is recomputed on every close, after rows may have stored new read times.
        chatSystem.updateBadge();

        if (openButton != null) {
            openButton.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys the current rows, then refills them in a coroutine, so rows appear over several
    /// frames.
    /// </summary>
    public void createLog(int mode) {
        clearLog();
        StartCoroutine(createLogs(mode, chatSystem.getChatDataList()));
    }

    /// <summary>
    /// Adds one matching row per frame and asks the table to reposition after each. Example: in
    /// alliance mode, an entry with isAllianceLog false is skipped and costs no frame.
    /// </summary>
    IEnumerator createLogs(int mode, IEnumerable<ChatData> chatDataList) {
        foreach (ChatData data in chatDataList) {
            if (mode == MODE_CHAT_LOG && !data.isChatLog)
                continue;
            if (mode == MODE_ALLIANCE_LOG && !data.isAllianceLog)
                continue;

            createLogItem(data);
            table.repositionNow = true;

            yield return null;
        }
    }

    /// <summary>
    /// Handles ChatSystem.onPushChatData while the window is enabled. createLogItem drops entries
    /// that don't belong to the current tab.
    /// </summary>
    public void pushLog(ChatData data) {
        createLogItem(data);
        table.repositionNow = true;
    }

    void deleteLog(ChatData data) {
        // Finds the row whose data equals the entry. If the entry has no row, nothing happens.
        var enableLog = logItems.Find(x=>x.data == data);
        if (enableLog != null) {
            // The row is deactivated first because Destroy takes effect only at the end of the
            // frame, and the reposition should not lay it out.
            enableLog.gameObject.SetActive(false);
            logItems.Remove(enableLog);
            Destroy(enableLog.gameObject);
            table.repositionNow = true;
        }
    }

    void createLogItem(ChatData data) {
        UIChatRow baseItem = null;
        bool isMyMessage;
        // Chat tab: alliance-log entries are dropped, and "chat" entries use template 1 for the
        // player's own messages and 0 for others.
        if (mode == MODE_CHAT_LOG) {
            if (data.isAllianceLog)
                return;
            if (data.type == "chat") {
                isMyMessage = data.playerID == playerID;
                if (isMyMessage) {
                    baseItem = logItemClone[1];    // player
                }
                else {
                    baseItem = logItemClone[0];    // other player
                }
            }
        }
        else if (mode == MODE_ALLIANCE_LOG) {
            // Alliance tab: chat entries are dropped. An "sos" entry from another player uses SOS
            // template 2; the player's own SOS and any other type use alliance-log template 3.
            if (data.isChatLog)
                return;
            if (data.type == "sos") {
                isMyMessage = data.playerID == playerID;
                if (isMyMessage) {
                    baseItem = logItemClone[3];
                }
                else {
                    baseItem = logItemClone[2];     // sos
                }
            }
            else {
                baseItem = logItemClone[3];     // alliance log
            }
        }
        var item = Instantiate(baseItem) as UIChatRow;
        item.gameObject.SetActive(true);
        item.setData(data);
        item.onVisible += onChatRowVisible;

        // The clone sits under the template's parent, the table, so the table lays it out.
        item.transform.parent = baseItem.transform.parent;
        item.transform.ResetLocalRTS();
        // This name drives the table's custom sort; the round-trip "o" format has fixed-width
        // fields, so string order follows time.
        item.name = string.Format("chatLog({0})", data.createAt.ToString("o"));

        logItems.Add(item);
    }

    void clearLog() {
        for (int i = 0; i < logItems.Count; i++) {
            // Unsubscribes before destroying, so a removed row can no longer write read times.
            logItems[i].onVisible -= onChatRowVisible;
            logItems[i].gameObject.SetActive(false);
            Destroy(logItems[i].gameObject);
        }
        logItems.Clear();
    }

    void refreshTimes() {
        foreach (UIChatRow item in logItems) {
            item.updateTimeLabel();
        }
    }

    #region Tween Functions
    /// <summary>
    /// Optionally sets the window-open phase and activates the object, then slides it 430 units
    /// right over 0.15 s and removes the tween component when it finishes.
    /// </summary>
    void tweenSlideOpen(GameObject go, bool setActive=true) {
        if (setActive) {
            UISystem.PHASE = UISystem.PHASE_WINDOW_OPEN;
            go.SetActive(true);
        }
        TweenPosition tp = TweenPosition.Begin(go, 0.15f, new Vector3(go.transform.localPosition.x + 430f, 0f, 0f));
        tp.SetOnFinished(() => {
            Destroy(tp);
        });
    }

    /// <summary>
    /// Slides 430 units left. Only after the tween ends does it reset the phase and deactivate the
    /// window, which runs OnDisable and drops the ChatSystem subscriptions.
    /// </summary>
    void tweenSlideClose(GameObject go, bool setActive=true) {
        TweenPosition tp = TweenPosition.Begin(go, 0.15f, new Vector3(go.transform.localPosition.x - 430f, 0f, 0f));
        tp.SetOnFinished(() => {
            if (setActive) {
                UISystem.PHASE = UISystem.PHASE_NONE;
                go.SetActive(false);
            }
            Destroy(tp);
        });
    }

	#endregion
	/// <summary>
	/// Called once per row on first visibility; stores now as the read time for that row's log
	/// type.
	/// </summary>
	void onChatRowVisible(ChatData data) {
        if (data.isChatLog) {
            chatSystem.writeReadChatDateNow();
        }
        else if (data.isAllianceLog) {
            chatSystem.writeReadAllianceLogDateNow();
        }
    }
}
