using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The player's VIP level and its bonuses. Levels come from Settings "vip" (index = level, see
/// VipMasterData); the player's "vip" record holds {point, shortenUsed {"&lt;VipShortenMode&gt;": date of the
/// last shortening}}. The level is the highest whose requirePoint the points reach.
/// </summary>
public class VipSystem
{
	public event Action<VipSystem> onPlayerDataRefresh;

	List<VipMasterData> masters = new List<VipMasterData>();
	JSONNode vip;

	public void initializeMasterFromDataList()
	{
		masters.Clear();
		JSONNode list = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["vip"];
		for (int i = 0; i < list.Count; i++) {
			masters.Add(new VipMasterData(list[i]));
		}
	}

	public void refreshFromPlayerData()
	{
		vip = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["vip"];
		if (onPlayerDataRefresh != null) {
			onPlayerDataRefresh(this);
		}
	}

	public int point
	{
		get { return vip["point"].AsInt; }
	}

	public int level
	{
		get {
			int result = 0;
			for (int i = 1; i < masters.Count; i++) {
				if (masters[i].requirePoint <= point) {
					result = i;
				}
			}
			return result;
		}
	}

	public int maxLevel
	{
		get { return masters.Count - 1; }
	}

	/// <summary>
	/// The points the next level needs; at the top level, those of the top level.
	/// </summary>
	public int nextLevelPoint
	{
		get { return masters[Math.Min(level + 1, maxLevel)].requirePoint; }
	}

	/// <summary>
	/// 0 to 1 through the current level, 1 at the top level.
	/// </summary>
	public float pointProgress
	{
		get {
			if (level >= maxLevel) {
				return 1f;
			}
			int current = masters[level].requirePoint;
			return (float)(point - current) / (nextLevelPoint - current);
		}
	}

	public VipMasterData getMaster(int level)
	{
		return masters[level];
	}

	public int buyQuartzCount
	{
		get { return getMaster(level).buyQuartzCount; }
	}

	public float getResourceGainRate()
	{
		return getMaster(level).resourceGainRate / 100f;
	}

	public float getDiamondBonusRate()
	{
		return getMaster(level).paidItemBonus / 100f;
	}

	public int getShortenValue(VipShortenMode mode)
	{
		return getMaster(level).getShortenData(mode).value;
	}

	/// <summary>
	/// Time left until the mode can be shortened again; zero or negative once it can.
	/// </summary>
	public TimeSpan getShortenCoolTimeSpan(VipShortenMode mode)
	{
		DateTime lastUsed = TimeSystem.parseDateTime(vip["shortenUsed"][((int)mode).ToString()].Value);
		return lastUsed.AddSeconds(getMaster(level).getShortenData(mode).interval) - TimeSystem.UtcNow;
	}

	/// <summary>
	/// True while the mode is cooling down after its last shortening.
	/// </summary>
	public bool checkCoolTime(VipShortenMode mode)
	{
		return getShortenCoolTimeSpan(mode).TotalSeconds > 0;
	}

	public bool canShorten(VipShortenMode mode)
	{
		return getShortenValue(mode) > 0 && !checkCoolTime(mode);
	}
}
