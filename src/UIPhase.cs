/// <summary>
/// Values of UISystem.PHASE as the sub menu and the robots read them: Enable is the main phase,
/// Disable a window open over it, IN_ANIMATION a UI animation that ignores taps.
/// </summary>
public static class UIPhase
{
	public const int Enable = UISystem.PHASE_NONE;
	public const int Disable = UISystem.PHASE_WINDOW_OPEN;
	public const int IN_ANIMATION = 2;
}
