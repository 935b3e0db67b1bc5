using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// One VIP level of Settings "vip": {requirePoint, resourceGainRate (%), paidItemBonus (%),
/// buyQuartzCount, shorten {"&lt;VipShortenMode&gt;": {interval, value}}}.
/// </summary>
public class VipMasterData
{
	/// <summary>
	/// value seconds are taken off a timer, at most once per interval seconds.
	/// </summary>
	public class ShortenData
	{
		public int interval;
		public int value;
	}

	public int requirePoint;
	public int resourceGainRate;
	public int paidItemBonus;
	public int buyQuartzCount;

	Dictionary<VipShortenMode, ShortenData> shortens = new Dictionary<VipShortenMode, ShortenData>();

	public VipMasterData(JSONNode json)
	{
		requirePoint = json["requirePoint"].AsInt;
		resourceGainRate = json["resourceGainRate"].AsInt;
		paidItemBonus = json["paidItemBonus"].AsInt;
		buyQuartzCount = json["buyQuartzCount"].AsInt;
		JSONClass shorten = json["shorten"].AsObject;
		if (shorten != null) {
			foreach (KeyValuePair<string, JSONNode> pair in shorten) {
				ShortenData data = new ShortenData();
				data.interval = pair.Value["interval"].AsInt;
				data.value = pair.Value["value"].AsInt;
				shortens[(VipShortenMode)int.Parse(pair.Key)] = data;
			}
		}
	}

	/// <summary>
	/// A mode the level does not shorten gives zero interval and value.
	/// </summary>
	public ShortenData getShortenData(VipShortenMode mode)
	{
		ShortenData data;
		return shortens.TryGetValue(mode, out data) ? data : new ShortenData();
	}
}
