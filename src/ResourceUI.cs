using UnityEngine;

/// <summary>
/// The home screen's resource panel; tells whether the player holds enough of each resource. Its
/// buttons, Button (resource1) to (resource3), open the detail of their resource.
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

	public void buttonClickHandler()
	{
		string name = UIButton.current.name;
		UIResourceDetailPopup.create(transform, name[name.Length - 2] - '1');
	}
}
