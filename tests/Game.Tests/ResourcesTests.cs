// Job 3: resources, through a player whose base holds an element refinery and quartzes.
using System;
using System.IO;
using System.Reflection;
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

	// A row of the quartz list as UIQuartzList makes it for a color and level.
	static UIQuartz quartzRow(string color, int level)
	{
		GameObject row = new GameObject("Quartz");
		UIQuartz quartz = row.AddComponent<UIQuartz>();
		foreach (FieldInfo f in typeof(UIQuartz).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)) {
			if (f.IsDefined(typeof(SerializeField))) {
				GameObject child = new GameObject(f.Name);
				child.transform.parent = row.transform;
				f.SetValue(quartz, child.AddComponent(f.FieldType));
			}
		}
		UITabController tabs = row.GetComponentInChildren<UITabController>();
		typeof(UITabController).GetField("tabs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tabs, new UITabController.TabPanelPair[0]);
		ElementSystem es = SceneSystem.DATA.elementSystem;
		quartz.setData(color, level, es.hasQuartzCount(color, level), es.getElementGenTime(level), es.quartzToElement);
		return quartz;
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
			SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
			Engine.RunFrame();
			SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(GameObject.Find("GameObject (700)[0]"));
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (instantBuild)") != null, 60));
			UICamera.Notify(GameObject.Find("Button (instantBuild)"), "OnClick", null);
			UICamera.Notify(UISystem.instance.panelPopup.transform.Find("Button (action)").gameObject, "OnClick", null);
			run(() => es.canGenerationElement());
			Assert.True(es.canGenerationElement());

			// Level 2 needs a refinery of level 2: refused in the client.
			quartzRow("r", 2).onClick();
			Assert.Equal(Localizable.parse("MSG_LEVEL_UP_ELEMENT_STRUCTURE").Replace("<level>", "2"), announcement());

			quartzRow("r", 1).onClick();
			Assert.True(BootScene.RunUntil(() => WebSocketSystem.isSentAll() && es.getGenerationState() == ElementGenerationState.Generating, 3000));
			Assert.Equal(3, es.hasQuartzCount("r", 1));
			Assert.Equal(3, es.hasQuartzCount("r", 2));
			Assert.Equal(1, (int)es.generating.elementData.level);
			Assert.False(es.canGenerationElement());
			Assert.Equal(600, (int)Math.Round((es.generating.refineEnd - es.generating.refineStart).TotalSeconds));

			quartzRow("r", 1).onClick();
			Assert.Equal(Localizable.parse("MSG_ELEMENT_ALREADY_UNDERWAY"), announcement());

			// The refinery shows the refining time left over itself.
			Transform refinery = GameObject.Find("GameObject (700)[0]").transform;
			UILabel time = null;
			foreach (WorldObjectTrackable bar in UISystem.instance.statusDisplayContainer.GetComponentsInChildren<WorldObjectTrackable>()) {
				if (bar.target == refinery && bar.transform.Find("Label (time)") != null) time = bar.transform.Find("Label (time)").GetComponent<UILabel>();
			}
			Assert.NotEqual(string.Empty, time.text);

			// The refinery's sub menu opens the element panel on the refining element's tab.
			SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(refinery.gameObject);
			Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (elementBoard)") != null, 60));
			UICamera.Notify(GameObject.Find("Button (elementBoard)"), "OnClick", null);
			Transform panel = UISystem.instance.transform.Find("Panel (element)(Clone)");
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
