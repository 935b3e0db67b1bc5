/*
 * Fires a fan of five non-homing shots toward the nearest opposing unit. use() spends a charge and
 * plays the charge effect. After the base delay, Update runs activateSkill once; it picks the
 * closest non-allied, non-mine Status by straight distance and passes it to createMissiles through
 * the inherited targetObject, clearing it afterwards.
 */
using UnityEngine;

public class FiveShot : SkillCharge {

	public float[] shotAngles = new float[5];
	public Vector3[] shotVectors = new Vector3[5];

	// Use this for initialization
	public override void Start () {
        id = 303;
		interfaced = false;
		hitSound = 25;
        base.Start();

	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
        if ( isCharged && !didFire) {
            activateSkill();
            isCharged = false;
            didFire = true;
        }
	}
	
	public override bool use()
	{
		if (base.use()) {
			playChargeEffects();
			return true;
		}
		return false;
	}

    void activateSkill() {
        var survey = FindObjectsOfType(typeof(Status)) as Status[];

        // find closest enemy ship
        float approxDistance = float.MaxValue;
        float distance = 0;
        for (int i = 0; i < survey.Length; i++) {
            if (survey[i] == null || 
                survey[i].alliance == GetComponent<Status>().alliance ||
                survey[i].idType == Status.ID_TYPE_MINE
                ) {
                continue;
            }
            distance = Vector3.Distance(transform.position, survey[i].gameObject.transform.position);
            if (distance < approxDistance) {
                approxDistance = distance;
                targetObject = survey[i].gameObject;
            }

        }


        if (targetObject != null) {
            createMissiles();
            targetObject = null;
		}
    }

	/// <summary>
	/// Expects targetObject to be set, as activateSkill ensures.
	/// </summary>
	public void createMissiles() {
		var targetObject = this.targetObject;
		var angle = (transform.position.x - targetObject.transform.position.x);
		var side = (transform.position.z - targetObject.transform.position.z);
		// Atan2 of the caster-minus-target vector plus π gives the heading toward the target in
		// the XZ plane: for a target straight along +x this is π + π, which points along +x.
		var degree = (Mathf.Atan2(side, angle) + Mathf.PI);
		// The five angles spread ±45° and ±22.5° around that heading.
		shotAngles[0] = degree + Mathf.PI / 4;
		shotAngles[1] = degree + Mathf.PI / 8;
		shotAngles[2] = degree;
		shotAngles[3] = degree - Mathf.PI / 8;
		shotAngles[4] = degree - Mathf.PI / 4;
		
		
		
		int distance = 400;
		
		for (int i = 0; i < shotAngles.Length; i++) {
			Vector3 moveDir = new Vector3(Mathf.Cos(shotAngles[i]), 0, Mathf.Sin(shotAngles[i]));
			// Each shot aims at a point 400 units out along its angle; the world's local position
			// is subtracted from that point to give the target location.
			shotVectors[i] = this.transform.position + moveDir * distance;
			var shotTargetVector = shotVectors[i] - world.transform.localPosition;
			var missileName = "Eff_Battle_FiveShot2";
			var path = "Prefabs/effects/Battle/";
			var missile = Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>(path + missileName, AssetSystem.LoadAssetMode.RESOURCES)) as GameObject;
			var speed = missile.GetComponent<EffectControllable>().bulletSpeed;
			// A prefab without a positive bullet speed falls back to 1.5.
			if (speed <= 0) {
				speed = 1.5f;
			}

			var controller = missile.GetComponent<Missile>();
			if (controller == null) {
				controller = missile.AddComponent<Missile>();
			}
			else {
				controller.initalaize();
			}
			controller.targetLocation = shotTargetVector;
			controller.target = null;
			// The shot gets a fixed location rather than a target object.
			controller.nonTargeting = true;
			controller.alliance = (int)this.GetComponent<Status>().alliance;
			controller.damage = attack;
			controller.stun = stun;
			controller.range = 100;
			controller.hitSnd = hitSound;
			controller.hitEffect = "Battle/Eff_Battle_FiveShotHit";
			controller.speed = speed;
			controller.destroyDelayTime = 2f;
			controller.radius = 0.5f;

			var container = Missile.getMissileContainer();
			missile.transform.parent = container.transform;
			missile.transform.localPosition = transform.localPosition;
			missile.transform.localScale = Vector3.one;
			missile.name = missileName;
			// The sound plays once per shot, five times per volley.
			SoundSystem.playSE(13);
		}
	}
}
