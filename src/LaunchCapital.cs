/*
 * Puts the player's capital ship, or a capital from the PlayerAliment data, onto the stage. Each
 * method adds a Warpable to the world object and sets it up for a player-alliance ship with
 * shipIndex -1. The regular launch also records a replay event when replay recording is on.
 */
using UnityEngine;
using SimpleJSON;

///<summary>
///<para>CapitalをSTAGEに出す</para>
///</summary>
public class LaunchCapital
{
	public BattleSystem parent;
	public Vector3 dropShipTouchPoint = Vector3.zero;

	public LaunchCapital(BattleSystem parent)
	{
		this.parent = parent;
	}

	public void launch(int dropShipID, string uniqueID)
	{
		GameObject playerCS = SceneSystem.WORLD;

		Warpable warpable = playerCS.AddComponent<Warpable>();
		warpable.uniqueID = uniqueID;
		warpable.shipIndex = -1;
		warpable.shipID = dropShipID;
		warpable.shipAlliance = Status.TYPE_PLAYER;
		// The touch point is stored relative to the world object's local position, and only its x
		// and z go into the replay record.
		warpable.location = (dropShipTouchPoint - playerCS.transform.localPosition);

		if(ReplaySystem.isRecordingEvents()){
			ReplaySystem.recordLaunchCapitalEvent(dropShipID, uniqueID, dropShipTouchPoint.x, dropShipTouchPoint.z );
		}
	}

	public void launchAliment(string uniqueID)
	{
		int shipID = -1;
		if(SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment] != null){
			JSONNode data = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PlayerAliment];
			if(data.Count != 0 && data[0]["layout"] != null){
				JSONNode layouts = data[0]["layout"];
				for(int i=0;i < layouts.Count;i++){
					int tmpId = layouts[i]["id"].AsInt;
					// Only the first capital-type id in the layout is used; if none is found,
					// nothing is launched.
					if(Status.getIDType(tmpId) == Status.ID_TYPE_CAPITAL){
						shipID = tmpId;
						break;
					}
				}
			}
		}

		if(shipID != -1){
			GameObject playerPuppetCS = SceneSystem.WORLD;
			Warpable warpable = playerPuppetCS.AddComponent<Warpable>();
			warpable.uniqueID = uniqueID;
			warpable.shipIndex = -1;
			warpable.shipID = shipID;
			warpable.shipAlliance = Status.TYPE_PLAYER;
			warpable.isAliment = true;
			warpable.location = Vector3.zero;
		}
	}
}
