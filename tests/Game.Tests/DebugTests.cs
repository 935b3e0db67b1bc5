// The debug screens. SceneSystem.Awake starts every build in production; a development build sets
// its game mode after that, and with no stored player the sign-in shows the debug settings panel, whose
// search lists the server's players by name and signs the one clicked in.
using UnityEngine;
using Xunit;

public class DebugTests : GameTest
{
	[Fact]
	public void DevelopmentModeWithNoStoredPlayerShowsTheDebugSettingsPanelAndSignsAFoundPlayerIn()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			string stored = LoginSystem._id;
			Clear();
			BootScene.Build();
			SceneSystem.GAME_MODE = SceneSystem.GAME_MODE_DEVELOPMENT;
			Assert.True(BootScene.RunUntil(() => UISystem.instance != null && UISystem.instance.panelDebugSettings.activeInHierarchy, 3000));

			UIDebugSettings debug = UISystem.instance.panelDebugSettings.GetComponent<UIDebugSettings>();
			Assert.Equal("GameMode : 30", debug.gameModeLabel.text);
			Assert.Equal("CurrentID : ", debug.currentIDLabel.text);
			Assert.Equal("URL : ", debug.urlLabel.text);
			Assert.Null(GameObject.Find("Panel (titleScreen)"));
			Assert.False(UISystem.instance.panelCreatePlayerData.activeSelf);
			Assert.Equal(SceneSystem.SCENE_INITIAL, SceneSystem.SCENE);

			// The name typed and searched; the stored player's button signs it in.
			Transform panel = debug.transform.Find("Panel (playerLogin)");
			panel.Find("Input").GetComponent<UIInput>().value = BootScene.PlayerName;
			UICamera.Notify(panel.Find("Button (login)").gameObject, "OnClick", null);
			Transform grid = panel.Find("Grid (players)");
			Assert.True(BootScene.RunUntil(() => grid.childCount > 0, 600));
			Transform found = grid.GetChild(0);
			Assert.Equal(stored, found.name);
			Assert.Equal(BootScene.PlayerName, found.GetComponentInChildren<UILabel>().text);
			UICamera.Notify(found.gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.Equal(SceneSystem.SCENE_HOME, SceneSystem.SCENE);
			Assert.Equal(stored, SceneSystem.DATA.dataList[1][0]["_id"].Value);
		}
	}
}
