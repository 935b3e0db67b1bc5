// Job 6: the galaxy map: its stars from the server's map, and a target scouted from it.
using SimpleJSON;
using UnityEngine;
using Xunit;

public class GalaxyMapTests : GameTest
{
	[Fact]
	public void MapShowsTheServersStarsAndScoutingAStarOpensItsBase()
	{
		using (BootServer server = new BootServer()) {
			server.StartAtHome();
			GalaxySystem galaxy = SceneSystem.WORLD.GetComponent<GalaxySystem>();
			// The galaxy button's handler; a press within half a second of the last is ignored.
			for (int i = 0; i < 20; i++) Engine.RunFrame();
			galaxy.switchView();
			Assert.True(BootScene.RunUntil(() => galaxy.environmentGalaxy != null && SceneTransition.getWipeState() == SceneTransition.WipeState.EMPTY, 300));
			Assert.True(UISystem.instance.panelGalaxyCapitalShipUI.activeSelf);
			Assert.Equal("Home_Button_Home", UISystem.instance.buttonGalaxyView.GetComponent<UIButton>().normalSprite);
			Assert.NotNull(galaxy.findPlayerStarGameObject().GetComponent<GalaxyPlayerStar>());
			// Area 1 is scanned; area 2 (star command level 1) is open to clear; area 3 (level 2) is the next to unlock.
			Assert.Null(galaxy.findStarGameObject(1, 0).transform.parent.GetComponent<GalaxyMapCloud>());
			Assert.True(galaxy.findStarGameObject(2, 0).transform.parent.GetComponent<GalaxyMapCloud>().unlocked);
			Assert.False(galaxy.findStarGameObject(3, 0).transform.parent.GetComponent<GalaxyMapCloud>().unlocked);

			JSONNode map = SceneSystem.DATA.dataList[5];
			Assert.True(map.Count > 1);
			GalaxyStar target = null;
			for (int i = 0; i < map.Count; i++) {
				GalaxyStar star = galaxy.findStarGameObject(map[i]["area"].AsInt, map[i]["index"].AsInt).GetComponent<GalaxyStar>();
				Assert.Equal(map[i]["_id"].Value, star._id);
				Assert.Equal(map[i]["type"].Value, star.type);
				if (star.type == "npc" && target == null) target = star;
			}
			Assert.True(target.hasScoutData);
			Assert.True(target.isCanScan);

			// The player taps the star, then its scout button.
			galaxy.selectedStar = target;
			galaxy.selectedObj = target.gameObject;
			string targetId = target._id;
			galaxy.scoutSelectedEnemy();
			Assert.True(BootScene.RunUntil(() => BattleSystem.instance != null && WebSocketSystem.isSentAll(), 1000));
			Assert.Equal(SceneSystem.SCENE_BATTLE, SceneSystem.SCENE);
			Assert.Equal(SceneSystem.PHASE_SCOUT_ENEMY, SceneSystem.PHASE);
			Assert.Equal(targetId, SceneSystem.DATA.dataList[2][0]["_id"].Value);
		}
	}
}
