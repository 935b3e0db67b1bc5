using UnityEngine;

/// <summary>
/// Interface side of a tutorial battle, held by its TutorialBattleSystem.
/// </summary>
public class TutorialBattleUISystem : MonoBehaviour
{
}
