using UnityEngine;

/// <summary>
/// Marks a possible skill target with an icon that follows it; once blink is set the icon flashes
/// for a second and the mark goes away.
/// </summary>
public class TargetIcon : MonoBehaviour
{
	private const float BLINK_TIME = 1f;
	private const float BLINK_INTERVAL = 0.1f;

	public bool blink = false;

	private GameObject icon;
	private float blinkTime = 0f;

	void Start()
	{
		icon = Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Sprite (targetIcon)", AssetSystem.LoadAssetMode.RESOURCES)) as GameObject;
		icon.transform.parent = UISystem.instance.statusDisplayContainer.transform;
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one;
		icon.name = "Sprite (targetIcon)";
		icon.AddComponent<WorldObjectTrackable>().target = transform;
	}

	void Update()
	{
		if (!blink) {
			return;
		}
		blinkTime += Time.deltaTime;
		icon.SetActive(((int)(blinkTime / BLINK_INTERVAL)) % 2 == 1);
		if (blinkTime >= BLINK_TIME) {
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		Destroy(icon);
	}
}
