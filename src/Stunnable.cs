using UnityEngine;

/// <summary>
/// Holds a hit unit still and silent: its Movable and Weapon are switched off until duration has
/// run down, then switched back on and this component removes itself. A new hit sets duration
/// again, which extends the stun.
/// </summary>
public class Stunnable : MonoBehaviour {
	public float duration;

	private Movable movable;
	private Weapon weapon;

	void Start() {
		movable = GetComponent<Movable>();
		weapon = GetComponent<Weapon>();
		if (movable != null) {
			movable.enabled = false;
		}
		if (weapon != null) {
			weapon.enabled = false;
		}
	}

	void Update() {
		duration -= Time.deltaTime;
		if (duration <= 0) {
			Destroy(this);
		}
	}

	void OnDestroy() {
		if (movable != null) {
			movable.enabled = true;
		}
		if (weapon != null) {
			weapon.enabled = true;
		}
	}
}
