/*
 * Tracks social-network rewards. Master entries (url, enabled flag, amount) load from the settings
 * data's "sns" object, and claimed flags load from the first player record's "snsRewards" object.
 * Both loaders clear their dictionary first, so they can be run again after data reloads. The
 * openSNS coroutine grants an unclaimed reward by saving it, waiting for the socket send, marking
 * it claimed locally and showing a confirmation dialog, then opens the link.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SNSRewardSystem {

    /// <summary>
    /// Claimed state for each SNS key; a missing key counts as not claimed.
    /// </summary>
    private Dictionary<string, bool> playerRewardData = new Dictionary<string, bool>();
    private Dictionary<string, SNSRewardData> masterData = new Dictionary<string, SNSRewardData>();

    public void initializeMasterFromDataList() {
        this.masterData.Clear();
        JSONNode jsonNode = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["sns"];
        foreach (KeyValuePair<string, JSONNode> keyValuePair in jsonNode.AsObject) {
            this.masterData.Add(keyValuePair.Key, new SNSRewardData(keyValuePair.Value));
        }
    }

    public void refreshFromPlayerData() {
        this.playerRewardData.Clear();
        JSONNode jsonNode = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["snsRewards"];
        // With no snsRewards entry the dictionary stays empty, so didGetReward returns false for
        // every key.
        if (jsonNode == null) {
            return;
        }
        foreach (KeyValuePair<string, JSONNode> keyValuePair in jsonNode.AsObject) {
            this.playerRewardData.Add(keyValuePair.Key, keyValuePair.Value.AsBool);
        }
    }

    public bool didGetReward(string key) {
        return this.playerRewardData.ContainsKey(key) && this.playerRewardData[key];
    }

    public string getSNSUrl(string key) {
        if (this.masterData.ContainsKey(key)) {
            return this.masterData[key].url;
        }
        return string.Empty;
    }

    public bool getEnabled(string key) {
        return this.masterData.ContainsKey(key) && this.masterData[key].enabled;
    }

    public int getAmount(string key) {
        if (this.masterData.ContainsKey(key)) {
            return this.masterData[key].amount;
        }
        return 0;
    }

    public IEnumerator openSNS(string key) {
        // The claim check goes through the shared SceneSystem.DATA instance; an already claimed
        // key skips straight to opening the URL.
        if (!SceneSystem.DATA.snsRewardSystem.didGetReward(key)) {
            int amount = this.getAmount(key);
            int seqID = SceneSystem.DATA.saveSNSRewards(key);
            // Yields one frame at a time until the save request tied to seqID is reported sent,
            // and only then marks the key claimed.
            while (!WebSocketSystem.isSent(seqID)) {
                yield return null;
            }
            this.playerRewardData[key] = true;
            UICommonConfirm uic = UICommonConfirm.create();
            uic.enableNoButton = false;
            uic.title = Localizable.parse("SNS_REWARD_WINDOW_TITLE");
            // An amount of 0, which includes an unknown key, shows the no-reward message instead.
            if (amount > 0) {
                uic.message = Localizable.parse("MSG_SNS_REWARD").Replace("<amount>", this.getAmount(key).ToString());
            } else {
                uic.message = Localizable.parse("MSG_SNS_NO_REWARD");
            }
            uic.onClickButton += delegate(int yesOrNo) {
                Vector3 position = uic.transform.position;
                position.z -= 1f;
                int num = amount;
                // The effect count is capped: an amount of 20 spawns 15 diamonds, while 0 or less
                // spawns none.
                if (15 < num) {
                    num = 15;
                }
                if (0 < num) {
                    DiamondCollectEffect diamondCollectEffect = SceneSystem.WORLD.AddComponent<DiamondCollectEffect>();
                    diamondCollectEffect.setEffect2d(null, position, num);
                }
            };
        }
        // Runs on every call, claimed or not; an unknown key passes an empty string.
        Application.OpenURL(this.getSNSUrl(key));
    }
}
