using SimpleJSON;

/// <summary>
/// One network of Settings "sns": {url, enabled, amount (diamonds for the first visit)}.
/// </summary>
public class SNSRewardData
{
	public string url;
	public bool enabled;
	public int amount;

	public SNSRewardData(JSONNode json)
	{
		url = json["url"].Value;
		enabled = json["enabled"].AsBool;
		amount = json["amount"].AsInt;
	}
}
