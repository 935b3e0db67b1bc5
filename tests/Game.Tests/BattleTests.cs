// The battle, from a base found on the galaxy map through the attack and the capital's warp-in to its end by the fighting.
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	// Where the player taps inside the drop zone to send the capital in.
	static readonly Vector3 TOUCH = new Vector3(0, 0, -12);

	/// <summary>
	/// A new player past the home lessons scouts the galaxy map's first NPC star (Scout), then the attack (Launch).
	/// </summary>
	internal static BattleResultSystem Attack(BootServer server, bool launch = true)
	{
		server.StartPastTheLessons();
		Scout(NPC);
		Assert.True(AdvancedTutorialSystem.isExecTutorial(AdvancedTutorialSystem.TYPE_GATTLING));
		return Launch(launch);
	}

	internal static bool NPC(JSONNode star)
	{
		return star["type"].Value == "npc";
	}

	/// <summary>
	/// The galaxy button, a tap on the first star of the map that is chosen and its scout button; in the battle scene,
	/// while scouting, the lessons on the base's turrets (an NPC base's gattling turret) select each and end by themselves.
	/// </summary>
	internal static void Scout(System.Func<JSONNode, bool> chosen)
	{
		GalaxySystem galaxy = GalaxyMapTests.openMap();
		JSONNode map = SceneSystem.DATA.dataList[5];
		int i = 0;
		while (!chosen(map[i])) i++;
		Scout(galaxy, galaxy.findStarGameObject(map[i]["area"].AsInt, map[i]["index"].AsInt));
	}

	/// <summary>
	/// A tap on the star of the open map and its scout button.
	/// </summary>
	internal static void Scout(GalaxySystem galaxy, GameObject star)
	{
		GalaxyMapTests.tap(galaxy, star);
		UICamera.Notify(UISystem.instance.panelNPCOptions.transform.Find("Button (scout)").gameObject, "OnClick", null);
		Assert.True(BootScene.RunUntil(() => BattleSystem.instance != null && LayoutSystem.instance != null
			&& LayoutSystem.instance.isCreatedLayout && WebSocketSystem.isSentAll(), 3000));
		Assert.Equal(SceneSystem.PHASE_SCOUT_ENEMY, SceneSystem.PHASE);
		Assert.True(BootScene.RunUntil(() => BossShipSystem.instance != null && SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>() == null, 1200));
	}

	/// <summary>
	/// While scouting, the drop-ship panel's attack button starts the attack; then the capital's drop (Drop), unless
	/// launch is false.
	/// </summary>
	internal static BattleResultSystem Launch(bool launch = true)
	{
		UICamera.Notify(UISystem.instance.buttonAttackBase, "OnClick", null);
		Assert.Equal(SceneSystem.PHASE_ATTACK_ENEMY, SceneSystem.PHASE);
		return launch ? Drop() : UISystem.instance.GetComponent<BattleResultSystem>();
	}

	/// <summary>
	/// The tap inside the drop zone (the handler it reaches) sends the selected capital in.
	/// </summary>
	internal static BattleResultSystem Drop()
	{
		BattleResultSystem result = UISystem.instance.GetComponent<BattleResultSystem>();
		BattleSystem.instance.launchCapital.dropShipTouchPoint = TOUCH;
		UISystem.instance.panelDropShipUI.SendMessage("launchCapital");
		Assert.True(BootScene.RunUntil(() => result.capital != null && !result.capital.GetComponent<Status>().isHidden, 300));
		return result;
	}

	/// <summary>
	/// The capital mode button makes the launched capital seek the enemy by itself once it reaches the point the launch
	/// tap chose.
	/// </summary>
	internal static void Seek(BattleResultSystem result)
	{
		UICamera.Notify(UISystem.instance.panelDropShipUI.transform.Find("Button (capitalMode)").gameObject, "OnClick", null);
		Assert.Equal(ShipNavigationSystem.MODE_AUTO, result.capital.GetComponent<ShipNavigationSystem>().mode);
		result.capital.GetComponent<ShipNavigationSystem>().touchPanCollider(TOUCH.x, TOUCH.z);
	}

	/// <summary>
	/// The capital's skill and a drone for each unit of antimatter go in, and the battle is fought to the end its result
	/// shows.
	/// </summary>
	internal static void Fight(BattleResultSystem result)
	{
		Transform drop = UISystem.instance.panelDropShipUI.transform;
		UICamera.Notify(drop.Find("GameObject (container)/GameObject (skill1)/Button (skill1)").gameObject, "OnClick", null);
		GameObject launch = drop.Find("GameObject (container)/GameObject (drone1)/launch10").gameObject;
		for (int i = 0; i < 10; i++) {
			UICamera.Notify(launch, "OnClick", null);
		}
		Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay, 6000));
	}

	/// <summary>
	/// The result panel's button: home, with the galaxy map open.
	/// </summary>
	internal static void Home()
	{
		Assert.True(BootScene.RunUntil(() => UISystem.instance.GetComponentInChildren<UIBattleResult>() != null, 600));
		UICamera.Notify(UISystem.instance.GetComponentInChildren<UIBattleResult>().transform.Find("Button (endResult)").gameObject, "OnClick", null);
		Assert.True(BootScene.RunUntil(() => SceneSystem.SCENE == SceneSystem.SCENE_HOME && BootScene.Rested(), 6000));
	}

	/// <summary>
	/// The retreat button, clicked twice: its confirmation, then the retreat.
	/// </summary>
	internal static void Retreat()
	{
		for (int i = 0; i < 2; i++) {
			UICamera.Notify(UISystem.instance.panelDropShipUI.transform.Find("Button (retreat)").gameObject, "OnClick", null);
		}
	}

	[Fact]
	public void TheCapitalAndItsDronesDestroyTheBaseUnderFireAndTheWinBringsTrophies()
	{
		using (BootServer server = new BootServer()) {
			BattleResultSystem result = Attack(server);
			int trophies = SceneSystem.DATA.dataList[1][0]["trophies"].AsInt;
			int winTrophies = SceneSystem.DATA.dataList[2][0]["winTrophies"].AsInt;
			int resource1 = SceneSystem.DATA.dataList[1][0]["resource1"].AsInt;
			string loot = SceneSystem.DATA.dataList[2][0]["stealableResource1"].Value;
			HealthSystem capital = result.capital.GetComponent<HealthSystem>();
			Assert.Equal(2000f, capital.maxHealth);

			// The capital seeks the enemy; the base's mortar fires on it.
			Seek(result);
			Assert.True(BootScene.RunUntil(() => capital.health < capital.maxHealth, 600));

			// The capital's skill, then a drone for each unit of antimatter left.
			Transform drop = UISystem.instance.panelDropShipUI.transform;
			OneShot skill = result.capital.GetComponent<OneShot>();
			UICamera.Notify(drop.Find("GameObject (container)/GameObject (skill1)/Button (skill1)").gameObject, "OnClick", null);
			Assert.False(skill.didFire);
			GameObject launch = drop.Find("GameObject (container)/GameObject (drone1)/launch10").gameObject;
			for (int i = 0; i < 10; i++) {
				UICamera.Notify(launch, "OnClick", null);
			}
			Assert.True(BootScene.RunUntil(() => skill.didFire && BattleSystem.instance.playerDrones.Count == 10, 60));

			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay, 4000));
			Assert.Equal(BattleResultSystem.WIN, result.result);
			Assert.Equal(BattleResultSystem.TARGET_TYPE_COMMAND_CENTER, result.targetType);
			Assert.True(GalaxySystem.ATTACK_WIN);
			Assert.Equal(trophies + winTrophies, SceneSystem.DATA.dataList[1][0]["trophies"].AsInt);
			Assert.Equal(Mathf.Min(SceneSystem.DATA.getMaxResourceLevels(0)[0], resource1 + int.Parse(loot)), SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
			UIBattleResult panel = UISystem.instance.GetComponentInChildren<UIBattleResult>();
			Assert.Equal(Localizable.parse("VICTORY_TITLE"), panel.transform.Find("GameObject (header)/Label (result)").GetComponent<UILabel>().text);
			Assert.Equal(loot, panel.transform.Find("GameObject (resources)/Table (resource)/03_GameObject (reward)/Label (value)").GetComponent<GainNumberTextEffect>().lastString);
			// The map shows the win when it next opens; a new start of the program has none.
			GalaxySystem.ATTACK_WIN = false;
		}
	}

	[Fact]
	public void ACapitalLeftWaitingOutOfReachOfTheMortarIsDestroyedAndTheBattleIsLost()
	{
		using (BootServer server = new BootServer()) {
			BattleResultSystem result = Attack(server);
			Assert.Equal(BattleResultSystem.NON_RESULT, result.result);
			UILabel timeLabel = UISystem.instance.panelBattleTime.transform.Find("Label (time)").GetComponent<UILabel>();
			Assert.True(BootScene.RunUntil(() => timeLabel.text != null && timeLabel.text.Length > 0, 60));

			// Waiting where it warped in, out of reach of the base, the capital is shelled by the mortar, which outranges it.
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay, 7500));
			Assert.Equal(BattleResultSystem.LOSE, result.result);
			Assert.True(result.capital == null);
			Assert.True(BattleSystem.instance.getTimeLeftInt() > 0);
		}
	}

	[Fact]
	public void TheAttackIsPaidFromResource1AndARetreatTakesTheShipsOffTheFieldAndEndsTheBattle()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			Scout(NPC);
			int resource1 = SceneSystem.DATA.dataList[1][0]["resource1"].AsInt - SceneSystem.DATA.getAttackCost();
			BattleResultSystem result = Launch();
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 300));
			Assert.Equal(resource1, SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);

			Retreat();
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay, 3000));
			Assert.True(result.capital == null);
			Assert.True(result.retreat);
			Assert.Equal(BattleResultSystem.LOSE, result.result);
		}
	}

	[Fact]
	public void AnAttackShortOfItsCostOffersTheRestForDiamondsAndOnlyThePopupsActionStartsIt()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			GalaxyMapTests.spendResource1();
			Scout(NPC);
			int diamonds = SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt;

			// The attack button offers the missing resource1 for diamonds; the attack waits for the popup's action.
			UICamera.Notify(UISystem.instance.buttonAttackBase, "OnClick", null);
			Assert.Equal(Localizable.parse("NOT_ENOUGH_FOR_ATTACK_MSG"), GameObject.Find("Panel (popup)/Label (message)").GetComponent<UILabel>().text);
			for (int i = 0; i < 10; i++) Engine.RunFrame();
			Assert.Equal(SceneSystem.PHASE_SCOUT_ENEMY, SceneSystem.PHASE);
			int price = int.Parse(GameObject.Find("Panel (popup)/Button (action)/Label").GetComponent<UILabel>().text);
			Assert.True(price > 0);
			UICamera.Notify(GameObject.Find("Panel (popup)/Button (action)"), "OnClick", null);
			Assert.Equal(SceneSystem.PHASE_ATTACK_ENEMY, SceneSystem.PHASE);
			Assert.True(BootScene.RunUntil(WebSocketSystem.isSentAll, 300));
			Assert.Equal(0, SceneSystem.DATA.dataList[1][0]["resource1"].AsInt);
			Assert.Equal(diamonds - price, SceneSystem.DATA.dataList[1][0]["diamonds"].AsInt);
		}
	}

	// The map's first opening plays its lesson to the end; the player scouts the star at area 1's index, whose name it
	// gives.
	static string ScoutEvent(int index)
	{
		GalaxySystem galaxy = GalaxyMapTests.openMap();
		Assert.True(BootScene.RunUntil(() => AdvancedTutorialSystem.instance == null, 3000));
		string name = galaxy.findStarGameObject(1, index).GetComponent<GalaxyStar>().starName;
		Scout(galaxy, galaxy.findStarGameObject(1, index));
		return name;
	}

	[Fact]
	public void TheEnemyCapitalShipTauntsFightsAndLosesItsShipWhichThePlayerSelectsAndTakesIntoBattle()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			Assert.StartsWith("BOSS101", ScoutEvent(4));
			BattleResultSystem result = Launch();
			// The enemy's capital taunts; the tap on it sends the player's capital at it and they fight.
			Assert.Equal(BossShipSystem.PHASE_BATTLE_TAUNT, BossShipSystem.PHASE);
			Assert.Equal(Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_1"), Object.FindObjectOfType<CharacterActionable>().messages[0]);
			GameObject boss = BossShipSystem.instance.enemyCapital;
			Assert.Equal(101, (int)boss.GetComponent<Status>().id);
			HealthSystem bossHealth = boss.GetComponent<HealthSystem>(), capital = result.capital.GetComponent<HealthSystem>();
			UICamera.Notify(boss, "OnClick", null);
			Assert.True(BootScene.RunUntil(() => bossHealth.health < bossHealth.maxHealth && capital.health < capital.maxHealth, 3000));
			Seek(result);
			Fight(result);
			Assert.Equal(BattleResultSystem.WIN, result.result);
			Assert.Equal(BossShipSystem.PHASE_PLAYER_WINS, BossShipSystem.PHASE);
			Assert.Equal(Localizable.parse("TUTORIAL_GET_NEW_CS_MSG_3"), Object.FindObjectOfType<CharacterActionable>().messages[0]);
			Home();
			Assert.True(SceneSystem.DATA.hasUnlockCapital(101));

			// On the next start its lesson's hand points at capital II in the ship bay; the tap on it selects it, and it is
			// the capital the next attack launches.
			server.Restart();
			Assert.True(AdvancedTutorialSystem.isExecTutorial(AdvancedTutorialSystem.TYPE_CAPITAL_KIND2));
			Assert.Equal(101, ShipSelectable.SELECTED_CAPITAL);
			Scout(NPC);
			Assert.Equal(101, (int)Launch().capital.GetComponent<Status>().id);
		}
	}

	[Fact]
	public void TheNoisesStageWonShowsItsMessageBringsItsNextStageAndTheAttackLogListsTheNoise()
	{
		using (BootServer server = new BootServer()) {
			server.StartPastTheLessons();
			Assert.Equal(Localizable.parse("BOSS_NOISE_01") + " 1/2", ScoutEvent(5));
			Assert.True(SceneSystem.isNoise);
			BattleResultSystem result = Launch();
			Seek(result);
			Fight(result);
			Assert.Equal(BattleResultSystem.WIN, result.result);
			Assert.Equal(new[] { Localizable.parse("MSG_NOISE_01_1") }, result.noiseCharacter.messages);
			Home();
			Assert.True(BootScene.RunUntil(() => GalaxySystem.instance.environmentGalaxy != null, 300));
			GalaxyStar next = GalaxySystem.instance.findStarGameObject(1, 5).GetComponent<GalaxyStar>();
			Assert.Equal(Localizable.parse("BOSS_NOISE_01") + " 2/2", next.starName);
			Assert.Equal(5, next.level);
			UICamera.Notify(UISystem.instance.transform.Find("Button (attackLog)").gameObject, "OnClick", null);
			Assert.Equal(Localizable.parse("MSG_NOISE_1_APPEARED_TITLE"),
				UIAttackLog.instance.transform.Find("GameObject (logList)/Panel (logList)/0/Label (event)").GetComponent<UILabel>().text);
		}
	}
}
