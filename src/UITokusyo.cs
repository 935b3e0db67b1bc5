/*
 * Opens a panel by instantiating its prefab under the UISystem root with its local transform
 * reset; close destroys that panel's GameObject.
 */
using UnityEngine;

public class UITokusyo : MonoBehaviour {

	public void close () {
		Destroy (gameObject);
	}

	public static void open () {
		var prefab = SceneSystem.ASSET.preLoadAsset<Transform> ("Prefabs/ui/Panel (tokusyo)", AssetSystem.LoadAssetMode.RESOURCES);
		var tokusyoPanel = Instantiate (prefab) as Transform;
		tokusyoPanel.parent = UISystem.instance.transform;
		tokusyoPanel.ResetLocalRTS ();
	}
}
