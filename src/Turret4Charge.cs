/*
 * Counts 0.8 seconds, then calls weapon.fireTurret4 on the target and removes itself; it is
 * removed at once if the weapon or target is gone.
 */
using UnityEngine;

public class Turret4Charge : MonoBehaviour {
    private const float time = 0.8f;

    public float count = 0f;
    public Weapon weapon;
	public GameObject target;

	private void Update(){
		if(this.weapon == null){
            SceneSystem.ASSET.Destroy(this.gameObject);
            return;
		}

        if (this.target == null) {
            SceneSystem.ASSET.Destroy(this.gameObject);
            return;
        }

        this.count += Time.deltaTime;
        if (Turret4Charge.time <= this.count) {
            this.weapon.fireTurret4(this.target);
            SceneSystem.ASSET.Destroy(this.gameObject);
            return;
        }
	}
}
