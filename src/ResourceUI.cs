using UnityEngine;

/// <summary>
/// The home screen's resource panel; tells whether the player holds enough of each resource.
/// </summary>
public class ResourceUI : MonoBehaviour
{
	public bool canUseResource1(int amount)
	{
		return SceneSystem.DATA.hasEnoughResources(amount, 0, 0);
	}

	public bool canUseResource2(int amount)
	{
		return SceneSystem.DATA.hasEnoughResources(0, amount, 0);
	}

	public bool canUseResource3(int amount)
	{
		return SceneSystem.DATA.hasEnoughResources(0, 0, amount);
	}
}
