/*
 * Enrages allied drones near the caster for a timed window. use() is refused while a window runs;
 * otherwise the base class spends a charge. After its delay, this Update runs activateSkill once
 * to start the window, apply the effect, attach the ground field and play a sound. During the
 * window, drones in range are rescanned every 0.2 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class Rage : SkillCharge {
    private const float SEARCH_INTERVAL = 0.2f;

    private bool isActive = false;
    private float searchIntervalTime = 0;
    private float durationTime = 0;

    // Use this for initialization
	public override void Start () {

        id = 311;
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

        if (isActive) {
            // durationTime tracks the window separately from the inherited time field used by the
            // charge delay.
            durationTime += Time.deltaTime;
            if (durationTime >= duration) {
                isActive = false;
            }
            else {
                searchIntervalTime += Time.deltaTime;
                if (searchIntervalTime >= SEARCH_INTERVAL) {
                    searchIntervalTime = 0;
                    performRage();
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
        durationTime = 0;
        isActive = true;
        performRage();
        addRadius();
        SoundSystem.playSE(9);
    }

    void performRage() {
        List<GameObject> objects = getMinionsInRange();
        for (int i = 0; i < objects.Count; i++) {
            // A drone that already carries a RageEnhanceable is skipped, so the effect is not
            // stacked or refreshed. This also means a drone returned twice through several
            // colliders gets just one.
            if (objects[i].GetComponent<RageEnhanceable>() != null) {
                continue;
            }
            var rage = objects[i].gameObject.AddComponent<RageEnhanceable>();
            // The component receives the skill's speed, attack and effectDuration.
            rage.speed = speed;
            rage.attack = attack;
            rage.duration = effectDuration;
        }
    }


    List<GameObject> getMinionsInRange() {
        List<GameObject> objects = new List<GameObject>(); 
        // The search radius is half the range stat, and the caster itself is left out.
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
        // A child already named this way, whoever created it, stops a second field from spawning.
        if (transform.FindChild("GameObject (radius)") != null) {
            return;
        }
        
        var radiusObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/effects/Battle/Eff_Battle_Rage Field"));
        radiusObject.transform.parent = gameObject.transform;
        radiusObject.transform.localPosition = Vector3.zero;
        radiusObject.transform.localScale = Vector3.one;
        radiusObject.name = "GameObject (radius)";
        var pos = radiusObject.transform.position;
        pos.y = 0f;
        radiusObject.transform.position = pos;
        // The field is destroyed after whichever is longer, the window or the effect's lifeTime:
        // duration 4 with lifeTime 6 keeps it for 6 s.
        if (duration <= radiusObject.GetComponent<EffectControllable>().lifeTime) {
            GameObject.Destroy(radiusObject, radiusObject.GetComponent<EffectControllable>().lifeTime);
        }
        else {
            GameObject.Destroy(radiusObject, duration);
        }
        
    }
}
