using UnityEngine;
using SimpleJSON;

/// <summary>
/// Achievement progress. Settings "achievements" holds one list per achievement of its tiers
/// {requirement, reward, stat, platformID}: the tier is reached when the player document's field
/// named by the first tier's stat reaches the requirement. The player's "achievements" holds how
/// many tiers of each are collected.
/// </summary>
public class AchievementsSystem : MonoBehaviour
{
	public JSONNode achievementsData;
	/// <summary>
	/// The player document the stats are read from.
	/// </summary>
	public JSONNode playerStats;
	public JSONNode playerAchievementsData;
	/// <summary>
	/// 1 where the next tier is reached and its reward not yet collected.
	/// </summary>
	public int[] waitingForCollection = new int[0];
	/// <summary>
	/// The stat's value, null where the player has none.
	/// </summary>
	public int?[] progression = new int?[0];

	public void checkAllAchievements()
	{
		achievementsData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["achievements"];
		playerStats = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0];
		playerAchievementsData = playerStats["achievements"];
		int count = achievementsData.Count;
		waitingForCollection = new int[count];
		progression = new int?[count];
		for (int i = 0; i < count; i++) {
			JSONNode tiers = achievementsData[i];
			JSONNode stat = playerStats[tiers[0]["stat"].Value];
			if (stat == null) {
				continue;
			}
			progression[i] = stat.AsInt;
			int collected = playerAchievementsData[i].AsInt;
			if (collected < tiers.Count && stat.AsInt >= tiers[collected]["requirement"].AsInt) {
				waitingForCollection[i] = 1;
			}
		}
	}

	/// <summary>
	/// Signs in to the platform's game service; the attempt is remembered so that it is not
	/// repeated on every opening (outside iOS).
	/// </summary>
	public void gcConnect()
	{
		EncryptedPlayerPrefs.SetInt("gc_login_challenge", 1);
		if (Application.platform == RuntimePlatform.Android) {
			GooglePlayConnection.connect();
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			GameCenterManager.init();
		}
	}

	/// <summary>
	/// Reports every collected tier to the platform's game service when signed in.
	/// </summary>
	public void gcSend()
	{
		bool android = Application.platform == RuntimePlatform.Android && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
		bool ios = Application.platform == RuntimePlatform.IPhonePlayer && GameCenterManager.Player != null;
		if (achievementsData == null || (!android && !ios)) {
			return;
		}
		for (int i = 0; i < achievementsData.Count; i++) {
			for (int tier = 0; tier < playerAchievementsData[i].AsInt && tier < achievementsData[i].Count; tier++) {
				string platformID = achievementsData[i][tier]["platformID"].Value;
				if (android) {
					SA_Singleton<GooglePlayManager>.Instance.UnlockAchievement(platformID);
				} else {
					GameCenterManager.SubmitAchievement(100f, platformID);
				}
			}
		}
	}
}
