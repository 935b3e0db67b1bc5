// Job 10: titan assault. The alliance's titan on the map starts its operation; a battle on its area destroys the area's
// structures for their points; the saved result shows in the titan assault log, and the reward robot pays the reward.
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

	[Fact]
	public void AnAreaDestroyedInBattleEndsTheOperationInTheLogAndItsRewardIsClaimed()
	{
		using (BootServer server = new BootServer()) {
			server.StartAtHome();
			DataSystem data = SceneSystem.DATA;
			// The player leads an alliance.
			AllianceTests.click(AllianceTests.createAlliance("Titans"), "Button (closeAlliance)");

			// The tap on the titan's star on the map.
			JSONNode titan = data.dataList[8]["taMap"][0];
			string titanID = titan["_id"].Value;
			GalaxySystem galaxy = GalaxyMapTests.openMap();
			GalaxyMapTests.tap(galaxy, galaxy.findStarGameObject(titan["area"].AsInt, titan["index"].AsInt));
			Assert.True(BootScene.RunUntil(() => SceneSystem.SCENE == SceneSystem.SCENE_TA_MAP, 600));
			Assert.Equal(titanID, data.titanAssaultSystem.taStatus._id);
			Assert.True(data.titanAssaultSystem.taStatus.isBattleActive);

			// The battle on the operation's area: the alliance took the resource1 of the attack, which the popup sells for
			// diamonds; the capital goes in and each structure destroyed adds its points.
			foreach (int lesson in new[] { 8, 9, 13, 24, 25, 50, 53, 58 }) AdvancedTutorialSystem.saveTutorial(lesson, 1);
			data.getDebugTitanAreaByUid(data.dataList[17]["areas"][0]["_id"].Value, SceneSystem.SCENE_TA_BATTLE);
			Assert.True(BootScene.RunUntil(() => TABattleSystem.instance != null && LayoutSystem.instance != null && LayoutSystem.instance.isCreatedLayout, 3000));
			Assert.Equal(0, TABattleSystem.instance.currentPoint);
			click(UISystem.instance.transform, "Panel (dropShipUI)/Panel (scout)/Button (attackBase)");
			click(UISystem.instance.transform, "Panel (popup)/Button (action)");
			BattleResultSystem result = BattleTests.Drop();
			BattleTests.Seek(result);
			// The tap on the area's turret sends the capital at it first: the star command falls last.
			UICamera.Notify(Status.getAllStatusObject().First(status => status.id == Status.ID_TURRET_2).gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay && WebSocketSystem.isSentAll(), 6000));
			Assert.Equal(100, TABattleSystem.instance.currentPoint);
			Assert.False(data.titanAssaultSystem.taStatus.isBattleActive);

			// The result panel's button goes back to the galaxy map, whose log button shows the titan assault log: the
			// operation, then its battles.
			click(UISystem.instance.GetComponentInChildren<UIBattleResult>().transform, "Button (endResult)");
			Assert.True(BootScene.RunUntil(() => BootScene.Rested() && UISystem.instance.buttonTALog.activeInHierarchy, 3000));
			click(UISystem.instance.transform, "Button (TALog)");
			UITABattleLog log = UITABattleLog.instance;
			Transform operation = log.transform.Find("GameObject (pastLogList)/Table/0000");
			Assert.Equal("100 / 100", label(operation, "Label (point)").text);
			UICamera.Notify(operation.gameObject, "OnClick", null);
			Transform battle = log.transform.Find("GameObject (logList)/Table/0000");
			Assert.Equal(Localizable.parse("MSG_AREA_DESTROYED").Replace("<name>", BootScene.PlayerName).Replace("<area_name>", TAOperationData.getAreaName(1, 0)),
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
