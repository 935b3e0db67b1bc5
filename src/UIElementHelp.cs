using System;
using UnityEngine;

/// <summary>
/// Help window of the element system; closing it raises onClose.
/// </summary>
public class UIElementHelp : MonoBehaviour
{
	public event Action onClose;

	public void close()
	{
		Destroy(gameObject);
		if (onClose != null) {
			onClose();
		}
	}

	public static UIElementHelp open()
	{
		var prefab = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (elementHelp)", AssetSystem.LoadAssetMode.RESOURCES);
		var panel = Instantiate(prefab) as Transform;
		panel.parent = UISystem.instance.transform;
		panel.ResetLocalRTS();
		return panel.GetComponent<UIElementHelp>();
	}
}
