using UnityEngine;

/// <summary>
/// Interface side of a tutorial battle, held by its TutorialBattleSystem: the drop-ship panel's
/// attack controls, and the lessons of the battle's phases: the text in Panel (message) with the hand
/// over the enemy's base while the capital is to be warped in, then the arrow over their star command.
/// </summary>
public class TutorialBattleUISystem : MonoBehaviour
{
	private int shownPhase = -1;
	private GameObject message;
	private GameObject pointer;

	public void openAttack()
	{
		UISystem.instance.panelDropShipUI.GetComponent<UIDropShipSystem>().addSkillsAndDronesUI();
	}

	public void show(int phase)
	{
		if (phase == shownPhase) {
			return;
		}
		shownPhase = phase;
		Destroy(message);
		Destroy(pointer);
		int kind = phase < TutorialSystem.PHASE_END ? TutorialSystem.KIND[phase] : -1;
		if (kind != TutorialSystem.LAUNCH && kind != TutorialSystem.FIGHT) {
			return;
		}
		message = TutorialSystem.addMessage(Localizable.parse("TUTORIAL_PHASE_" + phase));
		GameObject target = GameObject.Find(TutorialSystem.TARGET[phase]);
		if (target != null) {
			pointer = TutorialSystem.point(kind == TutorialSystem.LAUNCH ? "Panel (hand)" : "Panel (bouncingArrow)", target);
		}
	}
}
