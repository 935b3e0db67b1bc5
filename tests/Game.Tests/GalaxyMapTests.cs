// The galaxy map: its stars from the server's map, a target scouted from it, and a cloud cleared.
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class GalaxyMapTests : GameTest
{
	// The home's galaxy button, pressed once the map may switch (half a second after the last switch): the map opens, or
	// closes.
	internal static GalaxySystem openMap(bool open = true)
	{
		GalaxySystem galaxy = SceneSystem.WORLD.GetComponent<GalaxySystem>();
		for (int i = 0; i < 20; i++) Engine.RunFrame();
		UICamera.Notify(UISystem.instance.buttonGalaxyView, "OnClick", null);
		Assert.True(BootScene.RunUntil(() => (galaxy.environmentGalaxy != null) == open && SceneTransition.getWipeState() == SceneTransition.WipeState.EMPTY, 300));
		return galaxy;
	}

	// A tap on the map: the map's touch handler with the object's collider hit.
	internal static void tap(GalaxySystem galaxy, GameObject target)
	{
		Inputs.hits = new[] { new RaycastHit { collider = target.GetComponent<Collider>() } };
		typeof(GalaxySystem).GetMethod("checkTouched", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(galaxy, null);
	}

	// The player upgrades the star command through its sub menu and the upgrade panel, buying the resources it lacks
	// with diamonds as the popup offers: no resource1 is left.
	internal static void spendResource1()
	{
		SceneSystem.WORLD.GetComponent<DragSystem>().selectSpecified(GameObject.Find("GameObject (0)[0]"));
		Assert.True(BootScene.RunUntil(() => GameObject.Find("Button (upgrade)") != null, 60));
		UICamera.Notify(GameObject.Find("Button (upgrade)"), "OnClick", null);
		UICamera.Notify(GameObject.Find("Button (upgradeUnit)"), "OnClick", null);
		UICamera.Notify(GameObject.Find("Panel (popup)/Button (action)"), "OnClick", null);
		Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 600));
		Assert.Equal(0, SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
	}

	[Fact]
	public void MapShowsTheServersStarsAndScoutingAStarOpensItsBase()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			GalaxySystem galaxy = openMap();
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
			tap(galaxy, target.gameObject);
			string targetId = target._id;
			UICamera.Notify(GameObject.Find("Panel (npcOptions)/Button (scout)"), "OnClick", null);
			Assert.True(BootScene.RunUntil(() => BattleSystem.instance != null && WebSocketSystem.isSentAll(), 1000));
			Assert.Equal(SceneSystem.SCENE_BATTLE, SceneSystem.SCENE);
			Assert.Equal(SceneSystem.PHASE_SCOUT_ENEMY, SceneSystem.PHASE);
			Assert.Equal(targetId, SceneSystem.DATA.dataList[2][0]["_id"].Value);
		}
	}

	[Fact]
	public void ClearingACloudShortOfItsCostOffersTheRestForDiamondsAndOnlyThatClearsIt()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			spendResource1();
			JSONNode player = SceneSystem.DATA.dataList[1][0];
			int diamonds = player["diamonds"].AsInt;

			GalaxySystem galaxy = openMap();
			// The tap on area 2's cloud (500 to clear).
			GalaxyMapCloud cloud = galaxy.findStarGameObject(2, 0).transform.parent.GetComponent<GalaxyMapCloud>();
			tap(galaxy, cloud.gameObject);
			Assert.Equal("500", GameObject.Find("Panel (npcOptions)/Button (removeMapArea)/Label (cost)").GetComponent<UILabel>().text);

			// Short by all 500: the popup offers them for 3 diamonds, and the area stays closed until its action.
			UICamera.Notify(GameObject.Find("Button (removeMapArea)"), "OnClick", null);
			Assert.Equal(Localizable.parse("NOT_ENOUGH_FOR_CLEAR_AREA_MSG"), GameObject.Find("Panel (popup)/Label (message)").GetComponent<UILabel>().text);
			for (int i = 0; i < 10; i++) Engine.RunFrame();
			Assert.Equal("3", GameObject.Find("Panel (popup)/Button (action)/Label").GetComponent<UILabel>().text);
			Assert.Equal(0, SceneSystem.DATA.dataList[1][0]["scanned"].Count);
			UICamera.Notify(GameObject.Find("Panel (popup)/Button (action)"), "OnClick", null);
			Assert.True(BootScene.RunUntil(() => cloud == null && WebSocketSystem.isSentAll(), 600));
			player = SceneSystem.DATA.dataList[1][0];
			Assert.Equal(0, player["resource1"].AsInt);
			Assert.Equal(diamonds - 3, player["diamonds"].AsInt);
			Assert.Equal(2, player["scanned"][0].AsInt);
			Assert.True(galaxy.findStarGameObject(2, 0).activeSelf);
		}
	}

	[Fact]
	public void AtLevelThreeTheMapsLessonsPointAtTheEventStarsAndTheResourceBaseWonLeavesTheMap()
	{
		using (BootServer server = new BootServer(true)) {
			server.StartPastTheLessons();
			server.ChangeStoredPlayers(p => p["level"] = 3);
			// The map's first opening plays the lesson on the locked capitals, which closes the map; the next two point at the
			// resource base (area 1's star 6) and at the enemy capital ship's star, and play to their end.
			int[][] lessons = { new[] { AdvancedTutorialSystem.TYPE_BOSS_BATTLE_3 }, new[] { AdvancedTutorialSystem.TYPE_GALAXY_NAVI, 6 },
				new[] { AdvancedTutorialSystem.TYPE_GALAXY_BOSS_NAVI, 4 } };
			GalaxySystem galaxy = null;
			foreach (int[] lesson in lessons) {
				galaxy = openMap();
				Assert.Equal(lesson[0], AdvancedTutorialSystem.TYPE);
				if (lesson.Length > 1) {
					Assert.Same(galaxy.findStarGameObject(1, lesson[1]), AdvancedTutorialSystem.instance.bounceArrow.GetComponent<CameraTranslatable>().target);
				}
				Assert.True(BootScene.RunUntil(() => AdvancedTutorialSystem.instance == null, 3000));
				Assert.True(AdvancedTutorialSystem.isExecTutorial(lesson[0]));
				if (lesson.Length > 1) {
					openMap(false);
				}
				Assert.True(BootScene.RunUntil(() => galaxy.environmentGalaxy == null && SceneTransition.getWipeState() == SceneTransition.WipeState.EMPTY, 300));
			}

			// The resource base, scouted and won: its resources are the player's, and its star leaves the map.
			galaxy = openMap();
			GalaxyStar star = galaxy.findStarGameObject(1, 6).GetComponent<GalaxyStar>();
			Assert.Equal("event1", star.type);
			BattleTests.Scout(galaxy, star.gameObject);
			BattleResultSystem result = BattleTests.Launch();
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 300));
			int resource1 = SceneSystem.DATA.dataList[1][0]["resource1"].AsInt + SceneSystem.DATA.dataList[2][0]["stealableResource1"].AsInt;
			BattleTests.Seek(result);
			BattleTests.Fight(result);
			Assert.Equal(BattleResultSystem.WIN, result.result);
			Assert.Equal(Mathf.Min(SceneSystem.DATA.getMaxResourceLevels(0)[0], resource1), SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
			BattleTests.Home();
			Assert.True(BootScene.RunUntil(() => GalaxySystem.instance.environmentGalaxy != null, 300));
			Assert.Null(GalaxySystem.instance.findStarGameObject(1, 6).GetComponent<GalaxyStar>());
			Assert.Equal("boss", GalaxySystem.instance.findStarGameObject(1, 4).GetComponent<GalaxyStar>().type);
		}
	}
}
