// Job 15: the advanced tutorial as a new player meets it at home.
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	[Fact]
	public void NewCapitalLessonShowsTheShipBayAndWaitsForItsTap()
	{
		using (BootServer s = new BootServer()) {
			s.StartAtHome();
			AdvancedTutorialSystem lesson = AdvancedTutorialSystem.instance;
			Assert.Equal(AdvancedTutorialSystem.TYPE_BOSS_BATTLE_4, AdvancedTutorialSystem.TYPE);
			Assert.Equal(Inputs.INPUT_DISABLED, Inputs.MODE);

			Assert.True(BootScene.RunUntil(() => lesson.PHASE == 2, 600));
			Assert.Equal(21f, PinchView.ZOOM);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (character)") != null, 100));
			Assert.Contains(Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_8"), GameObject.Find("Panel (character)").GetComponentInChildren<UILabel>().text);

			// The messages run out on their own; then the arrow points at the ship bay.
			Assert.True(BootScene.RunUntil(() => lesson.PHASE == 4, 600));
			Assert.Null(GameObject.Find("Panel (character)"));
			Assert.Equal("GameObject (6)[0]", lesson.target.name);
			Assert.Equal("Panel (bouncingArrow)", lesson.bounceArrow.name);
			Assert.True(UISystem.blockingUICount > 0);
			for (int i = 0; i < 60; i++) Engine.RunFrame();
			Assert.Equal(4, lesson.PHASE);
		}
	}

	[Fact]
	public void LessonDoneOnTheServerIsSkippedAndTheIdleGuideFollowsTheLast()
	{
		using (BootServer s = new BootServer()) {
			s.StartAtHome();
			// Saved on the server only, as after playing it on another device.
			AdvancedTutorialSystem.saveTutorial(AdvancedTutorialSystem.TYPE_BOSS_BATTLE_4, 2);
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 300));
			// The program starts again.
			Engine.Reset();
			SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
			SceneSystem.PHASE = SceneSystem.PHASE_NONE;
			BootScene.Build();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));

			Assert.True(EncryptedPlayerPrefs.HasKey("tutorial_" + AdvancedTutorialSystem.TYPE_BOSS_BATTLE_4));
			Assert.Equal(AdvancedTutorialSystem.TYPE_VIP_SHORTEN, AdvancedTutorialSystem.TYPE);
			// The lesson's messages run out, it is saved and the system leaves; the guide opens once the player idles.
			Assert.True(BootScene.RunUntil(() => AdvancedTutorialSystem.instance == null, 1200));
			Assert.True(BootScene.RunUntil(() => UIGuideWindow.isOpend, 300));
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 300));
			Assert.NotNull(SceneSystem.DATA.dataList[1][0]["tutorial"]["tutorial_" + AdvancedTutorialSystem.TYPE_VIP_SHORTEN]);
			UIGuideWindow guide = Object.FindObjectOfType<UIGuideWindow>();
			Assert.Contains(Localizable.parse("GUIDE_BUILD_BUILDING"), guide.transform.FindChild<UILabel>("Label (message)").text);
		}
	}
}
