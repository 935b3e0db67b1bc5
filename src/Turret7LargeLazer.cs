/*
 * Runs a turret's long beam and the trigger that deals its damage. fire picks the target,
 * preferring a visible enemy capital found by searchForCapital, then runs fire_. fire_ shows
 * warm-up effects first and beam and muzzle effects half a second before warmup ends. It then
 * enables a 100-unit trigger box carrying Turret7LazerColliderHit for duration seconds. While
 * isFiring is set, Update keeps the box turned along firingAngle and keeps the effects and hit
 * endpoints on the first muzzle. Turret7LazerColliderHit damages each other-alliance HealthSystem
 * every physics step it stays inside and spawns a hit effect at most once a second per collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// startPosition and endPosition are local-space beam ends kept current by
/// Turret7LongRangeLazer.Update, and time is reset to 0 at each shot.
/// </summary>
public class Turret7LazerColliderHit : MonoBehaviour {
	public float damage;
	public float time;
	public Vector3 startPosition = Vector3.zero;
	public Vector3 endPosition = Vector3.zero;
	/// <summary>
	/// Per collider, the time before which no new hit effect is spawned.
	/// </summary>
	private Dictionary<Collider, float> hitEffectEndTime = new Dictionary<Collider, float>();
   
	private void Awake(){
		// Unity sends trigger messages only when a Rigidbody is involved; a kinematic one without
		// gravity lets this box report overlaps without being moved by physics.
		Rigidbody body = this.gameObject.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
	}

	public void Update(){
		this.time += Time.deltaTime;
	}

	/// <summary>
	/// Called each physics step for every overlapping collider, so damage is per step: with a 0.02
	/// s fixed step, one second inside costs 50 times damage.
	/// </summary>
	public void OnTriggerStay(Collider collider){
        HealthSystem health = collider.gameObject.GetComponent<HealthSystem>();
        if (health != null) {
            // Both the hit object and this box's parent, the turret, must carry a Status; only
            // differing alliances take damage.
            if (collider.gameObject.GetComponent<Status>().alliance != this.transform.parent.gameObject.GetComponent<Status>().alliance) {
                health.takeDamage(this.damage);

                if (!this.hitEffectEndTime.ContainsKey(collider)) {
                    // A first contact records the current time, so its effect spawns at once and
                    // then at most once per second.
                    this.hitEffectEndTime[collider] = this.time;
                }

                if (this.hitEffectEndTime[collider] <= this.time) {
                    this.hitEffectEndTime[collider] = this.time + 1f;

                    float d = Vector3.Distance(this.startPosition, SceneSystem.worldToLocalPosition(collider.gameObject.transform.position)); // Collider(衝突体)の距離
                    Vector3 v = Vector3.Normalize(this.endPosition - this.startPosition); // レーザーのベクトル
                    // The effect sits on the beam at the object's distance from the start.
                    // Example: start (0,0,0), end (100,0,0) and object at (30,0,40) give d 50 and
                    // pos (50,0,0).
                    Vector3 pos = this.startPosition + v * d;

                    GameObject parent = SceneSystem.getEffectContainer();
                    string name = "Eff_Battle_Ray_Hit";
                    string path = "Prefabs/effects/Battle/";
                    GameObject instance = (GameObject)SceneSystem.ASSET.Instantiate(path + name);
                    instance.name = name;
                    instance.transform.SetParent(parent.transform, false);
                    instance.transform.localPosition = pos;
                    instance.transform.localScale = Vector3.one;
                    instance.transform.localRotation = Quaternion.identity;
                    SceneSystem.ASSET.Destroy(instance, 1);
                }
            }
        }
	}
}

public class Turret7LongRangeLazer : MonoBehaviour {

	public GameObject target;
	
	public float attack;
	public float duration;
	public float warmup;
	public float size = 0.3f;
	public bool isFiring;

	public GameObject capital;
	public bool didFindCapital;
	public bool capitalDestroyed;
	
	public Vector3 lastPosition = Vector3.zero;
	
	/// <summary>
	/// -1 marks the angle as not yet computed; Update then derives it from lastPosition through
	/// getAngle.
	/// </summary>
	public float firingAngle = -1f;

	public BoxCollider collider;
	public Turret7LazerColliderHit colliderHit;

	public GameObject chargeEffect;
	public GameObject warmUpEffect;
	public GameObject muzzleEffect;
	public GameObject lazerEffect;

	private void Update () {
		if (!this.isFiring) {
			return;
		}
		if (this.firingAngle == -1f) {
			this.firingAngle = this.getAngle(this.lastPosition);
		}

		// collider
		if (this.collider != null) {
			// The box spans local x from 0 to 100, so this yaw turns its +x toward the target.
			// Example: a target straight along +x gives firingAngle π, so the yaw is -(180 - 180)
			// = 0.
			this.collider.transform.eulerAngles = new Vector3(0f, -(this.firingAngle * Mathf.Rad2Deg - 180f), 0f);
			this.collider.transform.localPosition = Vector3.zero;
		}
	
        Vector3 startPosition = this.GetComponentInChildren<StructureMesh>().muzzle[0].transform.position;
        // getAngle measures from the target to the turret, so negating cos and sin points 100
        // units from the turret toward the target; y is then set to the muzzle height.
        Vector3 endPosition = transform.position + new Vector3(-Mathf.Cos(this.firingAngle) * 100f, transform.position.y, -Mathf.Sin(this.firingAngle) * 100f);
		endPosition.y = startPosition.y;
		if (this.warmUpEffect != null) {
            this.warmUpEffect.transform.localPosition = SceneSystem.worldToLocalPosition(startPosition);
            this.warmUpEffect.transform.localRotation = Quaternion.LookRotation(endPosition - startPosition);
        }
		if (this.lazerEffect != null) {
            this.lazerEffect.transform.localPosition = SceneSystem.worldToLocalPosition(startPosition);
            this.lazerEffect.transform.localRotation = Quaternion.LookRotation(endPosition - startPosition);
        }
		if (this.colliderHit != null) {
            this.colliderHit.startPosition = SceneSystem.worldToLocalPosition(startPosition);
            this.colliderHit.endPosition = SceneSystem.worldToLocalPosition(endPosition);
		}
	}

	/// <summary>
	/// The effects live under the effect container, not under this turret, so they are removed here
	/// or they would outlast it.
	/// </summary>
	private void OnDestroy() {
		if (this.chargeEffect != null) {
			SceneSystem.ASSET.Destroy(this.chargeEffect);
			this.chargeEffect = null;
		}
		if (this.warmUpEffect != null) {
			SceneSystem.ASSET.Destroy(this.warmUpEffect);
			this.warmUpEffect = null;
		}
		if (this.muzzleEffect != null) {
            SceneSystem.ASSET.Destroy(this.muzzleEffect);
			this.muzzleEffect = null;
		}
		if (this.lazerEffect != null) {
            SceneSystem.ASSET.Destroy(this.lazerEffect);
			this.lazerEffect = null;
		}
	}
	
	public void fire(GameObject target, float attack, float size, float duration, float warmup) {
		this.isFiring = true;

		// Without a found capital, fire returns before setting the target or starting fire_, so no
		// beam is produced.
		if (!this.didFindCapital) {
			this.searchForCapital();

			if (!this.didFindCapital) {
				return;
			}
		}

		// Unity's == reports a destroyed capital as null; that sets capitalDestroyed for good, so
		// later shots use the given target.
		if (!this.capitalDestroyed && this.capital == null) {
			this.capitalDestroyed = true;
		}

		// In a tutorial battle the given target is always used; otherwise the capital is preferred
		// while it exists.
		if (SceneSystem.isBattle && SceneSystem.isTutorial) {
			this.target = target;
		}
		else if (this.capitalDestroyed || this.capital == null) {
			this.target = target;
		}
		else {
			this.target = this.capital;
		}

		this.attack = attack;
		this.size = size;
		this.warmup = warmup;
		this.duration = duration;
		// Runs after the target is chosen, so lastPosition comes from that target.
		this.resetLazerAngle();

		// fire_ runs synchronously up to its first yield, so the warm-up effects appear during
		// this call.
		StartCoroutine(fire_());
	}
	
	private IEnumerator fire_() {
        createWarmUpLazerEffect();
        // Example: warmup 2 and duration 3 give warm-up effects at 0 s, beam effects at 1.5 s and
        // damage from 2 s to 5 s.
        yield return new WaitForSeconds(warmup - 0.5f);
        createLazerEffect();
		yield return new WaitForSeconds (0.5f);

        SceneSystem.ASSET.Destroy(chargeEffect);
        chargeEffect = null;
        SceneSystem.ASSET.Destroy(warmUpEffect);
        warmUpEffect = null;

        // The box is built once and reused; its size, including the beam thickness from this.size,
        // is fixed at that first shot, and its centre at x 50 makes it reach 100 units out.
        if (this.collider == null) {
			this.collider = new GameObject("GameObject (lazerCollider)").AddComponent<BoxCollider>();
            this.collider.gameObject.transform.parent = this.gameObject.transform;
            this.collider.gameObject.transform.localPosition = Vector3.zero;
            this.collider.enabled = false;
            this.collider.isTrigger = true;
            this.collider.size = new Vector3(100, 8f, this.size);
            this.collider.center = new Vector3(50f, 1f, 0);
            this.colliderHit = this.collider.gameObject.AddComponent<Turret7LazerColliderHit>();
        }
        this.colliderHit.damage = this.attack;
		// Damage and timer are refreshed on every shot because the box is reused.
		this.colliderHit.time = 0f;
		this.collider.gameObject.SetActive(true);
        this.collider.enabled = true;

		yield return new WaitForSeconds (this.duration);

        SceneSystem.ASSET.Destroy(this.muzzleEffect);
        this.muzzleEffect = null;
        // Particles are stopped and the object is destroyed 2 s later, letting the beam fade; the
        // box is deactivated, not destroyed, so the next shot reuses it.
        this.lazerEffect.GetComponent<EffectControllable>().stopParticles();
        SceneSystem.ASSET.Destroy(this.lazerEffect, 2f);
        this.lazerEffect = null;
        this.collider.gameObject.SetActive(false);
		this.isFiring = false;
	}

    private void createWarmUpLazerEffect() {
        GameObject effectContainer = SceneSystem.getEffectContainer();

		Vector3 startPosition = this.GetComponentInChildren<StructureMesh>().muzzle[0].transform.position;
        Vector3 endPosition = transform.position + new Vector3(-Mathf.Cos(this.firingAngle) * 100f, transform.position.y, -Mathf.Sin(this.firingAngle) * 100f);
		endPosition.y = startPosition.y;

        SoundSystem.playSE(58);

        // Each effect is created only when missing, so a call while one exists keeps the existing
        // object.
        if (this.chargeEffect == null) {
            string path = "Prefabs/effects/Battle/";
            string name = "Eff_Battle_LazerCharge";
            this.chargeEffect = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset(path + name, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
            this.chargeEffect.name = name;
            this.chargeEffect.transform.parent = effectContainer.transform;
            this.chargeEffect.transform.localScale = Vector3.one;
			this.chargeEffect.transform.localPosition = SceneSystem.worldToLocalPosition(startPosition);
			this.chargeEffect.transform.localRotation = Quaternion.LookRotation(endPosition - startPosition);
		}

        if (this.warmUpEffect == null) {
            string path = "Prefabs/effects/Battle/";
            string name = "Eff_Battle_Laser_WarmUP";
            this.warmUpEffect = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset(path + name, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
            this.warmUpEffect.name = name;
            this.warmUpEffect.transform.parent = effectContainer.transform;
            this.warmUpEffect.transform.localScale = Vector3.one;
			this.warmUpEffect.transform.localPosition = SceneSystem.worldToLocalPosition(startPosition);
			this.warmUpEffect.transform.localRotation = Quaternion.LookRotation(endPosition - startPosition);
		}
    }

	private void createLazerEffect() {
        GameObject effectContainer = SceneSystem.getEffectContainer();

        Vector3 startPosition = this.GetComponentInChildren<StructureMesh>().muzzle[0].transform.position;
        Vector3 endPosition = transform.position + new Vector3(-Mathf.Cos(this.firingAngle) * 100f, transform.position.y, -Mathf.Sin(this.firingAngle) * 100f);
		endPosition.y = startPosition.y;

        if (this.muzzleEffect == null) {
            string name = "Eff_Battle_Ray_MuzzleFlash";
            string path = "Prefabs/effects/Battle/";
            this.muzzleEffect = (GameObject)SceneSystem.ASSET.Instantiate(path + name);
            this.muzzleEffect.name = name;
            this.muzzleEffect.transform.parent = effectContainer.transform;
			this.muzzleEffect.transform.localPosition = SceneSystem.worldToLocalPosition(startPosition);
			this.muzzleEffect.transform.localRotation = Quaternion.LookRotation(endPosition - startPosition);
			this.muzzleEffect.transform.localScale = Vector3.one;
		}
	
		if (this.lazerEffect == null) {
            string path = "Prefabs/effects/Battle/";
            string name = "Eff_Battle_Laser_02";
            this.lazerEffect = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset(path + name, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
            this.lazerEffect.name = name;
            this.lazerEffect.transform.parent = effectContainer.transform;
            this.lazerEffect.transform.localScale = Vector3.one;
			this.lazerEffect.transform.localPosition = SceneSystem.worldToLocalPosition(startPosition);
			this.lazerEffect.transform.localRotation = Quaternion.LookRotation(endPosition - startPosition);
		}
	}
	
	/// <summary>
	/// With a null target nothing changes and the previous firingAngle remains.
	/// </summary>
	private void resetLazerAngle() {
		if (this.target != null) {
			this.lastPosition = this.target.transform.position;
			this.firingAngle = -1f;
		}
	}
	
	private float getAngle(Vector3 pos) {
		float dir_x = this.transform.position.x - pos.x;
		float dir_z = this.transform.position.z - pos.z;
		// Atan2 of the turret minus the point gives the direction from that point to the turret,
		// in radians between -π and π.
		float angle = Mathf.Atan2(dir_z, dir_x);
		return angle;
	}
	
	private void searchForCapital() {
		Status[] objects = FindObjectsOfType(typeof(Status)) as Status[];
		for (int i=0; i<objects.Length; i++) {
            if (objects[i] == null) {
                continue;
            }
			
			HealthSystem health = objects[i].gameObject.GetComponent<HealthSystem>();
			if (health == null) {
				continue;
			}

			// The loop does not stop at a match, so with several enemy capitals the last one found
			// is kept; hidden ones and those without a HealthSystem are skipped.
			if (Status.getIDType((int)objects[i].id) == Status.ID_TYPE_CAPITAL && objects[i].alliance != this.gameObject.GetComponent<Status>().alliance && objects[i].isHidden == false) {
				this.capital = objects[i].gameObject;
				this.didFindCapital = true;
			}
		}
	}
}
