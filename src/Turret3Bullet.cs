/*
 * Drives a charged turret shot that flies level toward a fixed point and explodes there. Start
 * parents the shot under the effect container, attaches its fireball particles, faces the target
 * horizontally, caps its life at 20 seconds and starts pauseEffect, which ends a 2.5-second
 * charge. During the charge, Update removes the shot if its turret is gone or dead, and it
 * captures the destination once. After the charge the shot steers and moves toward that point.
 * Within 1 unit, detonate spawns the explosion once, splashes nearby non-enemy objects and hits
 * the target if it is inside splashRange.
 */
using System.Collections;
using UnityEngine;

public class Turret3Bullet : MonoBehaviour {

	public float damage;
	public float splashDamage;
	public float splashRange;

	public GameObject target;
	public GameObject turret;

	/// <summary>
	/// Used as a Slerp fraction per second: at 0.02 s per frame the shot turns 10% of its remaining
	/// angle.
	/// </summary>
	private float rateOfTurn = 5f;
	private float speed = 8f;
	private Vector3 dir = Vector3.zero;
	private Vector3 targetPosition = Vector3.zero;

	private GameObject effectContainer;
    private bool explosionAdded = false;

    private bool chargeDidEnd = false;

	/// <summary>
	/// Direction and destination are captured once, so a target that moves later does not change
	/// the shot's course.
	/// </summary>
	private bool directionSet = false;
	private bool reachedDestination = false;

	private void Start() {
		this.effectContainer = SceneSystem.getEffectContainer();

		// Under the effect container the shot is no longer a child of the turret, so destroying
		// the turret does not remove it; Update handles that case during the charge.
		this.gameObject.transform.parent = this.effectContainer.transform;

		GameObject aTurret3FireBall = (GameObject) Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/Battle/Eff_Battle_Turret_Attack02", AssetSystem.LoadAssetMode.RESOURCES));
		aTurret3FireBall.transform.parent = this.transform;
		aTurret3FireBall.transform.localRotation = Quaternion.identity;
		aTurret3FireBall.transform.localPosition = Vector3.zero;
		aTurret3FireBall.transform.localScale = Vector3.one;
		aTurret3FireBall.name = "Particle System (turret3FireBall)";

		if (this.target != null) {
			Vector3 aPosition = this.target.transform.position;
			aPosition.y = this.transform.position.y;
			this.gameObject.transform.LookAt(aPosition);
		}

		Destroy(this.gameObject, 20f);

		StartCoroutine("pauseEffect");
	}

    private void Update () {
        //スタートのタイムラグ中に、このタレットが破壊されていたら自身も破壊する
        if (!this.chargeDidEnd && !ReferenceEquals(this.turret, null)) {

            // The outer check uses ReferenceEquals, which is true only if a turret was ever
            // assigned. Unity's == here also treats a destroyed turret as null, which gives null
            // health and removes the shot.
            HealthSystem aHealth = this.turret == null ? null : this.turret.GetComponent<HealthSystem>();
            if (aHealth == null || aHealth.health <= 0) {
                Destroy(this.gameObject);
                return;
            }
        }

		// 敵爆弾に到着している場合は弾の操作をしない
		if (this.reachedDestination) {
			return;
		}

		// ターゲットがいて向き決めてなかったら向きを決める
		if (this.target != null && !this.directionSet) {
			Vector3 targetPosition = this.target.transform.localPosition;
			// When the target sits under a parent other than the world, that parent's local
			// position becomes the destination.
			if (this.target.transform.parent.gameObject != SceneSystem.WORLD) {
				targetPosition = this.target.transform.parent.gameObject.transform.localPosition;
			}
			// The height is flattened to the shot's own, so it travels level.
			targetPosition.y = this.transform.localPosition.y;
			this.dir = targetPosition - this.transform.localPosition;

			this.directionSet = true;
			this.targetPosition = targetPosition;
		}

        // チャージが完了するまで弾の操作をしないようにする
        if (!this.chargeDidEnd) {
            return;
        }

		// ターゲットのいる方に向く
		Quaternion targetRotation = Quaternion.LookRotation(this.dir);
		transform.rotation = Quaternion.Slerp(this.transform.rotation, targetRotation, this.rateOfTurn * Time.deltaTime);
 
		// 前方へ移動
		this.transform.Translate(new Vector3(0, 0, speed * Time.deltaTime));

		// 目の前まで到達していたら爆発
		float distance = Vector3.Distance(transform.localPosition, this.targetPosition);
		// Once reachedDestination is set, later frames return early until the deferred Destroy
		// removes the object.
		if (distance < 1f) {
			this.reachedDestination = true;
			this.detonate();
		}
	}

	private IEnumerator timeDetonation() {
		yield return new WaitForSeconds(1.5f);
		this.detonate();
	}

	private void detonate() {
		// Unity destroys the object at the end of the frame, so the explosion and damage below
		// still use this transform.
		UnityEngine.Object.Destroy(gameObject);
		this.addExplosion();

		if (this.target == null) {
			return;
		}

		this.causeSplashDamage(this.target);

		// Example: with splashRange 3, a target 2.5 units from the detonation point takes damage
		// and one 4 units away does not. The splash pass itself always skips the target.
		if (Vector3.Distance(this.transform.position, this.target.transform.position) <= this.splashRange) {
			this.target.GetComponent<HealthSystem>().takeDamage(this.damage);
		}
	}

	private IEnumerator pauseEffect() {
		yield return new WaitForSeconds (2.5f);
		this.chargeDidEnd = true;
	}

	private void addExplosion() {
		if (this.explosionAdded) {
			return;
		}
		GameObject aExplosion = (GameObject) Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/Battle/Eff_Battle_Turret_Attack01", AssetSystem.LoadAssetMode.RESOURCES));
		aExplosion.transform.parent = this.effectContainer.transform;
		aExplosion.transform.localPosition = this.gameObject.transform.localPosition;
		aExplosion.transform.localScale = Vector3.one;
		aExplosion.name = "GameObject (hit)";

		UnityEngine.Object.Destroy(aExplosion, 2f);

		SoundSystem.playSE(63);

        WorldShakable aWorldShake = SceneSystem.WORLD.GetComponent<WorldShakable>();
        if (aWorldShake == null) {
            aWorldShake = SceneSystem.WORLD.AddComponent<WorldShakable>();
        }
        aWorldShake.setExplosionShake();

        this.explosionAdded = true;
	}

	private void causeSplashDamage(GameObject initialHitObject) {
		Collider[] colliders = Physics.OverlapSphere(this.transform.position, this.splashRange);

		for (int i = 0; i < colliders.Length; i++) {
			GameObject aObject = colliders[i].gameObject;
			if (aObject == initialHitObject) {
				continue;
			}

			Status aState = aObject.GetComponent<Status>();
			// Only colliders whose object has a Status with a non-enemy alliance take splash
			// damage. An object with several colliders in range is hit once per collider.
			if (aState != null && aState.alliance != Status.TYPE_ENEMY) {
				HealthSystem aHealthSystem = aObject.GetComponent<HealthSystem>();
				if (aHealthSystem != null) {
					aHealthSystem.takeDamage(this.splashDamage);
				}
			}
		}
	}
}
