// Start and sign-in, through the boot scene as the start builds it.
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerIsCreatedLoggedInAndReachesTheTutorialHome()
	{
		using (new BootServer()) {
			string name = BootScene.PlayerName;
			try {
				// The name field drops the symbols typed into it.
				BootScene.PlayerName = "[b]Boot[/b]";
				BootScene.Build();
				Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			} finally {
				BootScene.PlayerName = name;
			}
			Assert.Equal(SceneSystem.SCENE_TUTORIAL_HOME, SceneSystem.SCENE);
			Assert.Equal("Boot", SceneSystem.DATA.dataList[1][0]["name"].Value);
			Assert.True(WebSocketSystem.isSentAll());
		}
	}
}
