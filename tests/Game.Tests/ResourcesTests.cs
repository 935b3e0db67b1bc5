// Resources, through a player whose base holds an element refinery and quartzes.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ResourcesTests : GameTest
{
	static JSONNode player
	{
		get { return SceneSystem.DATA.dataList[1][0]; }
	}

	static void run(Func<bool> done)
	{
		Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && done(), 3000));
	}

	// A player past the lessons, whom the server's store gives quartzes (which only battles and the merchant bring) and few
	// diamonds.
	static void startPastTheLessonsWith(BootServer s, string quartzes, int diamonds)
	{
		s.StartPastTheLessons();
		s.ChangeStoredPlayers(p => {
			p["elementSystem"]["quartzes"] = JsonNode.Parse(quartzes);
			p["diamonds"] = diamonds;
		});
	}

	// A tap beside the structure, then on it: its sub menu's button.
	static GameObject menu(GameObject structure, string button)
	{
		SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
		Engine.RunFrame();
		SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(structure);
		Assert.True(BootScene.RunUntil(() => GameObject.Find(button) != null, 60));
		Engine.RunFrame();
		GameObject go = GameObject.Find(button);
		UICamera.Notify(go, "OnClick", null);
		return go;
	}

	static void click(Transform root, string path)
	{
		UICamera.Notify(root.Find(path).gameObject, "OnClick", null);
	}

	static string text(Transform root, string path)
	{
		return root.Find(path).GetComponent<UILabel>().text;
	}

	static string announcement()
	{
		Engine.RunFrame();
		return UISystem.instance.transform.Find("Label (announcement)").GetComponent<UILabel>().text;
	}

	// The refinery's sub menu's element button: the element panel, on its refine tab while an element is made.
	static Transform openPanel(GameObject refinery)
	{
		menu(refinery, "Button (elementMake)");
		return UISystem.instance.transform.Find("Panel (element)(Clone)");
	}

	[Fact]
	public void RefineryTurnsQuartzesIntoElementsOnTheBoard()
	{
		using (BootServer s = new BootServer(true)) {
			startPastTheLessonsWith(s, "{\"r1\": 9, \"r2\": 3}", 5);
			// The element refinery, placed from the shop and built at once for diamonds (its sub menu's instant button);
			// finished, it plays its lesson: the element help, which its button closes.
			HomeBaseTests.buy("Button (tab1)", "ShopItem_8", Status.ID_ELEMENT_REFINERY);
			ElementSystem es = SceneSystem.DATA.elementSystem;
			run(() => es.existElementRefinery());
			GameObject refinery = GameObject.Find("GameObject (700)[0]");
			menu(refinery, "Button (instantBuild)");
			click(UISystem.instance.panelPopup.transform, "Button (action)");
			run(() => es.canGenerationElement());
			Assert.True(BootScene.RunUntil(() => GameObject.FindObjectOfType<UIElementHelp>() != null, 60));
			BootServer.PlayTheLessons();
			Assert.Null(GameObject.FindObjectOfType<UIElementHelp>());

			// Its sub menu opens the element panel on the quartz list, a row a level of the red quartzes.
			Transform panel = openPanel(refinery);
			Transform list = panel.Find("Panel (generation)/GameObject (quartzList)/Table");
			Assert.Equal("9/3", text(list, "r1/Label (count)"));

			// Level 2 needs a refinery of level 2: refused in the client.
			click(list, "r2");
			Assert.Equal(Localizable.parse("MSG_LEVEL_UP_ELEMENT_STRUCTURE").Replace("<level>", "2"), announcement());

			// Level 1 refines, and the panel turns to its refine tab: the element and its bonus beside the board's
			// empty slot of its type, which it fills; nothing to collect yet.
			click(list, "r1");
			run(() => es.getGenerationState() == ElementGenerationState.Generating);
			Assert.Equal("REFINE", panel.GetComponent<UITabController>().currentTag);
			Transform refine = panel.Find("Panel (refine)");
			ElementData made = es.generating.elementData;
			Engine.RunFrame();
			Assert.Equal(Localizable.parse("ELEMENT_RED").Replace("<level>", "1"), text(refine, "GameObject (generated)/Label (name)"));
			Assert.Equal(made.getBonusText(), text(refine, "GameObject (generated)/Label (bonus)"));
			Assert.Equal(Localizable.parse("LABEL_EMPTY_SLOT"), text(refine, "GameObject (board)/Label (name)"));
			Assert.Equal(Localizable.parse("ELEMENT_COLLECT_SET"), text(refine, "GameObject (generated)/Label (state)"));
			Assert.False(refine.Find("Button (collect)").gameObject.activeSelf);
			Assert.Equal(6, es.hasQuartzCount("r", 1));
			Assert.Equal(3, es.hasQuartzCount("r", 2));
			Assert.False(es.canGenerationElement());
			Assert.Equal(600, (int)Math.Round((es.generating.refineEnd - es.generating.refineStart).TotalSeconds));

			// Back on the list, a second one is refused while the first refines; the panel closes.
			click(panel, "Tab (generation)");
			click(list, "r1");
			Assert.Equal(Localizable.parse("MSG_ELEMENT_ALREADY_UNDERWAY"), announcement());
			click(panel, "Button (close)");

			// The refinery shows the refining time left over itself.
			UILabel time = null;
			foreach (WorldObjectTrackable bar in UISystem.instance.statusDisplayContainer.GetComponentsInChildren<WorldObjectTrackable>()) {
				if (bar.target == refinery.transform && bar.transform.Find("Label (time)") != null) time = bar.transform.Find("Label (time)").GetComponent<UILabel>();
			}
			Assert.NotEqual(string.Empty, time.text);

			// The sub menu's instant button shows the diamonds of the time left: its popup asks them, its action pays them
			// and the element is made.
			int diamonds = player["diamonds"].AsInt;
			string shown = menu(refinery, "Button (instantElementGen)").transform.Find("Panel (diamonds)/Label").GetComponent<UILabel>().text;
			Engine.RunFrame();
			Assert.Equal(shown, text(UISystem.instance.panelPopup.transform, "Button (action)/Label"));
			click(UISystem.instance.panelPopup.transform, "Button (action)");
			run(() => es.getGenerationState() == ElementGenerationState.Generated);
			Assert.Equal(diamonds - int.Parse(shown), player["diamonds"].AsInt);

			// The panel opens on the refine tab, whose button collects it onto the board: the server holds it, its power
			// counts and its bonus shows on the board's side; next and prev step through the board.
			panel = openPanel(refinery);
			refine = panel.Find("Panel (refine)");
			Assert.Equal("REFINE", panel.GetComponent<UITabController>().currentTag);
			Engine.RunFrame();
			click(refine, "Button (collect)");
			run(() => es.getGenerationState() == ElementGenerationState.NonGeneration);
			JsonNode stored = JsonNode.Parse(File.ReadAllText(s.Store))["players"].AsObject().First().Value["elementSystem"]["elements"]["r"][(string)made.slot];
			Assert.Equal((int)made.power, (int)stored["pow"]);
			Assert.Equal((int)made.power / 100f, es.elementBoard.getElementPower(made.type));
			Engine.RunFrame();
			Assert.Equal(made.getBonusText(), text(refine, "GameObject (board)/Label (bonus)"));
			Assert.False(refine.Find("GameObject (generated)").gameObject.activeSelf);
			click(refine, "GameObject (board)/Button (next)");
			Engine.RunFrame();
			Assert.Equal(es.elementBoard.getNextElementData(es.elementBoard.getElementData(made.type)).getBonusText(), text(refine, "GameObject (board)/Label (bonus)"));
			click(refine, "GameObject (board)/Button (prev)");
			Engine.RunFrame();
			Assert.Equal(made.getBonusText(), text(refine, "GameObject (board)/Label (bonus)"));

			// The next one refines; the sub menu's cancel, confirmed, stops it, and half of its quartzes come back.
			click(panel, "Tab (generation)");
			click(panel.Find("Panel (generation)/GameObject (quartzList)/Table"), "r1");
			run(() => es.getGenerationState() == ElementGenerationState.Generating);
			Assert.Equal(3, es.hasQuartzCount("r", 1));
			click(panel, "Button (close)");
			menu(refinery, "Button (cancelElementGen)");
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Panel (confirmation)") != null, 60));
			UICamera.Notify(GameObject.Find("Panel (confirmation)").transform.Find("Button (yes)").gameObject, "OnClick", null);
			run(() => es.getGenerationState() == ElementGenerationState.NonGeneration);
			Assert.Equal(3 + 1, es.hasQuartzCount("r", 1));

			// A third refines; short of the diamonds that finish it, the instant button's popup says so and nothing is paid.
			panel = openPanel(refinery);
			click(panel.Find("Panel (generation)/GameObject (quartzList)/Table"), "r1");
			run(() => es.getGenerationState() == ElementGenerationState.Generating);
			click(panel, "Button (close)");
			diamonds = player["diamonds"].AsInt;
			Assert.True(diamonds < es.generating.requireInstantDiamonds);
			menu(refinery, "Button (instantElementGen)");
			Assert.Equal(DiamondUsable.MODE_NOT_ENOUGH_DIAMONDS, UISystem.instance.panelPopup.GetComponent<DiamondUsable>().mode);
			click(UISystem.instance.panelPopup.transform, "Button (closePopup)");
			run(() => true);
			Assert.Equal(diamonds, player["diamonds"].AsInt);
			Assert.Equal(ElementGenerationState.Generating, es.getGenerationState());

			// The sub menu's board button opens the element panel on the refining element's tab; its help button
			// opens the element help, which closes.
			menu(refinery, "Button (elementBoard)");
			panel = UISystem.instance.transform.Find("Panel (element)(Clone)");
			Assert.True(panel.Find("Panel (refine)").gameObject.activeSelf);
			Assert.False(panel.Find("Panel (generation)").gameObject.activeSelf);
			click(panel, "Button (help)");
			Transform help = UISystem.instance.transform.Find("Panel (elementHelp)(Clone)");
			click(help, "Button (close)");
			Engine.RunFrame();
			Assert.True(help == null);
		}
	}

	[Fact]
	public void ARefineryYieldIsCollectedUpToTheStorageMaximumAndAFullStorageTakesNothing()
	{
		using (BootServer s = new BootServer()) {
			s.StartPastTheLessons();
			GameObject refinery = GameObject.Find("GameObject (" + Status.ID_RESOURCE_1 + ")[0]");
			GameObject light = refinery.transform.Find("Particle (light)").gameObject;
			int max = SceneSystem.DATA.getMaxResourceLevels(0)[0];

			// Time passes: in 2.5 hours the refinery makes 500; its floating light shows, and a tap on it collects.
			TimeSystem.setServerTime(At(2.5));
			Assert.True(BootScene.RunUntil(() => light.activeSelf, 60));
			UICamera.Notify(light, "OnClick", null);
			run(() => player["resource1"].AsInt > 1000);
			// (and what the seconds of the start made)
			Assert.InRange(player["resource1"].AsInt, 1000 + 500, 1000 + 510);
			Assert.NotNull(GameObject.Find("Sprite (collect)"));

			// Each 5 hours fill its pool (1000) until the storage holds its maximum: the last yield only up to it.
			while (player["resource1"].AsInt < max) {
				int before = player["resource1"].AsInt;
				SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
				TimeSystem.setServerTime(At(5));
				Assert.True(BootScene.RunUntil(() => light.activeSelf, 60));
				UICamera.Notify(light, "OnClick", null);
				run(() => player["resource1"].AsInt > before);
				Assert.Equal(Math.Min(before + 1000, max), player["resource1"].AsInt);
			}

			// Full: the tap opens the refinery's menu, whose collect is refused with a message and takes nothing.
			SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
			TimeSystem.setServerTime(At(5));
			Assert.True(BootScene.RunUntil(() => light.activeSelf, 60));
			UICamera.Notify(light, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (collect)") != null, 60));
			UICamera.Notify(GameObject.Find("Button (collect)"), "OnClick", null);
			Assert.Equal(Localizable.parse(Localizable.MSG_MAX_STORAGE_REACHED), announcement());
			run(() => true);
			Assert.Equal(max, player["resource1"].AsInt);

			// The resource panel's button shows the resource's detail: its maximum.
			UICamera.Notify(UISystem.instance.panelResourceUI.transform.Find("Button (resource1)").gameObject, "OnClick", null);
			Engine.RunFrame();
			Transform detail = UISystem.instance.panelResourceUI.transform.Find("Panel (resourceDetail)(Clone)");
			Assert.Equal(Localizable.parse("RESOURCE_DETAIL_MAX_STOCK").Replace("<max_stock>", max.ToString()), detail.Find("Label (maxStock)").GetComponent<UILabel>().text);
		}
	}
}
