/*
 * Shows one chat or alliance-log entry and reports, once, the moment its message label first
 * becomes visible. setData fills the labels from a ChatData, attaches a Profile/Visit player
 * submenu that closes the chat window, and sets the relative time, which UIChat refreshes
 * periodically through updateTimeLabel. The SOS variant adds a handler that opens a reinforcement
 * response or explains that an alliance hall is needed.
 */
using UnityEngine;
using System;

public class UIChatRow : MonoBehaviour {

    [SerializeField] UILabel playerNameLabel;
    [SerializeField] UIButton infoButton;
    [SerializeField] UILabel messageLabel = null;
    [SerializeField] UILabel timeLabel;
    [SerializeField] UILabel memberRankLabel;

    public event Action<ChatData> onVisible; 

    public ChatData data { get; private set; }

    bool isVisible = false;
    /// <summary>
    /// isVisible latches, so onVisible fires at most once per row, on the first frame messageLabel
    /// reports visible.
    /// </summary>
    void Update() {
        if (isVisible == false && messageLabel.isVisible) {
            isVisible = true;
            if (onVisible != null)
                onVisible(data);
        }
    }

    public virtual void setData(ChatData data) {
        this.data = data;
        if (playerNameLabel != null) {
            playerNameLabel.text = data.playerName;
        }

        // Templates without an info button skip this. The submenu component is added at runtime,
        // and EventDelegate.Set replaces the button's existing click handlers with its click.
        if (infoButton != null) {
            UIPlayerSubMenuButton button = infoButton.gameObject.AddComponent<UIPlayerSubMenuButton>();
            button.buttonList = new string[] { "Profile", "Visit" };
            button.targetPlayerID = data.playerID;
            button.align = UIPlayerSubMenu.Align.RIGHT;
            button.action = () => {
                UISystem.instance.panelChat.GetComponent<UIChat>().closeChat();
            };

            EventDelegate.Set(infoButton.onClick, button.click);
        }

        this.messageLabel.text = data.message;
        memberRankLabel.text = UIAllianceSystem.getMemberTypeString(data.rank);

        updateTimeLabel();
    }

    public void updateTimeLabel() {
        // Now minus createAt is the elapsed span for past messages. The formatted span is passed through
        // as is.
        TimeSpan time = TimeSystem.UtcNow - data.createAt;
        string timeStr = TimeSystem.timeSpanToTime(time);
        // An empty span string clears the label instead of showing the localized "ago" text with
        // nothing in place of <time>.
        if (timeStr != string.Empty) {
            timeStr = Localizable.parse("TIME_AGO").Replace("<time>", timeStr);
        }
        timeLabel.text = timeStr;
    }
}

public class UIChatRowSOS : UIChatRow {
    public void onSendButtonClick() {
        // A response needs a built alliance hall; otherwise only an announcement is shown.
        if (SceneSystem.DATA.didBuildAllianceHall()) {
            UISosResponse.open(data.playerID);
        }
        else {
            UISystem.displayAnnouncement(Localizable.parse("MSG_BUILD_ALLILANCE_HALL_FOR_REINFORCEMENT"));
        }
    }
}
