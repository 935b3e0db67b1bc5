// Home base, through the structures the home scene lays out.
using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class HomeBaseTests : GameTest
{
	static JSONNode player
	{
		get { return SceneSystem.DATA.dataList[1][0]; }
	}

	static JSONNode entry(string _id)
	{
		foreach (JSONNode e in player["layout"].AsArray) {
			if (e["_id"].Value == _id) return e;
		}
		return null;
	}

	static void run(Func<bool> done)
	{
		Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && done(), 3000));
	}

	static int workersAt(GameObject structure)
	{
		int n = 0;
		foreach (WorkerBot bot in UnityEngine.Object.FindObjectsOfType<WorkerBot>()) {
			if (bot.isBuilding && bot.buildigTarget == structure) n++;
		}
		return n;
	}

	// The tap on a structure.
	static GameObject select(int id)
	{
		GameObject go = GameObject.Find("GameObject (" + id + ")[0]");
		SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(go);
		return go;
	}

	// A button of the sub menu that the selection opens.
	static void menu(string button)
	{
		Assert.True(BootScene.RunUntil(() => GameObject.Find(button) != null, 60));
		UICamera.Notify(GameObject.Find(button), "OnClick", null);
	}

	// The sub menu's upgrade, then the upgrade panel's button.
	static void upgrade()
	{
		menu("Button (upgrade)");
		UICamera.Notify(UISystem.instance.panelUnitUpgrade.transform.Find("Button (upgradeUnit)").gameObject, "OnClick", null);
	}

	// The home's shop button, a tab and the structure's row: the structure comes in with its build decision.
	static GameObject place(string tab, string row, int id)
	{
		UICamera.Notify(UISystem.instance.buttonShop, "OnClick", null);
		UICamera.Notify(GameObject.Find(tab), "OnClick", null);
		UICamera.Notify(GameObject.Find(row), "OnClick", null);
		Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (buildDecision)") != null, 60));
		return GameObject.Find("GameObject (" + id + ")[0]");
	}

	// The tap on the build decision's tick.
	static void tick()
	{
		UICamera.Notify(GameObject.Find("Panel (buildDecision)/Sprite (yes)"), "OnClick", null);
	}

	// A structure placed from the shop, then built by the tick.
	internal static GameObject buy(string tab, string row, int id)
	{
		GameObject structure = place(tab, row, id);
		tick();
		Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (buildDecision)") == null, 60));
		return structure;
	}

	static void press(string popupButton)
	{
		UICamera.Notify(UISystem.instance.panelPopup.transform.Find(popupButton).gameObject, "OnClick", null);
	}

	[Fact]
	public void UpgradePaysAndBuildsThenDiamondsFinishIt()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			Assert.True(AdvancedTutorialSystem.instance == null);
			// The ship bay tells of the capital ships still to unlock.
			Assert.True(BootScene.RunUntil(() => GameObject.Find("GameObject (newCapitalDisplay)") != null, 60));
			GameObject refinery = select(Status.ID_RESOURCE_1);
			string _id = refinery.GetComponent<Status>()._id;
			int diamonds = player["diamonds"].AsInt;

			// The sub menu's info shows the selected structure in the unit info panel.
			menu("Button (info)");
			Assert.True(UISystem.instance.panelUnitInfo.activeSelf);
			Assert.Equal(Status.getNameFromID(Status.ID_RESOURCE_1) + " (lv.1)", UISystem.instance.panelUnitInfo.transform.FindChild<UILabel>("Label (name)").text);

			// The sub menu's upgrade opens the upgrade panel on it; the panel's button builds the next level.
			upgrade();
			run(() => entry(_id)["level"].AsInt == 2);
			Assert.Equal(1000 - 600, player["resource2"].AsInt);
			Assert.False(TimeSystem.timeInPast(entry(_id)["built"].Value));
			Assert.Equal(2, (int)refinery.GetComponent<Status>().level);
			Assert.NotNull(refinery.GetComponent<Timable>());
			Assert.Equal(1, SceneSystem.DATA.updateCurrentConstructionAmount());
			// The workers head for the building structure.
			Assert.True(BootScene.RunUntil(() => workersAt(refinery) == 3, 60));

			// The instant button (a tap elsewhere, then on the structure again): the popup prices the time left, its
			// action button pays it.
			SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
			Engine.RunFrame();
			select(Status.ID_RESOURCE_1);
			menu("Button (instantBuild)");
			DiamondUsable popup = UISystem.instance.panelPopup.GetComponent<DiamondUsable>();
			Assert.Equal(DiamondUsable.MODE_INSTANT, popup.mode);
			Engine.RunFrame();
			int price = popup.diamondsRequired;
			Assert.Equal(DataSystem.calcDiamondCostOfTime(300), price);
			press("Button (action)");
			run(() => TimeSystem.timeInPast(entry(_id)["built"].Value));
			Assert.Equal(diamonds - price, player["diamonds"].AsInt);
			Assert.Null(refinery.GetComponent<Timable>());
			Assert.Equal(0, SceneSystem.DATA.updateCurrentConstructionAmount());
			Assert.True(BootScene.RunUntil(() => workersAt(refinery) == 0, 60));

			// Finished, the sub menu's upgrade opens the upgrade panel on it; the panel's button builds
			// (not researches) the next level, short of resource2 here.
			select(Status.ID_RESOURCE_1);
			menu("Button (upgrade)");
			Assert.True(UISystem.instance.panelUnitUpgrade.activeSelf);
			UICamera.Notify(UISystem.instance.panelUnitUpgrade.transform.Find("Button (upgradeUnit)").gameObject, "OnClick", null);
			Assert.False(UISystem.instance.panelUnitUpgrade.activeSelf);
			Assert.Equal(DiamondUsable.MODE_NOT_ENOUGH_AND_NOT_BUSY, UISystem.instance.panelPopup.GetComponent<DiamondUsable>().mode);
		}
	}

	[Fact]
	public void WhileTheWorkerBuildsAnotherBuildAsksForDiamondsAndACancelRefunds()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			GameObject refinery = select(Status.ID_RESOURCE_1);
			string _id = refinery.GetComponent<Status>()._id;
			upgrade();
			run(() => entry(_id)["level"].AsInt == 2);

			SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
			Engine.RunFrame();
			GameObject other = select(Status.ID_RESOURCE_2);
			upgrade();
			DiamondUsable popup = UISystem.instance.panelPopup.GetComponent<DiamondUsable>();
			Assert.Equal(DiamondUsable.MODE_NOT_ENOUGH_AND_BUSY, popup.mode);
			Assert.True(UISystem.instance.panelPopup.activeSelf);
			press("Button (closePopup)");
			run(() => UISystem.instance.panelPopup.GetComponent<DiamondUsable>() == null);
			Assert.Equal(1, entry(other.GetComponent<Status>()._id)["level"].AsInt);
			Assert.Equal(1000 - 600, player["resource2"].AsInt);

			// The cancel button of the building structure asks first; yes stops the build and gives half its cost back.
			select(Status.ID_RESOURCE_1);
			menu("Button (cancelBuild)");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (confirmation)") != null, 60));
			UICamera.Notify(GameObject.Find("Panel (confirmation)").transform.Find("Button (yes)").gameObject, "OnClick", null);
			run(() => entry(_id)["level"].AsInt == 1);
			Assert.Equal(1000 - 600 + 300, player["resource2"].AsInt);
			Assert.True(TimeSystem.timeInPast(entry(_id)["built"].Value));
			Assert.Equal(1, (int)refinery.GetComponent<Status>().level);
			Assert.True(GameObject.Find("Panel (confirmation)") == null);
		}
	}

	[Fact]
	public void ANewStructureIsPlacedOnAFreeSpotAndBuiltAndAMovedOneStaysMovedOnTheNextStart()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			int entries = player["layout"].Count;
			GameObject turret = place("Button (tab2)", "ShopItem_1", Status.ID_TURRET_2);
			Vector3 free = turret.transform.localPosition;
			// Dragged inside the star command, or a unit beside a refinery's centre, the tick is refused.
			Vector3 refinery = GameObject.Find("GameObject (" + Status.ID_RESOURCE_1 + ")[0]").transform.localPosition;
			foreach (Vector3 spot in new[] { new Vector3(-1, free.y, 0), new Vector3(refinery.x + 1, free.y, refinery.z) }) {
				turret.transform.localPosition = spot;
				Engine.RunFrame();
				GameObject before = GameObject.Find("Label (announcement)");
				tick();
				Assert.True(BootScene.RunUntil(() => GameObject.Find("Label (announcement)") != null && GameObject.Find("Label (announcement)") != before, 10));
				Assert.Equal("You can't build here.", GameObject.Find("Label (announcement)").GetComponent<UILabel>().text);
				Assert.NotNull(GameObject.Find("Panel (buildDecision)"));
			}
			turret.transform.localPosition = free;
			Engine.RunFrame();
			tick();
			run(() => player["layout"].Count == entries + 1);
			string _id = turret.GetComponent<Status>()._id;
			Assert.Equal(1000 - 250, player["resource2"].AsInt);

			// Time passes: the build completes and pays its experience.
			TimeSystem.setServerTime(At(1));
			run(() => entry(_id)["buildExp"].AsInt == 0);
			Assert.Null(turret.GetComponent<Timable>());

			// Selected, it shows its name and level over itself; what the drag does, and its end.
			select(8).transform.localPosition = new Vector3(-4, 0, 10);
			Engine.RunFrame();
			Engine.RunFrame();
			Assert.Equal(Localizable.parse("STATUS_LABEL_LEVEL") + " 1", GameObject.Find("GameObject (structureInfo)/Offset/Label (level)").GetComponent<UILabel>().text);
			turret.GetComponent<Draggable>().drop();
			run(() => entry(_id)["z"].AsInt == 10);

			GameTest.Clear();
			BootScene.Build();
			Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
			Assert.Equal(new Vector3(-4, 0, 10), GameObject.Find("GameObject (8)[0]").transform.localPosition);
		}
	}
}
