// Job 3: resources, through a player whose base holds an element refinery and quartzes.
using System;
using System.IO;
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

	static void played()
	{
		foreach (int type in new int[] { AdvancedTutorialSystem.TYPE_BOSS_BATTLE_4, AdvancedTutorialSystem.TYPE_VIP_SHORTEN, AdvancedTutorialSystem.TYPE_ELEMENT_SYSTEM }) {
			EncryptedPlayerPrefs.SetInt("tutorial_" + type, 1);
		}
	}

	static void run(Func<bool> done)
	{
		Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && done(), 3000));
	}

	// The server stand-in keeps its players in a store file: the first start creates the player, the file then
	// gives it quartzes (which only battles and the merchant bring), and the second start logs it in at home.
	static GameServer.Server startAtHomeWith(string store, string quartzes)
	{
		PlayerPrefs.DeleteAll();
		GameServer.Server server = BootScene.StartServer(store);
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		Engine.Reset();
		server.Stop();
		JsonObject file = JsonNode.Parse(File.ReadAllText(store)).AsObject();
		foreach (var p in file["players"].AsObject()) {
			p.Value["elementSystem"]["quartzes"] = JsonNode.Parse(quartzes);
		}
		File.WriteAllText(store, file.ToJsonString());
		played();
		SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
		SceneSystem.PHASE = SceneSystem.PHASE_NONE;
		server = BootScene.StartServer(store);
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		Assert.Equal(SceneSystem.SCENE_HOME, SceneSystem.SCENE);
		return server;
	}

	// A tap beside the structure, then on it: its sub menu's button.
	static void menu(GameObject structure, string button)
	{
		SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
		Engine.RunFrame();
		SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(structure);
		Assert.True(BootScene.RunUntil(() => GameObject.Find(button) != null, 60));
		UICamera.Notify(GameObject.Find(button), "OnClick", null);
	}

	static void click(Transform root, string path)
	{
		UICamera.Notify(root.Find(path).gameObject, "OnClick", null);
	}

	static string announcement()
	{
		Engine.RunFrame();
		return UISystem.instance.transform.Find("Label (announcement)").GetComponent<UILabel>().text;
	}

	[Fact]
	public void RefineryTurnsQuartzesIntoAnElementOneAtATime()
	{
		string store = Path.GetTempFileName();
		File.Delete(store);
		GameServer.Server server = startAtHomeWith(store, "{\"r1\": 6, \"r2\": 3}");
		try {
			// The element refinery, placed from the shop and built at once for diamonds (its sub menu's instant button).
			HomeBaseTests.buy("Button (tab1)", "ShopItem_8", Status.ID_ELEMENT_REFINERY);
			ElementSystem es = SceneSystem.DATA.elementSystem;
			run(() => es.existElementRefinery());
			GameObject refinery = GameObject.Find("GameObject (700)[0]");
			menu(refinery, "Button (instantBuild)");
			click(UISystem.instance.panelPopup.transform, "Button (action)");
			run(() => es.canGenerationElement());

			// Its sub menu opens the element panel on the quartz list, a row a level of the red quartzes.
			menu(refinery, "Button (elementMake)");
			Transform panel = UISystem.instance.transform.Find("Panel (element)(Clone)");
			Transform list = panel.Find("Panel (generation)/GameObject (quartzList)/Table");
			Assert.Equal("6/3", list.Find("r1/Label (count)").GetComponent<UILabel>().text);

			// Level 2 needs a refinery of level 2: refused in the client.
			click(list, "r2");
			Assert.Equal(Localizable.parse("MSG_LEVEL_UP_ELEMENT_STRUCTURE").Replace("<level>", "2"), announcement());

			// Level 1 refines, and the panel turns to its refine tab.
			click(list, "r1");
			Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && es.getGenerationState() == ElementGenerationState.Generating, 3000));
			Assert.Equal("REFINE", panel.GetComponent<UITabController>().currentTag);
			Assert.Equal(3, es.hasQuartzCount("r", 1));
			Assert.Equal(3, es.hasQuartzCount("r", 2));
			Assert.Equal(1, (int)es.generating.elementData.level);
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

			// The refinery's sub menu opens the element panel on the refining element's tab.
			menu(refinery, "Button (elementBoard)");
			panel = UISystem.instance.transform.Find("Panel (element)(Clone)");
			Assert.Equal("REFINE", panel.GetComponent<UITabController>().currentTag);
			Assert.True(panel.Find("Panel (refine)").gameObject.activeSelf);
			Assert.False(panel.Find("Panel (generation)").gameObject.activeSelf);
			// Its help button opens the element help, which closes.
			UICamera.Notify(panel.Find("Button (help)").gameObject, "OnClick", null);
			Transform help = UISystem.instance.transform.Find("Panel (elementHelp)(Clone)");
			UICamera.Notify(help.Find("Button (close)").gameObject, "OnClick", null);
			Engine.RunFrame();
			Assert.True(help == null);
		} finally {
			Engine.Reset();
			server.Stop();
			File.Delete(store);
		}
	}

	[Fact]
	public void ARefineryYieldIsCollectedUpToTheStorageMaximumAndAFullStorageTakesNothing()
	{
		using (BootServer s = new BootServer()) {
			played();
			s.StartAtHome();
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
