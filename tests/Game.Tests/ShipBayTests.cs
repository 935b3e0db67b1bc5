// Job 5: the star command's level-up and the capital's repairs.
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipBayTests : GameTest
{
	[Fact]
	public void FinishedStarCommandUpgradeShowsTheLevelUpWithWhatItUnlocks()
	{
		using (BootServer s = new BootServer()) {
			s.StartAtHome();
			// The player goes through the home lessons; a build finishes only with none running.
			while (AdvancedTutorialSystem.instance != null) {
				AdvancedTutorialSystem.instance.nextTutorial(AdvancedTutorialSystem.TYPE);
				Engine.RunFrame();
			}
			Buildable starCommand = GameObject.Find("GameObject (0)[0]").GetComponent<Buildable>();
			// What the instant upgrade popup's confirm button runs.
			starCommand.requestConstructionAndInstantCompletion();

			Assert.True(BootScene.RunUntil(() => Object.FindObjectOfType<UISCLevelUp>() != null, 600));
			Assert.Equal(2, SceneSystem.DATA.getStarCommandLevel(0));
			Transform panel = Object.FindObjectOfType<UISCLevelUp>().transform.Find("root");
			Assert.Equal(Localizable.parse("MSG_UNLOCKED_SC_LEVEL").Replace("<level>", "2"), panel.Find("GameObject (level)/Label (level)").GetComponent<UILabel>().text);
			string[] items = panel.Find("NewItemRoot").Cast<Transform>().Where(t => t.gameObject.activeSelf)
				.Select(t => t.Find("Sprite").GetComponent<UISprite>().spriteName + " " + t.Find("Label").GetComponent<UILabel>().text).ToArray();
			Assert.Contains(UISystem.structureIconFromID(Status.ID_STORAGE_3) + " NEW", items);
			Assert.Contains(UISystem.structureIconFromID(Status.ID_DRONE_2) + " NEW", items);
			Assert.Contains(UISystem.structureIconFromID(Status.ID_TURRET_2) + " x1", items);
		}
	}

	[Fact]
	public void CapitalLeftDamagedByABattleShowsItsRepairsAtHomeAndIsRepairedAtOnceForDiamonds()
	{
		using (BootServer s = new BootServer()) {
			s.StartAtHome();
			// The player attacks a base found at random and loses, the capital left with a quarter of its health;
			// the result is saved as the battle result saves it, and the player goes home.
			SceneSystem.DATA.pullRandomPlayer();
			Assert.True(BootScene.RunUntil(() => SceneSystem.DATA.dataList[2] != null && WebSocketSystem.isSentAll(), 600));
			Hashtable send = new Hashtable();
			send["didWin"] = BattleResultSystem.LOSE;
			send["capital"] = Status.ID_CAPITAL_1;
			send["repairDate"] = CapitalRepairsSystem.setCapitalRepairDate(500f, 2000f);
			SceneSystem.DATA.saveBattleResult(send);
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 600));
			UISystem.instance.onBackFromBattle();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.InRange(CapitalRepairsSystem.getCapitalHealthPercent(Status.ID_CAPITAL_1), 24f, 26f);

			GameObject capital = GameObject.Find("GameObject (100)[0]");
			Engine.RunFrame();
			Assert.NotNull(capital.GetComponent<CapitalRepairsSystem>());
			Assert.NotNull(GameObject.Find("GameObject (repairsMeter)"));

			int diamonds = SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt;
			capital.GetComponent<Buildable>().requestInstantRepairs();
			Assert.True(BootScene.RunUntil(() => capital.GetComponent<CapitalRepairsSystem>() == null, 600));
			Assert.Equal(100f, CapitalRepairsSystem.getCapitalHealthPercent(Status.ID_CAPITAL_1));
			Assert.Null(GameObject.Find("GameObject (repairsMeter)"));
			// 450 seconds of repairs at 240 seconds a diamond.
			Assert.Equal(diamonds - 2, SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt);
		}
	}
}
