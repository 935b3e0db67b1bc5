using System.Collections;
using UnityEngine;

/// <summary>
/// Diamonds collected: in the world, a burst of particles at the pickup; on the interface, icons
/// flying from the pickup to the resource panel (DiamondCollectionEffect). The component removes
/// itself when done.
/// </summary>
public class DiamondCollectEffect : MonoBehaviour
{
	protected virtual string prefabName {
		get { return "Prefabs/effects/GameObject (diamondCollect)"; }
	}

	public void setEffect3d(Transform parent, Vector3 position, int quantity)
	{
		StartCoroutine(effect3d(parent, position, quantity));
	}

	public void setEffect2d(Transform parent, Vector3 position, int quantity)
	{
		for (int i = 0; i < quantity; i++) {
			DiamondCollectionEffect icon = gameObject.AddComponent<DiamondCollectionEffect>();
			icon.effectStartPoint = position;
			icon.effectEndPoint = UISystem.instance.panelResourceUI.transform.position;
			// Each icon leaves a little after the one before.
			icon.delay += i * 0.05f;
		}
		Destroy(this);
	}

	IEnumerator effect3d(Transform parent, Vector3 position, int quantity)
	{
		yield return StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(prefabName, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
		GameObject effect = (GameObject)Instantiate(SceneSystem.ASSET.getLoadedAsset<GameObject>(prefabName));
		effect.transform.parent = parent;
		effect.transform.position = position;
		ParticleSystem main = effect.transform.FindChild<ParticleSystem>("Particle System null/Particle System Main");
		if (main != null) {
			main.Emit(quantity);
		}
		Destroy(effect, 2f);
		Destroy(this);
	}
}
