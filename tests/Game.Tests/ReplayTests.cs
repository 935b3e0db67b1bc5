// Replays and the attack log. Another player attacks the player's base and wins; the player's attack log lists
// the attack and plays its replay.
using System.Globalization;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ReplayTests : GameTest
{
	const string RAIDER = "Raider";

	static void click(Transform root, string path)
	{
		UICamera.Notify(root.Find(path).gameObject, "OnClick", null);
	}

	// The signed-in player taps defenderID's star on the galaxy map, scouts it, attacks it, and the capital seeks the
	// enemy and destroys its star command; the battle scene records the replay and BattleResultSystem saves it with
	// the result.
	static void attackAndWin(string defenderID)
	{
		BattleTests.Scout(star => star["_id"].Value == defenderID);
		Assert.Equal(ReplaySystem.Mode.RECORDER, ReplaySystem.mode);

		BattleResultSystem result = BattleTests.Launch();
		// The capital alone is launched: the defender's research lab holds no drones of the player.
		Assert.Empty(BattleSystem.instance.playerDrones);
		BattleTests.Seek(result);
		Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay && WebSocketSystem.isSentAll(), 6000));
		Assert.Equal(BattleResultSystem.WIN, result.result);
		Assert.NotNull(BattleResultSystem.savedReplayID);
	}

	static UILabel label(Transform root, string path)
	{
		return root.Find(path).GetComponent<UILabel>();
	}

	// The signed-in player's base is raided: the raider, a new player on its own device, attacks it and wins; then the
	// player's device starts again. Gives the raider's _id and hash.
	static string[] raid(BootServer server)
	{
		string defenderID = LoginSystem._id, defenderHash = LoginSystem.hash;
		server.Restart(RAIDER);
		string[] raider = { LoginSystem._id, LoginSystem.hash };
		attackAndWin(defenderID);
		server.SignIn(defenderID, defenderHash);
		return raider;
	}

	// The galaxy map's attack log button, then the tap on its newest entry: the entry's summary.
	static Transform openLatestLog()
	{
		GalaxyMapTests.openMap();
		click(UISystem.instance.transform, "Button (attackLog)");
		Transform log = UIAttackLog.instance.transform;
		Assert.True(log.gameObject.activeSelf);
		UICamera.Notify(log.Find("GameObject (logList)/Panel (logList)/0").gameObject, "OnClick", null);
		return log.Find("Panel (summary)/Panel (attack)");
	}

	static string resources(JSONNode player)
	{
		return player["resource1"].Value + " " + player["resource2"].Value + " " + player["resource3"].Value;
	}

	[Fact]
	public void AnAttackOnTheBaseIsListedInTheAttackLogAndItsReplayPlays()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			string defenderID = LoginSystem._id;
			raid(server);
			Assert.Equal(RAIDER, SceneSystem.DATA.dataList[1][0]["attackLog"][0][UIAttackLog.LOG_DATA_ID_ATTACKER].Value);

			// The galaxy map's attack log button shows the panel; its rows were built when the home scene started.
			Transform summary = openLatestLog();
			Assert.Equal(Localizable.parse("MSG_BASE_DEFEATED_TITLE"), label(UIAttackLog.instance.transform, "GameObject (logList)/Panel (logList)/0/Label (event)").text);
			Assert.True(summary.gameObject.activeSelf);
			Assert.Equal(RAIDER, label(summary, "Label (playerName)").text);
			Assert.Equal(UISystem.iconFromStatusID(ShipSelectable.SELECTED_CAPITAL), summary.Find("Panel (unitDeployed)/GameObject (capitalShip)/Sprite (icon)").GetComponent<UISprite>().spriteName);
			Assert.True(summary.Find("Button (revenge)").gameObject.activeSelf);

			// The replay, recorded where numbers take a decimal point, is watched where they take a decimal comma; it plays
			// to its end.
			Transform viewBattle = summary.Find("Button (viewBattle)");
			Assert.True(viewBattle.gameObject.activeSelf);
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try {
				UICamera.Notify(viewBattle.gameObject, "OnClick", null);
				Assert.True(BootScene.RunUntil(() => SceneSystem.SCENE == SceneSystem.SCENE_REPLAY && ReplaySystem.isPlayingEvents(), 3000));
				Assert.Equal(ReplaySystem.Mode.PLAYER, ReplaySystem.mode);
				Assert.Equal(defenderID, SceneSystem.DATA.dataList[2][0]["_id"].Value);
				Assert.Equal(ReplaySystem.EventType.LAUNCH_CAPITAL, SceneSystem.DATA.dataList[16][0][0][ReplaySystem.EventParam.EVENT_TYPE].Value);
				Engine.RunFrame();
				Assert.Equal(RAIDER, label(Object.FindObjectOfType<UIReplay>().transform, "GameObject (enemyInfo)/Label (name)").text);
				Assert.True(BootScene.RunUntil(() => !ReplaySystem.isPlayingEvents(), 6000));
			} finally {
				CultureInfo.CurrentCulture = culture;
			}
		}
	}

	[Fact]
	public void ARevengeLostByARetreatTakesNothingAndTheLogFindsTheRaidersStarOnALaterStart()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			string[] raider = raid(server);

			// The entry's revenge button, paid through the popup, scouts the raider's base; the attack, and a retreat as
			// soon as the capital is in: the raid is lost and neither side's resources change.
			click(openLatestLog(), "Button (revenge)");
			click(UISystem.instance.panelPopup.transform, "Button (action)");
			Assert.True(BootScene.RunUntil(() => BattleSystem.instance != null && LayoutSystem.instance != null
				&& LayoutSystem.instance.isCreatedLayout && WebSocketSystem.isSentAll(), 3000));
			Assert.Equal(raider[0], SceneSystem.DATA.dataList[2][0]["_id"].Value);
			string raiderResources = resources(SceneSystem.DATA.dataList[2][0]);
			BattleResultSystem result = BattleTests.Launch();
			string playerResources = resources(SceneSystem.DATA.dataList[1][0]);
			BattleTests.Retreat();
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay && WebSocketSystem.isSentAll(), 3000));
			Assert.Equal(BattleResultSystem.LOSE, result.result);
			Assert.Equal(playerResources, resources(SceneSystem.DATA.dataList[1][0]));

			// On a later start the revenged entry's button moves the map to the raider's star.
			server.Restart();
			click(openLatestLog(), "Button (revenge)");
			GalaxySystem galaxy = SceneSystem.WORLD.GetComponent<GalaxySystem>();
			Assert.Equal(raider[0], galaxy.selectedStar._id);
			Assert.Equal(galaxy.findStarGameObject(GalaxySystem.ATTACK_STAR_AREA_INDEX, GalaxySystem.ATTACK_STAR_INDEX), galaxy.selectedObj);
			Assert.True(BootScene.RunUntil(() => UISystem.instance.panelNPCOptions.activeSelf, 10));

			server.SignIn(raider[0], raider[1]);
			Assert.Equal(raiderResources, resources(SceneSystem.DATA.dataList[1][0]));
		}
	}
}
