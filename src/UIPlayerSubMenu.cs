using System;
using UnityEngine;

/// <summary>
/// Pop-up list of actions on another player, one button per entry of its button list, opened beside
/// the button that asked for it. Any choice closes it and then raises onClick.
/// </summary>
public class UIPlayerSubMenu : MonoBehaviour
{
	public enum Align
	{
		LEFT,
		RIGHT,
	}

	private const float BUTTON_WIDTH = 200f;
	private const float BUTTON_HEIGHT = 60f;

	public event Action onClick;

	private string playerID;

	public static UIPlayerSubMenu create(string playerID, GameObject parent, Align align, string[] buttonList, int depth)
	{
		GameObject go = new GameObject("Panel (playerSubMenu)");
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		go.AddComponent<UIPanel>().depth = depth;
		UIPlayerSubMenu menu = go.AddComponent<UIPlayerSubMenu>();
		menu.playerID = playerID;

		// The buttons hang below the opening point, on the side that align names.
		float x = (align == Align.RIGHT) ? BUTTON_WIDTH * 0.5f : -BUTTON_WIDTH * 0.5f;
		for (int i = 0; i < buttonList.Length; i++) {
			GameObject button = new GameObject(buttonList[i]);
			button.transform.parent = go.transform;
			button.transform.localPosition = new Vector3(x, -BUTTON_HEIGHT * i, 0f);
			button.transform.localScale = Vector3.one;
			button.AddComponent<UILabel>().text = buttonList[i];
			EventDelegate.Set(button.AddComponent<UIButton>().onClick, menu.buttonClickHandler);
		}
		return menu;
	}

	public void buttonClickHandler()
	{
		switch (UIButton.current.gameObject.name) {
		case "Profile":
			SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (profile)").GetComponent<Profile>().open(playerID);
			break;
		case "Visit":
			SceneSystem.DATA.getPlayerByUid(playerID, "player", SceneSystem.SCENE_VISIT);
			break;
		// What UIMembersListable offers the leader and sub-leaders on a member's row.
		case "Promote to Leader":
			SceneSystem.DATA.changeAllianceMemberRank(playerID, UIAllianceSystem.ALLIANCE_MEMBER_TYPE_LEADER);
			break;
		case "Promote to SubLeader":
			SceneSystem.DATA.changeAllianceMemberRank(playerID, UIAllianceSystem.ALLIANCE_MEMBER_TYPE_SUBLEADER);
			break;
		case "Demote to member":
			SceneSystem.DATA.changeAllianceMemberRank(playerID, UIAllianceSystem.ALLIANCE_MEMBER_TYPE_NORMAL);
			break;
		case "Kick Out":
			SceneSystem.DATA.kickOutAllianceMember(playerID);
			break;
		}
		Destroy(gameObject);
		if (onClick != null) {
			onClick();
		}
	}
}
