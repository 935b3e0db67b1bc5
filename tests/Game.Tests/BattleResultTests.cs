// The battle's result: what it is worth, saved to the server and shown.
using UnityEngine;
using Xunit;

public class BattleResultTests : GameTest
{
	[Fact]
	public void ABattleLostToTheTimeIsSavedWithNothingWonAndShown()
	{
		using (BootServer server = new BootServer()) {
			// The player attacks and sends no ship until the time runs out.
			BattleResultSystem result = BattleTests.Attack(server, false);
			int before = SceneSystem.DATA.dataList[1][0]["resource1"].AsInt;
			int trophies = SceneSystem.DATA.dataList[1][0]["trophies"].AsInt;
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay && WebSocketSystem.isSentAll(), 7500));
			Assert.Equal(0, BattleSystem.instance.getTimeLeftInt());
			Assert.True(UISystem.instance.GetComponent<UIBattleTimable>().didEnd);

			// A lost raid takes nothing.
			Assert.Equal(before, SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
			Assert.Equal(trophies, SceneSystem.DATA.dataList[1][0]["trophies"].AsInt);

			UIBattleResult panel = UISystem.instance.GetComponentInChildren<UIBattleResult>();
			Assert.Equal(Localizable.parse("DEFEAT_TITLE"), panel.transform.Find("GameObject (header)/Label (result)").GetComponent<UILabel>().text);
			Assert.Null(panel.transform.Find("GameObject (resources)/Table (resource)/03_GameObject (reward)"));

			// Its button takes the player home with the galaxy map open.
			UICamera.Notify(panel.transform.Find("Button (endResult)").gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(BootScene.Rested, 3000));
			Assert.Equal(SceneSystem.SCENE_HOME, SceneSystem.SCENE);
			Assert.True(SceneSystem.WORLD.GetComponent<GalaxySystem>().viewGalaxy);
		}
	}
}
