/*
 * Keeps a passive shield effect on one drone until its deflect health runs out or duration seconds
 * pass, whichever comes first, then removes the effect and itself. Deflect sets duration right
 * after adding the component, before Start runs.
 */
using UnityEngine;

public class DeflectShield : MonoBehaviour {
    public float duration;
    float time;

    HealthSystem healthSystem;
    GameObject effectMesh;

    // Use this for initialization
	void Start () {
        time = 0;
        healthSystem = gameObject.GetComponent<HealthSystem>();
        effectMesh = Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>(
            "Prefabs/effects/Battle/Eff_Battle_Deflect Field_Passive", AssetSystem.LoadAssetMode.RESOURCES
            )) as GameObject;
        effectMesh.transform.localPosition = Vector3.zero;
        effectMesh.transform.localScale = Vector3.one;
        effectMesh.transform.rotation = Quaternion.identity;
        effectMesh.transform.SetParent(gameObject.transform, false);
        var pos = effectMesh.transform.position;
        pos.y = 1.5f;
        effectMesh.transform.position = pos;
	}
	
	// Update is called once per frame
	void Update () {
        if (healthSystem == null) {
            return;
        }

        time += Time.deltaTime;
        if (time >= duration) {
            // Zeroing deflect health on timeout lets the check below handle both ways of ending.
            healthSystem.deflectHealth = 0;
        }

        if (healthSystem.deflectHealth <= 0) {
            Destroy(effectMesh);
            Destroy(this);
        }
	}
}
