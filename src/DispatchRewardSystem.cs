using UnityEngine;

/// <summary>
/// Added to the world when the player's alliance dispatch has come back: collects its reward once,
/// then removes itself.
/// </summary>
public class DispatchRewardSystem : MonoBehaviour
{
	void Start()
	{
		SceneSystem.DATA.collectDispatchReward();
		Destroy(this);
	}
}
