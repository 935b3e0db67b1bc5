// Job 1: start and sign-in, through the boot scene as the start builds it.
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerIsCreatedLoggedInAndReachesTheTutorialHome()
	{
		using (new BootServer()) {
			BootScene.Build();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.Equal(SceneSystem.SCENE_TUTORIAL_HOME, SceneSystem.SCENE);
			Assert.Equal(BootScene.PlayerName, SceneSystem.DATA.dataList[1][0]["name"].Value);
			Assert.True(WebSocketSystem.isSentAll());
		}
	}
}
