using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// A titan assault operation {_id, titanType, opEnd, areas}; its battle is on until opEnd.
/// </summary>
public class TAOperationData
{
	public string _id;
	public int titanType;
	DateTime opEnd;
	public List<TAAreaData> areas = new List<TAAreaData>();

	public TAOperationData(JSONNode json)
	{
		_id = json["_id"].Value;
		titanType = json["titanType"].AsInt;
		opEnd = TimeSystem.parseDateTime(json["opEnd"].Value);
		foreach (JSONNode area in json["areas"].AsArray) {
			areas.Add(new TAAreaData(this, areas.Count, area));
		}
	}

	public bool isBattleActive
	{
		get { return opEnd > TimeSystem.UtcNow; }
	}

	public string getAreaName(int index)
	{
		return getAreaName(titanType, index);
	}

	/// <summary>
	/// The operation's star names its titan by its localize key.
	/// </summary>
	public static string getTitanName(int titanType, string localizeKey)
	{
		return Localizable.parse(localizeKey);
	}

	public static string getAreaName(int titanType, int area)
	{
		return Localizable.parse("TA_AREA_NAME_" + titanType + "_" + area);
	}
}
