// Job 17: the debug screens. SceneSystem.Awake starts every build in production; a development build sets
// its game mode after that, and with no stored player the sign-in shows the debug settings panel.
using UnityEngine;
using Xunit;

public class DebugTests : GameTest
{
	[Fact]
	public void DevelopmentModeWithNoStoredPlayerShowsTheDebugSettingsPanel()
	{
		using (new BootServer()) {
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
		}
	}
}
