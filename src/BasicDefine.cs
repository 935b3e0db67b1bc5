/// <summary>
/// Named values of the battle phase (SceneSystem.PHASE), the UI phase (UISystem.PHASE), the pan mode
/// (PanView.MODE) and the capital ship's targeting mode (ShipNavigationSystem.mode).
/// </summary>
public static class BasicDefine
{
	/// <summary>
	/// BATTLE is the battle scene before the fight (scouting), SKIRMISH the fight.
	/// </summary>
	public enum Phase
	{
		BATTLE = SceneSystem.PHASE_SCOUT_ENEMY,
		SKIRMISH = SceneSystem.PHASE_ATTACK_ENEMY,
	}

	/// <summary>
	/// BUILD: a structure is being placed, so taps do not reach the base.
	/// </summary>
	public enum UIPhase
	{
		HOME = UISystem.UI_PHASE_MAIN,
		BUILD = 2,
	}

	public enum ViewMode
	{
		HOME = 0,
		ADJUST_SINGLE = 1,
	}

	public enum TargetingMode
	{
		ENEMY_SHIP = ShipNavigationSystem.MODE_AUTO,
		ENEMY_BASE = ShipNavigationSystem.MODE_WAIT,
	}
}
