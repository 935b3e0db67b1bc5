using UnityEngine;
using SimpleJSON;

/// <summary>
/// The titan assault as the data lists hold it: the alliance's current operation (list 17, or the
/// own alliance's taStatus), the area being attacked or replayed, and the past logs (list 18).
/// </summary>
public class TitanAssaultSystem
{
	public TAOperationData taStatus = new TAOperationData(new JSONClass());
	public TALogData logData;

	public int currentTitanType;
	public int currentAreaIndex;
	public int currentAreaLevel;
	public int currentAreaPoint;
	public int currentAreaCurrentPoint;
	public int currentAreaMapID;
	public int currentAreaCameraRotate;
	/// <summary>
	/// Set when a battle pushed the area past its stored points, so the map shows it blowing up.
	/// </summary>
	public bool requestCurrentAreaExplosion;

	public void refreshFromDataList()
	{
		JSONNode operation = SceneSystem.DATA.dataList[(int)DataSystem.DataType.TitanAssault];
		if (operation == null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance] != null) {
			operation = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Alliance]["taStatus"];
		}
		taStatus = new TAOperationData(operation == null ? new JSONClass() : operation);
	}

	public void setOperation(JSONNode operation)
	{
		SceneSystem.DATA.dataList[(int)DataSystem.DataType.TitanAssault] = operation;
	}

	/// <summary>
	/// area {titanType, areaIndex, point, currentPoint, mapID, cameraRotate} of the area to attack.
	/// </summary>
	public void setArea(JSONNode area, int level)
	{
		currentTitanType = area["titanType"].AsInt;
		currentAreaIndex = area["areaIndex"].AsInt;
		currentAreaPoint = area["point"].AsInt;
		currentAreaCurrentPoint = area["currentPoint"].AsInt;
		currentAreaMapID = area["mapID"].AsInt;
		currentAreaCameraRotate = area["cameraRotate"].AsInt;
		currentAreaLevel = level;
	}

	/// <summary>
	/// Shows the past operation at the index of list 18.
	/// </summary>
	public void organizeLogData(int index)
	{
		logData = new TALogData(SceneSystem.DATA.dataList[(int)DataSystem.DataType.TitanAssaultLog][index]);
	}

	public void writeReadTABattleLogDateNow()
	{
		PlayerPrefs.SetString("TABattleLogReadDate", TimeSystem.format(TimeSystem.UtcNow));
		PlayerPrefs.Save();
	}
}
