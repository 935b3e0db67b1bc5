/*
 * Checks BattleSystem's element boards and its countdown. The helper sets the scene, fills four
 * data lists with one element each at distinct powers, and adds the component, so each assertion
 * shows which list a board was read from.
 */
using UnityEngine;
using Xunit;

public class BattleSystemTests : GameTest
{
	/// <summary>
	/// The scene is set before AddComponent because it decides which player list the component
	/// reads: list 15 in a replay, list 1 otherwise.
	/// </summary>
	static BattleSystem start(int scene)
	{
		SceneSystem.SCENE = scene;
		DataSystem data = NewData();
		data.dataList[1] = J("""[{"elementSystem": {"elements": {"r": {"1": {"level": 1, "pow": 100}}}}}]""");
		data.dataList[15] = J("""[{"elementSystem": {"elements": {"r": {"1": {"level": 1, "pow": 700}}}}}]""");
		data.dataList[2] = J("""[{"elementSystem": {"elements": {"g": {"1": {"level": 1, "pow": 300}}}}}]""");
		data.dataList[3] = J("""[{"elementSystem": {"elements": {"b": {"1": {"level": 1, "pow": 500}}}}}]""");
		return new GameObject("GameObject (battle)").AddComponent<BattleSystem>();
	}

	[Fact]
	public void EachSideFightsWithItsOwnElements()
	{
		BattleSystem battle = start(SceneSystem.SCENE_BATTLE);
		// Power is pow over 100: 100 gives 1, 300 gives 3, 500 gives 5.
		Assert.Equal(1f, battle.getElementBoard(Status.TYPE_PLAYER, false).getElementPower(ElementType.DroneAttackUp));
		Assert.Equal(3f, battle.getElementBoard(Status.TYPE_ENEMY, false).getElementPower(ElementType.DroneHPUp));
		Assert.Equal(5f, battle.getElementBoard(Status.TYPE_ENEMY, true).getElementPower(ElementType.Resource1ProductionUp));
		// No aid ships on the player's side: an empty board.
		Assert.Empty(battle.getElementBoard(Status.TYPE_PLAYER, true).hasElements);
		// A side that is neither player nor enemy has no board.
		Assert.Null(battle.getElementBoard(-1, false));

		// A replay fights with the recorded player's elements.
		Engine.Reset();
		battle = start(SceneSystem.SCENE_REPLAY);
		// 700 from list 15 gives 7, so a replay reads list 15 rather than list 1.
		Assert.Equal(7f, battle.getElementBoard(Status.TYPE_PLAYER, false).getElementPower(ElementType.DroneAttackUp));
	}

	[Fact]
	public void TimeLimitCountsDownOnlyWhileCountingAndStopsAtZero()
	{
		BattleSystem battle = start(SceneSystem.SCENE_BATTLE);
		battle.setTimeLimit(2f);
		// Frames pass without beginTimeCount, so the limit stays whole.
		frames(15);
		Assert.Equal(2, battle.getTimeLeftInt());

		battle.beginTimeCount();
		frames(45);
		Assert.Equal(1, battle.getTimeLeftInt());
		// After endTimeCount, frames leave the time left unchanged.
		battle.endTimeCount();
		frames(60);
		Assert.Equal(1, battle.getTimeLeftInt());

		battle.beginTimeCount();
		frames(120);
		// The count stops at the limit: timeCount is 2 rather than past it, and the time left is
		// 0.
		Assert.Equal(0, battle.getTimeLeftInt());
		Assert.Equal(2f, battle.timeCount);
	}

	static void frames(int count)
	{
		for (int i = 0; i < count; i++) {
			Engine.RunFrame();
		}
	}
}
