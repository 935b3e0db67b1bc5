using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Settings and counters kept on the device, in PlayerPrefs.
/// </summary>
public static class LocalSaveData
{
	/// <summary>
	/// When the review prompt was last shown, by the reason it was shown for.
	/// </summary>
	public class ReviewOpenTimes
	{
		public bool checkPast24Hour(string type)
		{
			string last = PlayerPrefs.GetString("reviewOpenTime_" + type, string.Empty);
			return last == string.Empty || TimeSystem.UtcNow - TimeSystem.parseDateTime(last) >= TimeSpan.FromHours(24);
		}

		public void SetCurrentTime(string type)
		{
			PlayerPrefs.SetString("reviewOpenTime_" + type, TimeSystem.format(TimeSystem.UtcNow));
			PlayerPrefs.Save();
		}
	}

	public static readonly ReviewOpenTimes reviewOpenTimes = new ReviewOpenTimes();

	/// <summary>
	/// A SystemLanguage name; the device language until the player picks one.
	/// </summary>
	public static string settingsLocalize
	{
		get { return PlayerPrefs.GetString("settingsLocalize", Application.systemLanguage.ToString()); }
		set { setString("settingsLocalize", value); }
	}

	/// <summary>
	/// "On" or "Off".
	/// </summary>
	public static string settingsMusic
	{
		get { return PlayerPrefs.GetString("settingsMusic", "On"); }
		set { setString("settingsMusic", value); }
	}

	public static string settingsSE
	{
		get { return PlayerPrefs.GetString("settingsSE", "On"); }
		set { setString("settingsSE", value); }
	}

	public static int winCountForReview
	{
		get { return PlayerPrefs.GetInt("winCountForReview", 0); }
		set {
			PlayerPrefs.SetInt("winCountForReview", value);
			PlayerPrefs.Save();
		}
	}

	public static bool isOpenedReview
	{
		get { return PlayerPrefs.GetInt("isOpenedReview", 0) != 0; }
		set {
			PlayerPrefs.SetInt("isOpenedReview", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Records a win with the capital; true only for its first win.
	/// </summary>
	public static bool addWinShip(int capitalID)
	{
		string key = "winShip_" + capitalID.ToString(CultureInfo.InvariantCulture);
		if (PlayerPrefs.HasKey(key)) {
			return false;
		}
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save();
		return true;
	}

	static void setString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}
}
