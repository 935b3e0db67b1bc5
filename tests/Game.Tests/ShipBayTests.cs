// The star command's level-up and the capital's repairs.
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipBayTests : GameTest
{
	static void click(string name)
	{
		UICamera.Notify(GameObject.Find(name), "OnClick", null);
	}

	static void tap(string name)
	{
		SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(GameObject.Find(name));
	}

	[Fact]
	public void FinishedStarCommandUpgradeShowsTheLevelUpWithWhatItUnlocks()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			// The star command's sub menu and upgrade panel, buying the 1000 resources it lacks as the popup offers;
			// then its sub menu's instant build and that popup's action.
			tap("GameObject (0)[0]");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (upgrade)") != null, 60));
			click("Button (upgrade)");
			click("Button (upgradeUnit)");
			click("Panel (popup)/Button (action)");
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 600));
			// A tap beside it, then on it again: the menu of the building star command.
			SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
			Engine.RunFrame();
			tap("GameObject (0)[0]");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (instantBuild)") != null, 60));
			click("Button (instantBuild)");
			click("Panel (popup)/Button (action)");
			Assert.True(BootScene.RunUntil(() => Object.FindObjectOfType<UISCLevelUp>() != null, 600));
			Assert.Equal(2, SceneSystem.DATA.getStarCommandLevel(0));
			Transform panel = Object.FindObjectOfType<UISCLevelUp>().transform.Find("root");
			Assert.Equal(Localizable.parse("MSG_UNLOCKED_SC_LEVEL").Replace("<level>", "2"), panel.Find("GameObject (level)/Label (level)").GetComponent<UILabel>().text);
			string[] items = panel.Find("NewItemRoot").Cast<Transform>().Where(t => t.gameObject.activeSelf)
				.Select(t => t.Find("Sprite").GetComponent<UISprite>().spriteName + " " + t.Find("Label").GetComponent<UILabel>().text).ToArray();
			Assert.Contains(UISystem.structureIconFromID(Status.ID_STORAGE_3) + " NEW", items);
			Assert.Contains(UISystem.structureIconFromID(Status.ID_DRONE_2) + " NEW", items);
			Assert.Contains(UISystem.structureIconFromID(Status.ID_TURRET_2) + " x1", items);
			// 5 diamonds for the resources, 3 for the 600 seconds.
			Assert.Equal(42, SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt);

			// Closed, it slides out and shows the drone that the level unlocks.
			click("Panel (scLevelUp)/Button (close)");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (newDrone)") != null && GameObject.Find("Panel (scLevelUp)") == null, 600));
			Assert.Equal(Localizable.parse("STRUCTURE_NAME_DRONE_ROCKET"), GameObject.Find("Panel (newDrone)/root/Label (name)").GetComponent<UILabel>().text);
			click("Panel (newDrone)/Button (close)");
			Engine.RunFrame();
			Assert.Null(GameObject.Find("Panel (newDrone)"));
		}
	}

	[Fact]
	public void CapitalLeftDamagedByABattleShowsItsRepairsAtHomeAndIsRepairedAtOnceForDiamonds()
	{
		using (BootServer s = new BootServer()) {
			// The player attacks a base found on the map; the mortar fires on the capital, which waits where it warped in,
			// until the player retreats with a quarter of its health gone (a hit more as it leaves); the result panel's
			// button goes home.
			BattleResultSystem result = BattleTests.Attack(s);
			HealthSystem health = result.capital.GetComponent<HealthSystem>();
			Assert.True(BootScene.RunUntil(() => health.health <= 1500f, 1500));
			BattleTests.Retreat();
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay && WebSocketSystem.isSentAll(), 3000));
			Assert.True(result.retreat);
			BattleTests.Home();
			Assert.InRange(CapitalRepairsSystem.getCapitalHealthPercent(Status.ID_CAPITAL_1), 68f, 76f);
			// Home opens on the map; its galaxy button (which takes a click only half a second after the last switch) shows
			// the base.
			Assert.True(GalaxySystem.instance.viewGalaxy);
			Assert.True(BootScene.RunUntil(() => {
				UICamera.Notify(UISystem.instance.buttonGalaxyView, "OnClick", null);
				return !GalaxySystem.instance.viewGalaxy;
			}, 60));

			GameObject capital = GameObject.Find("GameObject (100)[0]");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("GameObject (repairsMeter)") != null, 60));
			Assert.NotNull(capital.GetComponent<CapitalRepairsSystem>());

			// Its sub menu's instant repair, then the popup's action.
			int diamonds = SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt;
			tap("GameObject (100)[0]");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (instantRepair)") != null, 60));
			click("Button (instantRepair)");
			Assert.Equal(Localizable.parse("DIAMONDS_INSTANT_RECOVERY_MSG"), GameObject.Find("Panel (popup)/Label (message)").GetComponent<UILabel>().text);
			click("Panel (popup)/Button (action)");
			Assert.True(BootScene.RunUntil(() => capital.GetComponent<CapitalRepairsSystem>() == null, 600));
			Assert.Equal(100f, CapitalRepairsSystem.getCapitalHealthPercent(Status.ID_CAPITAL_1));
			Assert.Null(GameObject.Find("GameObject (repairsMeter)"));
			// About 150 seconds of repairs at 240 seconds a diamond.
			Assert.Equal(diamonds - 1, SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt);
		}
	}
}
