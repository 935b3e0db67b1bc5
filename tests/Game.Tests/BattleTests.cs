// Job 7: the battle, from a base found on the galaxy map through the attack and the capital's warp-in to its time limit.
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	/// <summary>
	/// At home, the galaxy map's explore finds a base; in the battle scene the player attacks and sends the selected
	/// capital in, as the drop-ship panel does. While scouting, the lesson on the base's gattling turret selects it
	/// and ends by itself first.
	/// </summary>
	internal static BattleResultSystem Attack(BootServer server)
	{
		server.StartAtHome();
		SceneSystem.WORLD.GetComponent<GalaxySystem>().exploreUnknownBase();
		Assert.True(BootScene.RunUntil(() => BattleSystem.instance != null && LayoutSystem.instance != null
			&& LayoutSystem.instance.isCreatedLayout && WebSocketSystem.isSentAll(), 3000));
		Assert.Equal(SceneSystem.PHASE_SCOUT_ENEMY, SceneSystem.PHASE);
		Assert.True(BootScene.RunUntil(() => AdvancedTutorialSystem.isExecTutorial(AdvancedTutorialSystem.TYPE_GATTLING)
			&& SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>() == null, 1200));

		UISystem.instance.attackButtonHandler(false);
		Assert.Equal(SceneSystem.PHASE_ATTACK_ENEMY, SceneSystem.PHASE);
		BattleSystem.instance.launchCapital.launch(ShipSelectable.SELECTED_CAPITAL, ReplaySystem.generateUniqueID());
		return UISystem.instance.GetComponent<BattleResultSystem>();
	}

	[Fact]
	public void AttackWarpsTheCapitalInAndTheTimeLimitEndsTheBattleAsALoss()
	{
		using (BootServer server = new BootServer()) {
			BattleResultSystem result = Attack(server);
			Assert.True(BootScene.RunUntil(() => BattleSystem.instance.didWarpOutCapital, 300));
			Assert.Equal(ShipSelectable.SELECTED_CAPITAL, (int)result.capital.GetComponent<Status>().id);
			Assert.True(result.didDropCapital);
			Assert.NotEmpty(result.enemies);
			Assert.Equal(BattleResultSystem.NON_RESULT, result.result);

			UILabel timeLabel = UISystem.instance.panelBattleTime.transform.Find("Label (time)").GetComponent<UILabel>();
			Assert.True(BootScene.RunUntil(() => timeLabel.text != null && timeLabel.text.Length > 0, 60));
			Assert.True(BattleSystem.instance.getTimeLeftInt() > 200);

			Assert.True(BootScene.RunUntil(() => BattleSystem.instance.getTimeLeftInt() == 0, 7500));
			Engine.RunFrame();
			Assert.Equal(BattleResultSystem.LOSE, result.result);
			Assert.True(UISystem.instance.GetComponent<UIBattleTimable>().didEnd);
			Assert.True(result.capital.GetComponent<HealthSystem>().ignoreDamage);
		}
	}

	[Fact]
	public void DestroyingTheStarCommandWinsAndTheWinBringsTrophies()
	{
		using (BootServer server = new BootServer()) {
			BattleResultSystem result = Attack(server);
			int trophies = SceneSystem.DATA.dataList[1][0]["trophies"].AsInt;
			int winTrophies = SceneSystem.DATA.dataList[2][0]["winTrophies"].AsInt;
			Assert.True(BootScene.RunUntil(() => BattleSystem.instance.didWarpOutCapital, 300));

			// A hit that takes all its health.
			HealthSystem starCommand = BattleSystem.instance.enemyStarCommand.GetComponent<HealthSystem>();
			starCommand.takeDamage(starCommand.maxHealth);
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay, 900));
			Assert.Equal(BattleResultSystem.WIN, result.result);
			Assert.Equal(BattleResultSystem.TARGET_TYPE_COMMAND_CENTER, result.targetType);
			Assert.True(GalaxySystem.ATTACK_WIN);
			Assert.Equal(trophies + winTrophies, SceneSystem.DATA.dataList[1][0]["trophies"].AsInt);
			UIBattleResult panel = UISystem.instance.GetComponentInChildren<UIBattleResult>();
			Assert.Equal(Localizable.parse("VICTORY_TITLE"), panel.transform.Find("GameObject (header)/Label (result)").GetComponent<UILabel>().text);
			// The map shows the win when it next opens; a new start of the program has none.
			GalaxySystem.ATTACK_WIN = false;
		}
	}

	[Fact]
	public void ARetreatTakesTheShipsOffTheFieldAndEndsTheBattle()
	{
		using (BootServer server = new BootServer()) {
			BattleResultSystem result = Attack(server);
			Assert.True(BootScene.RunUntil(() => BattleSystem.instance.didWarpOutCapital, 300));

			// The retreat button's second click.
			SceneSystem.WORLD.GetComponent<BattleSystem>().RetreatPlayer();
			Assert.True(BootScene.RunUntil(() => result.didUpdateDisplay, 3000));
			Assert.True(result.capital == null);
			Assert.True(result.retreat);
			Assert.Equal(BattleResultSystem.LOSE, result.result);
		}
	}
}
