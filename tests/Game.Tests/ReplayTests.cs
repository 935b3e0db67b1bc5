// Job 9: replays and the attack log. Another player attacks the player's base and wins; the player's attack log lists
// the attack and plays its replay.
using SimpleJSON;
using UnityEngine;
using Xunit;

public class ReplayTests : GameTest
{
	const string RAIDER = "Raider";

	// A new start of the program, signed in as the stored player.
	static void restart(BootServer server)
	{
		Engine.Reset();
		SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
		SceneSystem.PHASE = SceneSystem.PHASE_NONE;
		server.StartAtHome();
	}

	static void click(Transform root, string path)
	{
		UICamera.Notify(root.Find(path).gameObject, "OnClick", null);
	}

	// The signed-in player taps defenderID's star on the galaxy map, scouts it, attacks it, and the capital seeks the
	// enemy and destroys its star command; the battle scene records the replay and BattleResultSystem saves it with
	// the result.
	static void attackAndWin(string defenderID)
	{
		foreach (int lesson in new[] { 8, 9, 13, 24, 25, 50, 53, 58 }) AdvancedTutorialSystem.saveTutorial(lesson, 1);
		GalaxySystem galaxy = GalaxyMapTests.openMap();
		JSONNode map = SceneSystem.DATA.dataList[5];
		for (int i = 0; i < map.Count; i++) {
			if (map[i]["_id"].Value == defenderID) GalaxyMapTests.tap(galaxy, galaxy.findStarGameObject(map[i]["area"].AsInt, map[i]["index"].AsInt));
		}
		click(UISystem.instance.panelNPCOptions.transform, "Button (scout)");
		Assert.True(BootScene.RunUntil(() => BattleSystem.instance != null && LayoutSystem.instance != null
			&& LayoutSystem.instance.isCreatedLayout && WebSocketSystem.isSentAll(), 3000));
		Assert.Equal(ReplaySystem.Mode.RECORDER, ReplaySystem.mode);

		BattleResultSystem result = BattleTests.Launch();
		BattleTests.Seek(result);
		Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay && WebSocketSystem.isSentAll(), 6000));
		Assert.Equal(BattleResultSystem.WIN, result.result);
		Assert.NotNull(BattleResultSystem.savedReplayID);
	}

	static UILabel label(Transform root, string path)
	{
		return root.Find(path).GetComponent<UILabel>();
	}

	[Fact]
	public void AnAttackOnTheBaseIsListedInTheAttackLogAndItsReplayPlays()
	{
		using (BootServer server = new BootServer()) {
			server.StartAtHome();
			string defenderID = LoginSystem._id, defenderHash = LoginSystem.hash;
			string name = BootScene.PlayerName;
			try {
				BootScene.PlayerName = RAIDER;
				// The raider's own device.
				PlayerPrefs.DeleteAll();
				restart(server);
			} finally {
				BootScene.PlayerName = name;
			}
			attackAndWin(defenderID);

			// The defender's device, with its own stored player.
			EncryptedPlayerPrefs.SetString("_id" + LoginSystem.idPostFix, defenderID);
			EncryptedPlayerPrefs.SetString("hash" + LoginSystem.idPostFix, defenderHash);
			restart(server);
			Assert.Equal(RAIDER, SceneSystem.DATA.dataList[1][0]["attackLog"][0][UIAttackLog.LOG_DATA_ID_ATTACKER].Value);

			// The galaxy map's attack log button shows the panel; its rows were built when the home scene started.
			GalaxyMapTests.openMap();
			click(UISystem.instance.transform, "Button (attackLog)");
			Transform log = UIAttackLog.instance.transform;
			Assert.True(log.gameObject.activeSelf);
			Transform row = log.Find("GameObject (logList)/Panel (logList)/0");
			Assert.Equal(Localizable.parse("MSG_BASE_DEFEATED_TITLE"), label(row, "Label (event)").text);
			UICamera.Notify(row.gameObject, "OnClick", null);
			Transform summary = log.Find("Panel (summary)/Panel (attack)");
			Assert.True(summary.gameObject.activeSelf);
			Assert.Equal(RAIDER, label(summary, "Label (playerName)").text);
			Assert.Equal(UISystem.iconFromStatusID(ShipSelectable.SELECTED_CAPITAL), summary.Find("Panel (unitDeployed)/GameObject (capitalShip)/Sprite (icon)").GetComponent<UISprite>().spriteName);
			Assert.True(summary.Find("Button (revenge)").gameObject.activeSelf);

			Transform viewBattle = summary.Find("Button (viewBattle)");
			Assert.True(viewBattle.gameObject.activeSelf);
			UICamera.Notify(viewBattle.gameObject, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => SceneSystem.SCENE == SceneSystem.SCENE_REPLAY && ReplaySystem.isPlayingEvents(), 3000));
			Assert.Equal(ReplaySystem.Mode.PLAYER, ReplaySystem.mode);
			Assert.Equal(defenderID, SceneSystem.DATA.dataList[2][0]["_id"].Value);
			Assert.Equal(ReplaySystem.EventType.LAUNCH_CAPITAL, SceneSystem.DATA.dataList[16][0][0][ReplaySystem.EventParam.EVENT_TYPE].Value);
			Engine.RunFrame();
			Assert.Equal(RAIDER, label(Object.FindObjectOfType<UIReplay>().transform, "GameObject (enemyInfo)/Label (name)").text);
		}
	}
}
