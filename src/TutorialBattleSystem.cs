using UnityEngine;

/// <summary>
/// A battle of the first tutorial: which one it is, and how many of the player's drones are left.
/// </summary>
public class TutorialBattleSystem : MonoBehaviour
{
	/// <summary>
	/// Index of the tutorial battle; the first one (0) gives the player no drones.
	/// </summary>
	public static int BATTLE = 0;
	public static int droneCount = 0;

	public TutorialBattleUISystem uiSystem;

	public static void decrementDroneCount()
	{
		droneCount--;
	}
}
