/*
 * Holds the pending reward read from player data: an ID plus three slots of type, amount and
 * quartz node. refreshFromPlayerData reads "taReward" from the first player record. If it is
 * missing, only rewardID is set to null and the arrays keep their old values. Otherwise all three
 * slots are filled and onPlayerDataRefresh is raised.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class TARewardSystem
{
	public event Action<TARewardSystem> onPlayerDataRefresh;

	public string rewardID {			// 報酬のID
		get;
		private set;
	}
	public int[] rewardType {			// 報酬の種類	-1:なし, 0:ダイヤ, 1:リソース1, 2:リソース2, 3:反物質, 4:クオーツ
		get;
		private set;
	}
	public int[] rewardAmount {			// 報酬の数量
		get;
		private set;
	}
	public JSONNode[] quartz {			// 報酬のクオーツ
		get;
		private set;
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TARewardSystem()
	{
		this.reset();
	}

	/// <summary>
	/// プレイヤーデータの更新
	/// </summary>
	public void refreshFromPlayerData()
	{
		// 既存報酬データがあったら
		JSONNode taReward = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["taReward"];
		if (taReward == null) {
			// nullクリア
			this.rewardID = null;
			return;
		}

		// データ更新
		this.rewardID = taReward["id"].ToString();
		// Expects three reward entries; int.Parse throws on a value that is not a number.
		this.rewardType = new int[]{ int.Parse(taReward["rewards"][0]["type"]), int.Parse(taReward["rewards"][1]["type"]), int.Parse(taReward["rewards"][2]["type"]) };
		this.rewardAmount = new int[]{ int.Parse(taReward["rewards"][0]["amount"]), int.Parse(taReward["rewards"][1]["amount"]), int.Parse(taReward["rewards"][2]["amount"]) };
		this.quartz = new JSONNode[]{ taReward["rewards"][0]["quartz"], taReward["rewards"][1]["quartz"], taReward["rewards"][2]["quartz"] };

		// 通知
		if (this.onPlayerDataRefresh != null) {
			this.onPlayerDataRefresh(this);
		}
	}

	public void reset()
	{
		this.rewardID = null;
		this.rewardType = new int[]{ -1, -1, -1 };
		this.rewardAmount = new int[]{ 0, 0, 0 };
		this.quartz = new JSONNode[]{ null, null, null };
	}

	public string[] getQuartzValue(int index)
	{
		// Returns the first two characters of the first key, one character each, plus that key's
		// value; an empty object yields three empty strings.
		foreach(KeyValuePair<string, JSONNode> item in this.quartz[index].AsObject) {
			return new string[]{ item.Key.Substring(0, 1), item.Key.Substring(1, 1), item.Value.ToString() };
		}
		return new string[]{ string.Empty, string.Empty, string.Empty };
	}
}
