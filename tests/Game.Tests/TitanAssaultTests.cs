// Titan assault. The alliance's titan on the map starts its operation, whose map shows its areas; a battle on an
// area destroys its structures for their points, once each; the saved results show in the titan assault log, and once
// every area is destroyed the reward robot pays the reward.
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class TitanAssaultTests : GameTest
{
	static void settle()
	{
		Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 600));
	}

	static UILabel label(Transform root, string path)
	{
		return root.Find(path).GetComponent<UILabel>();
	}

	static void click(Transform root, string path)
	{
		UICamera.Notify(root.Find(path).gameObject, "OnClick", null);
	}

	// The titan's star on the galaxy map, open at home: the titan assault map (scene 12).
	static UITAMap openTitanMap(JSONNode titan)
	{
		GalaxySystem galaxy = SceneSystem.WORLD.GetComponent<GalaxySystem>();
		GalaxyMapTests.tap(galaxy, galaxy.findStarGameObject(titan["area"].AsInt, titan["index"].AsInt));
		UITAMap map = null;
		Assert.True(BootScene.RunUntil(() => (map = Object.FindObjectOfType<UITAMap>()) != null && area(map, 0) != null
			&& SceneTransition.getWipeState() == SceneTransition.WipeState.EMPTY, 600));
		return map;
	}

	static Transform area(UITAMap map, int index)
	{
		return map.transform.Find("Table/" + index.ToString("D2"));
	}

	// The click on an area of the map starts its battle; the attack (with the missing resource1 bought through the
	// popup, if any) and the capital's drop.
	static BattleResultSystem attack(UITAMap map, int index)
	{
		UICamera.Notify(area(map, index).gameObject, "OnClick", null);
		Assert.True(BootScene.RunUntil(() => TABattleSystem.instance != null && LayoutSystem.instance != null && LayoutSystem.instance.isCreatedLayout, 3000));
		click(UISystem.instance.transform, "Panel (dropShipUI)/Panel (scout)/Button (attackBase)");
		if (UISystem.instance.panelPopup.activeInHierarchy) click(UISystem.instance.transform, "Panel (popup)/Button (action)");
		BattleResultSystem result = BattleTests.Drop();
		BattleTests.Seek(result);
		return result;
	}

	// The result saved, its panel's button goes back to the galaxy map.
	static void end(BattleResultSystem result)
	{
		Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay && WebSocketSystem.isSentAll(), 6000));
		click(UISystem.instance.GetComponentInChildren<UIBattleResult>().transform, "Button (endResult)");
		Assert.True(BootScene.RunUntil(() => BootScene.Rested() && UISystem.instance.buttonTALog.activeInHierarchy, 3000));
	}

	[Fact]
	public void TheAreasAreAttackedFromTheMapEachStructureCountsOnceAndTheEndedOperationsRewardIsClaimed()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			DataSystem data = SceneSystem.DATA;
			// The player leads an alliance; the tap on its titan's star starts the operation.
			AllianceTests.click(AllianceTests.createAlliance("Titans"), "Button (closeAlliance)");
			JSONNode titan = data.dataList[8]["taMap"][0];
			// The resource base keeps its own star beside the titan's.
			Assert.Equal("event1", GalaxyMapTests.openMap().findStarGameObject(1, 6).GetComponent<GalaxyStar>().type);
			UITAMap map = openTitanMap(titan);
			Assert.Equal(titan["_id"].Value, data.titanAssaultSystem.taStatus._id);
			Assert.True(data.titanAssaultSystem.taStatus.isBattleActive);

			// The map shows the operation's areas.
			Assert.Equal(TAOperationData.getAreaName(1, 0), label(area(map, 0), "Label (name)").text);
			Assert.Equal("0 / 100", label(area(map, 0), "Label (point)").text);
			Assert.Equal(TAOperationData.getAreaName(1, 1), label(area(map, 1), "Label (name)").text);
			Assert.Equal("0 / 60", label(area(map, 1), "Label (point)").text);

			// The core: the tap on its turret sends the capital at it, and the retreat follows its fall.
			BattleResultSystem result = attack(map, 0);
			Assert.Equal(0, TABattleSystem.instance.currentPoint);
			UICamera.Notify(Status.getAllStatusObject().First(status => status.id == Status.ID_TURRET_2).gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => TABattleSystem.instance.currentPoint == 40, 3000));
			BattleTests.Retreat();
			end(result);
			map = openTitanMap(titan);
			Assert.Equal("40 / 100", label(area(map, 0), "Label (point)").text);
			Assert.Equal(0.6f, area(map, 0).Find("Sprite (health)").GetComponent<UISprite>().fillAmount, 3);

			// The next battle on the core finds the turret destroyed: only the star command's points are added.
			result = attack(map, 0);
			Assert.DoesNotContain(Status.getAllStatusObject(), status => status.id == Status.ID_TURRET_2);
			end(result);
			Assert.Equal(BattleResultSystem.WIN, result.result);
			map = openTitanMap(titan);
			Assert.Equal("100 / 100", label(area(map, 0), "Label (point)").text);

			// The destroyed core starts nothing.
			UICamera.Notify(area(map, 0).gameObject, "OnClick", null);
			for (int i = 0; i < 30; i++) Engine.RunFrame();
			Assert.Equal(SceneSystem.SCENE_TA_MAP, SceneSystem.SCENE);
			Assert.True(WebSocketSystem.isSentAll());

			// The last area destroyed ends the operation.
			end(attack(map, 1));
			Assert.False(data.titanAssaultSystem.taStatus.isBattleActive);

			// The galaxy map's log button shows the titan assault log: the operation, then its battles, the last first.
			click(UISystem.instance.transform, "Button (TALog)");
			UITABattleLog log = UITABattleLog.instance;
			Transform operation = log.transform.Find("GameObject (pastLogList)/Table/0000");
			Assert.Equal("160 / 160", label(operation, "Label (point)").text);
			UICamera.Notify(operation.gameObject, "OnClick", null);
			Transform battle = log.transform.Find("GameObject (logList)/Table/0000");
			Assert.Equal(Localizable.parse("MSG_AREA_DESTROYED").Replace("<name>", BootScene.PlayerName).Replace("<area_name>", TAOperationData.getAreaName(1, 1)),
				label(battle, "Label (event)").text);

			// Back home, the reward robot shows its label; a touch opens the reward and a slot is claimed.
			click(log.transform, "Button (close)");
			click(UISystem.instance.transform, "Button (galaxyView)");
			Assert.True(BootScene.RunUntil(() => UISystem.instance.statusDisplayContainer.activeInHierarchy, 300));
			Assert.NotNull(data.taRewardSystem.rewardID);
			int diamonds = data.dataList[1][0]["diamonds"].AsInt;
			Assert.True(BootScene.RunUntil(() => TARewardRobotSystem.instance.isExsitUI, 300));
			UICamera.Notify(GameObject.Find("Button (robot)"), "OnClick", null);
			UIClaimTAReward claim = Object.FindObjectOfType<UIClaimTAReward>();
			Engine.RunFrame();
			Transform slot = claim.transform.Find("claim1");
			Assert.Equal(Localizable.parse("RESOURCE_NAME_DIAMOND") + "\n30", label(slot, "Label").text);
			UICamera.Notify(slot.gameObject, "OnClick", null);
			settle();
			Assert.Equal(diamonds + 30, data.dataList[1][0]["diamonds"].AsInt);
			Assert.Null(data.taRewardSystem.rewardID);
		}
	}
}
