/*
 * Debug panel that, each time it is enabled, shows the socket URL, the game mode and the current
 * login ID, noting when WebSocketSystem has no instance.
 */
using UnityEngine;

public class UIDebugSettings : MonoBehaviour {

	public UILabel urlLabel;
	public UILabel gameModeLabel;
	public UILabel currentIDLabel;

	void OnEnable()
	{
		if(WebSocketSystem.instance != null)
		{
			urlLabel.text = "URL : " + WebSocketSystem.instance.getURL();
		}else
		{
			urlLabel.text = "URL : (WebSocketSystem instance null)";
		}

		gameModeLabel.text = "GameMode : " + SceneSystem.GAME_MODE;
		currentIDLabel.text = "CurrentID : " + LoginSystem._id;
	}
}
