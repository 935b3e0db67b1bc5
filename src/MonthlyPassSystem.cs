/*
 * Tracks a monthly pass: it reads the daily amount and day limits from the settings data and the
 * expiry and last-claim dates from the player data, then compares them with today's UTC date, with
 * its time cut off, to decide claiming, repurchase and remaining days.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class MonthlyPassSystem
{
	public event Action<MonthlyPassSystem> onPlayerDataRefresh = null;

	public int amountPerDay { get; private set; }
	public int addExpirationDays { get; private set; }
	public int repurchaseDays { get; private set; }
	public DateTime expirationDate { get; private set; }
	public DateTime claimDate { get; private set; }

	public MonthlyPassSystem() {
		// With expiry at the minimum date and claim at the maximum date, canClaimReward stays
		// false until refreshFromPlayerData runs.
		DateTime initDate = DateTime.MinValue;
		this.expirationDate = floorDate(initDate.ToUniversalTime());
		
		initDate = DateTime.MaxValue;
		this.claimDate = floorDate(initDate.ToUniversalTime());
	}

	// ログインしてクリア可能かを判定する。
	// ※ここが元になり各UIが制御される。
	public bool canClaimReward() {
		// Example: expiry on the 10th, last claim on the 5th and today the 6th gives true; a claim
		// dated today gives false.
		DateTime privDate = floorDate(TimeSystem.UtcNow);
		bool result = 
			(privDate <= this.expirationDate) &&
			(privDate > this.claimDate);
		if (result)
			return true;
		else
			return false;
	}
	// マースダッシュで加算購入できるか判定する。
	public bool canRepurchasePass() {
		// Repurchase opens once the remaining days drop to repurchaseDays or fewer.
		if (getRemainingDays() <= this.repurchaseDays)
			return true;
		else
			return false;
	}
	public int getRemainingDays() {
		DateTime privDate = floorDate(TimeSystem.UtcNow);
		TimeSpan span = this.expirationDate - privDate;
		// Today is counted: expiry on the 12th with today the 10th gives 2 + 1 = 3, and expiry
		// today gives 1.
		return span.Days + 1;
	}

	// DataListから初期化 
	public void initializeMasterFromDataList() {
		JSONNode masterMap = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["monthlyPass"];
		this.amountPerDay = masterMap["amountPerDay"].AsInt;
		this.addExpirationDays = masterMap["addExpirationDays"].AsInt;
		this.repurchaseDays = masterMap["repurchaseDays"].AsInt;
	}
	// DataListから上書き 
	public void refreshFromPlayerData() {
		JSONNode monthlyPass = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["monthlyPass"];
		if (monthlyPass == null)
			return;
		this.expirationDate = DateTime.Parse(monthlyPass["expirationDate"].ToString()).ToUniversalTime();
		this.claimDate = DateTime.Parse(monthlyPass["claimDate"].ToString()).ToUniversalTime();
		if (this.onPlayerDataRefresh != null)
			this.onPlayerDataRefresh(this);
	}
	/// <summary>
	/// Moves claimDate to the maximum date, so canClaimReward returns false until the next refresh
	/// brings the server's dates.
	/// </summary>
	public void provisionalCliamReward() {
		if (this.canClaimReward()) {
			DateTime lastCliam = DateTime.MaxValue; 
			this.claimDate = floorDate(lastCliam.ToUniversalTime());
		}
	}

	// UTC変換済みから時間部分を切り捨てて返す
	public DateTime floorDate(DateTime dateTime) {
		// UTC変換済み日付から時間部分を切り捨て
		return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
	}
}
