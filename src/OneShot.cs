/*
 * Fires a single homing plasma shot with splash at the nearest living opposing unit. use() spends
 * a charge and plays the charge effect. After the base delay, Update runs activateSkill once; it
 * picks a target, passes it with the skill's attack and splash stats to _createMissile, then
 * clears targetObject.
 */
using UnityEngine;

public class OneShot : SkillCharge {
	
    // Use this for initialization
	public override void Start () {
        id = 300;
		interfaced = false;
		hitSound = 16;
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () {
        base.Update();
        if (isCharged && !didFire) {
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
        Vector3 fromTarget = Vector3.zero;
        float distance = 0;
        float magnitude = float.MaxValue;
        for (int i = 0; i < survey.Length; i++) {
            if (survey[i] == null || 
                survey[i].alliance == GetComponent<Status>().alliance ||
                survey[i].idType == Status.ID_TYPE_MINE
                ) {
                continue;
            }
            HealthSystem health = survey[i].GetComponent<HealthSystem>();
            if (health == null) {
                continue;
            }
            if (health.health <= 0) {
                continue;
            }
            // Distance is measured in the XZ plane only, so a height difference does not change
            // which unit is nearest.
            fromTarget = transform.position - survey[i].gameObject.transform.position;
            fromTarget.y = 0;
            distance = fromTarget.magnitude;
            if (distance < magnitude) {
                magnitude = distance;
                targetObject = survey[i].gameObject;
            }

        }


        if (targetObject != null) {
            // Both attack and splashDamage already include the capital attack bonus applied in
            // SkillCharge.Start.
            _createMissile(gameObject, targetObject, attack, splashDamage, splashRange);
            targetObject = null;
        }
    }

    static void _createMissile(GameObject attackerObject, GameObject targetObject, float attack_, float splashDamage, float splashRange) {

        // The static helper works only from its parameters, so the caller chooses both the shooter
        // and the target.
        var missile = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/effects/Battle/Eff_Battle_PlasmaShot"));
        var speed = missile.GetComponent<EffectControllable>().bulletSpeed;
        // A non-positive bullet speed on the prefab is replaced by 1.5.
        if (speed <= 0) {
            speed = 1.5f;
        }

        var controller = missile.AddComponent<Missile>();
        // The missile is given the target object itself, unlike FiveShot's fixed points.
        controller.target = targetObject;
        controller.alliance = (int)attackerObject.GetComponent<Status>().alliance;
        controller.damage = attack_;
        controller.range = 100;
        controller.hitSnd = 25;
        controller.speed = speed;
        controller.destroyDelayTime = 2f;
        controller.radius = 0.5f;

        var container = Missile.getMissileContainer();
        missile.transform.parent = container.transform;
        // The spawn point is the attacker's local position inside the missile container.
        missile.transform.localPosition = attackerObject.transform.localPosition;
        missile.transform.localScale = Vector3.one;
        missile.name = "GameObject (missile)";
        controller.splashDamage = splashDamage;
        controller.splashRange = splashRange;
        controller.hitEffect = "Battle/Eff_Battle_PlasmaShot_Hit";
        SoundSystem.playSE(16);
    }
}
