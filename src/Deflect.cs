/*
 * Gives allied drones near the caster a deflect shield for a timed window. use() spends a charge;
 * once the base class's delay runs out, its Update sets isCharged with didFire false, and this
 * Update runs activateSkill once. That starts the window, shields the drones, attaches the ground
 * field and plays a sound. While the window lasts, drones in range are rescanned every 0.2 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class Deflect : SkillCharge {
    private const float SEARCH_INTERVAL = 0.2f;

    private bool isActive = false;
    private float searchIntervalTime = 0;

    // Use this for initialization
	public override void Start () {

        id = 312;
        base.Start();
		
	}
	
	// Update is called once per frame
	public override void Update () {
        base.Update();
        // Runs after base.Update so a charge restored this frame fires at once, and only once per
        // use.
        if ( isCharged && !didFire) {
            activateSkill();
            isCharged = false;
            didFire = true;
        }

        if (isActive) {
            // The inherited time field doubles as elapsed active time; base.Update leaves it alone
            // here because the tally is full again by now.
            time += Time.deltaTime;
            if (time >= duration) {
                isActive = false;
            }
            else {
                searchIntervalTime += Time.deltaTime;
                if (searchIntervalTime >= SEARCH_INTERVAL) {
                    searchIntervalTime = 0;
                    performHeal();
                }
            }
        }
	}

    public override bool use() {
        if (isActive) {
            return false;
        }

        if (base.use()) {
            return true;
        }

        return false;
    }

    void activateSkill() {
        time = 0;
        isActive = true;
        performHeal();
        addRadius();
        SoundSystem.playSE(17);
    }

    void performHeal() {
        Debug.Log("heal " + attack +", effectDuration" 
            + effectDuration + ", duration " + duration
            );
        List<GameObject> objects = getMinionsInRange();
        HealthSystem healthSystem = null;
        for (int i = 0; i < objects.Count; i++) {
            healthSystem = objects[i].GetComponent<HealthSystem>();
            // Only drones whose deflect health is used up get a new value, maxHealth times the
            // skill's health stat: 200 and 0.3 give 60. A drone returned twice because it has
            // several colliders is skipped the second time.
            if (healthSystem != null && healthSystem.deflectHealth <= 0) {
                healthSystem.deflectHealth = healthSystem.maxHealth * health;
                if (objects[i].GetComponent<DeflectShield>() == null) {
                    var shield = objects[i].AddComponent<DeflectShield>();
                    shield.duration = effectDuration;
                }
            }
        }
    }


    List<GameObject> getMinionsInRange() {
        List<GameObject> objects = new List<GameObject>(); 
        // The sphere's radius is half of range, so range 10 covers drones within 5 units; the
        // caster itself is excluded.
        Collider[] survey = Physics.OverlapSphere(transform.position, range * 0.5f);
        Status status = null;
        int idType = 0;

        for (int i = 0; i < survey.Length; i++) {
            if (survey[i] == null) {
                continue;
            }

            status = survey[i].gameObject.GetComponent<Status>();
            if (status == null) {
                continue;
            }
            idType = Status.getIDType(status.id);
            if (idType == Status.ID_TYPE_DRONE &&
                survey[i].gameObject != gameObject &&
                status.alliance == GetComponent<Status>().alliance) {
                objects.Add(survey[i].gameObject);
            }
        }

        return objects;
    }

    void addRadius() {
        if (transform.FindChild("GameObject (radius)") != null) {
            return;
        }
        
        var radiusObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/effects/Battle/Eff_Battle_Deflect Field"));
        radiusObject.transform.parent = gameObject.transform;
        radiusObject.transform.localPosition = Vector3.zero;
        radiusObject.transform.localScale = Vector3.one;
        radiusObject.name = "GameObject (radius)";
        var pos = radiusObject.transform.position;
        pos.y = 0f;
        radiusObject.transform.position = pos;
        // The field lives for the longer of the window and its own effect lifetime: duration 5
        // with lifeTime 3 gives 5 s, and duration 2 gives 3 s.
        if (duration <= radiusObject.GetComponent<EffectControllable>().lifeTime) {
            GameObject.Destroy(radiusObject, radiusObject.GetComponent<EffectControllable>().lifeTime);
        }
        else {
            GameObject.Destroy(radiusObject, duration);
        }
        
    }
}
