// Job 3: resources, through a player whose base holds an element refinery and quartzes.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ResourcesTests : GameTest
{
	// The server stand-in keeps its players in a store file: the first start creates the player, the file then
	// gives it a built element refinery and quartzes, and the second start logs it in at home.
	static GameServer.Server startAtHomeWith(string store, string layoutEntry, string quartzes)
	{
		PlayerPrefs.DeleteAll();
		GameServer.Server server = BootScene.StartServer(store);
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		Engine.Reset();
		server.Stop();
		JsonObject file = JsonNode.Parse(File.ReadAllText(store)).AsObject();
		foreach (var player in file["players"].AsObject()) {
			player.Value["layout"].AsArray().Add(JsonNode.Parse(layoutEntry));
			player.Value["elementSystem"]["quartzes"] = JsonNode.Parse(quartzes);
		}
		File.WriteAllText(store, file.ToJsonString());
		foreach (int type in new int[] { AdvancedTutorialSystem.TYPE_BOSS_BATTLE_4, AdvancedTutorialSystem.TYPE_VIP_SHORTEN, AdvancedTutorialSystem.TYPE_ELEMENT_SYSTEM }) {
			EncryptedPlayerPrefs.SetInt("tutorial_" + type, 1);
		}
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
		GameServer.Server server = startAtHomeWith(store,
			"{\"_id\": \"refinery\", \"id\": 700, \"x\": 10, \"z\": -10, \"level\": 1, \"built\": \"2020-01-01T00:00:00Z\", \"updated\": \"2020-01-01T00:00:00Z\", \"buildExp\": 0}",
			"{\"r1\": 6, \"r2\": 3}");
		try {
			ElementSystem es = SceneSystem.DATA.elementSystem;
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
				if (bar.target == refinery) time = bar.transform.Find("Label (time)").GetComponent<UILabel>();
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
		} finally {
			Engine.Reset();
			server.Stop();
			File.Delete(store);
		}
	}
}
