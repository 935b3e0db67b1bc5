// The first tutorial from a first start to home, and the home lessons that a new player meets there.
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	// Runs frames until the first tutorial shows the phase's message; its talks run out on their own.
	static void RunToPhase(int phase)
	{
		Assert.True(BootScene.RunUntil(() => TutorialSystem._PHASE == phase && GameObject.Find("Panel (message)") != null, 9000), "phase " + TutorialSystem._PHASE);
	}

	[Fact]
	public void FirstStartPlaysTheTutorialThroughItsBattleToHome()
	{
		using (new BootServer()) {
			BootScene.Build();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.Equal(SceneSystem.SCENE_TUTORIAL_HOME, SceneSystem.SCENE);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (character)") != null, 100));
			Assert.Equal("Welcome, Commander. This station is yours now.", GameObject.Find("Panel (character)").GetComponentInChildren<UILabel>().text);

			RunToPhase(5);
			Assert.Equal(UISystem.instance.buttonShop.transform, GameObject.Find("Panel (bouncingArrow)").transform.parent);
			UICamera.Notify(UISystem.instance.buttonShop, "OnClick", null);
			RunToPhase(6);
			UICamera.Notify(GameObject.Find("ShopItem_1"), "OnClick", null);
			RunToPhase(7);
			Assert.NotNull(GameObject.Find("GameObject (8)[0]"));
			// The tap on the build decision's tick.
			UICamera.Notify(GameObject.Find("Panel (buildDecision)/Sprite (yes)"), "OnClick", null);

			// The talks run out; the base grows twice on the way, then the battle begins.
			RunToPhase(26);
			Assert.Equal(SceneSystem.SCENE_TUTORIAL_BATTLE, SceneSystem.SCENE);
			Assert.Equal(0, TutorialBattleSystem.BATTLE);
			// The tap inside the ring reaches the capital's launch.
			BattleSystem.instance.launchCapital.launch(ShipSelectable.SELECTED_CAPITAL, ReplaySystem.generateUniqueID());
			RunToPhase(27);
			// The tap on their star command, where the arrow points, sends the capital at it; its fire destroys it.
			HealthSystem starCommand = BattleSystem.instance.enemyStarCommand.GetComponent<HealthSystem>();
			UICamera.Notify(starCommand.gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => starCommand.health < starCommand.maxHealth, 300));
			Assert.True(BootScene.RunUntil(() => TutorialSystem._PHASE == 28, 2400));
			Assert.True(starCommand == null);

			Assert.True(BootScene.RunUntil(() => SceneSystem.SCENE == SceneSystem.SCENE_HOME && BootScene.Rested(), 3000));
			Assert.Equal(SceneSystem.PHASE_NONE, SceneSystem.PHASE);
			Assert.NotNull(SceneSystem.DATA.dataList[1][0]["tutorial"][TutorialSystem.DONE_KEY]);

			// Home, the lesson on the ship bay: its talks run out, then the arrow points at the ship bay. A tap elsewhere
			// selects nothing and the lesson waits; the tap on the ship bay opens its sub menu, where the arrow moves to the
			// upgrade button; its click opens the upgrade panel, where the arrow moves on, and the lesson ends by itself.
			AdvancedTutorialSystem lesson = AdvancedTutorialSystem.instance;
			Assert.Equal(AdvancedTutorialSystem.TYPE_BOSS_BATTLE_4, AdvancedTutorialSystem.TYPE);
			Assert.True(BootScene.RunUntil(() => lesson.PHASE == 4, 900));
			GameObject shipBay = GameObject.Find("GameObject (6)[0]");
			Assert.Equal(shipBay, lesson.bounceArrow.GetComponent<CameraTranslatable>().target);
			UICamera.Notify(GameObject.Find("GameObject (0)[0]"), "OnClick", null);
			for (int i = 0; i < 5; i++) Engine.RunFrame();
			Assert.Null(DragSystem.SELECTED);
			Assert.Equal(4, lesson.PHASE);
			UICamera.Notify(shipBay, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => lesson.PHASE == 6, 60));
			Assert.Equal("Button (upgrade)", lesson.bounceArrow.transform.parent.name);
			UICamera.Notify(lesson.bounceArrow.transform.parent.gameObject, "OnClick", null);
			Assert.True(UISystem.instance.panelUnitUpgrade.activeSelf);
			Assert.True(BootScene.RunUntil(() => lesson.PHASE == 8, 60));
			Assert.Equal("Button (upgradeUnit)", lesson.bounceArrow.transform.parent.name);
			// Then the VIP lesson's talks; both are saved, and once the player idles the guide opens.
			Assert.True(BootScene.RunUntil(() => AdvancedTutorialSystem.TYPE == AdvancedTutorialSystem.TYPE_VIP_SHORTEN, 300));
			Assert.True(BootScene.RunUntil(() => AdvancedTutorialSystem.instance == null && WebSocketSystem.isSentAll(), 1200));
			Assert.NotNull(SceneSystem.DATA.dataList[1][0]["tutorial"]["tutorial_" + AdvancedTutorialSystem.TYPE_BOSS_BATTLE_4]);
			Assert.True(EncryptedPlayerPrefs.HasKey("tutorial_" + AdvancedTutorialSystem.TYPE_VIP_SHORTEN));
			Assert.Equal(Inputs.MODE_NORMAL, Inputs.MODE);
			Assert.Equal(0, UISystem.blockingUICount);
			Assert.True(BootScene.RunUntil(() => UIGuideWindow.isOpend, 600));

			// In French (the game restarts in it), the settings' replay starts it again, its talks in that language.
			UISettingsSystem settings = UISystem.instance.panelSettings.GetComponent<UISettingsSystem>();
			UICamera.Notify(GameObject.Find("Panel (sideMenu)/Button (settings)"), "OnClick", null);
			Engine.RunFrame();
			UICamera.Notify(settings.transform.Find("GameObject (settings)/Button (language)").gameObject, "OnClick", null);
			UICamera.Notify(settings.transform.Find("GameObject (language)/GameObject (grid)/French").gameObject, "OnClick", null);
			UICamera.Notify(UISystem.instance.GetComponentInChildren<UICommonConfirm>().transform.Find("GameObject (buttons)/Button (yes)").gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.Equal("fr", Localizable.SELECTED_LANGUAGE);
			settings = UISystem.instance.panelSettings.GetComponent<UISettingsSystem>();
			UICamera.Notify(GameObject.Find("Panel (sideMenu)/Button (settings)"), "OnClick", null);
			Engine.RunFrame();
			UICamera.Notify(settings.transform.Find("GameObject (settings)/Button (tutorialReplay)").gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (character)") != null, 300));
			Assert.Equal(SceneSystem.SCENE_TUTORIAL_HOME, SceneSystem.SCENE);
			Assert.Equal(0, TutorialSystem._PHASE);
			Assert.Equal("Welcome, Commander. This station is yours now.", GameObject.Find("Panel (character)").GetComponentInChildren<UILabel>().text);
		}
	}

	[Fact]
	public void AStartStoppedInTheMiddleResumesAtItsPhase()
	{
		using (new BootServer()) {
			BootScene.Build();
			RunToPhase(5);
			GameTest.Clear();
			BootScene.Build();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.Equal(SceneSystem.SCENE_TUTORIAL_HOME, SceneSystem.SCENE);
			RunToPhase(5);
			Assert.Equal("Tap the shop.", GameObject.Find("Panel (message)").GetComponentInChildren<UILabel>().text);
		}
	}
}
