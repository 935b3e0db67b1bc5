using UnityEngine;

/// <summary>
/// A battle of the first tutorial: which one it is, and how many of the player's drones are left.
/// It opens the attack on the tutorial enemy's base without the battle's costs, timer or saved
/// result (BattleSystem.beginAttack stays off), then moves the tutorial on once the player's capital
/// has warped in, and once the battle has ended: their star command destroyed, or the player's
/// capital and drones all lost.
/// </summary>
public class TutorialBattleSystem : MonoBehaviour
{
	/// <summary>
	/// Index of the tutorial battle; the first one (0) gives the player no drones.
	/// </summary>
	public static int BATTLE = 0;
	public static int droneCount = 0;

	public TutorialBattleUISystem uiSystem;

	private bool attacking = false;

	public static void decrementDroneCount()
	{
		droneCount--;
	}

	void Update()
	{
		if (LayoutSystem.instance == null || !LayoutSystem.instance.isCreatedLayout) {
			return;
		}
		BattleSystem battle = BattleSystem.instance;
		if (!attacking) {
			attacking = true;
			droneCount = 0;
			// The drop-ship panel takes the tap that warps the capital in only while attacking.
			SceneSystem.PHASE = SceneSystem.PHASE_ATTACK_ENEMY;
			uiSystem.openAttack();
		}
		int phase = TutorialSystem._PHASE;
		int kind = phase < TutorialSystem.PHASE_END ? TutorialSystem.KIND[phase] : -1;
		if (kind == TutorialSystem.LAUNCH && battle.didWarpOutCapital) {
			TutorialSystem.incrementPhase();
		} else if (kind == TutorialSystem.FIGHT && (battle.enemyStarCommand == null
			|| battle.didWarpOutCapital && battle.playerCapital == null && droneCount <= 0)) {
			SceneSystem.PHASE = SceneSystem.PHASE_TUTORIAL;
			TutorialSystem.incrementPhase();
		}
		uiSystem.show(TutorialSystem._PHASE);
	}
}
