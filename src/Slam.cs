/*
 * Slam skill that, once its inherited charge completes, adds a SlamShieldEffect to the ship with
 * the skill's duration, attack, range, speed and rate. It refuses new uses while its own duration
 * timer runs.
 */
using UnityEngine;

/**
 * Slam skill
 */
public class Slam : SkillCharge {
    /** がなんからフラグ */
    private bool isActive;

    /** スキルの継続時間 */
    private float durationTime;

    public override void Start () {
        // id
        id = Status.ID_SKILL_15;
        base.Start ();
    }

    public override void Update(){
        // call the superclass to determine charge
        base.Update ();

        // check charge and set the effect instance
        if (isCharged && !didFire) {
            activateSkill();

            isCharged = false;
            didFire = true;
        }

        if (isActive) {
            durationTime += Time.deltaTime;
            // This timer only gates use(); the shield component counts its own time and removes
            // itself separately.
            if(durationTime >= duration) {
                isActive = false;
                durationTime = 0f;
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

    /**
     * スキルを起動
     * 
     * */
    private void activateSkill () {
        // Activate Skill
        isActive = true;

        // Add Effect to target
        SlamShieldEffect slamShieldEffect = gameObject.AddComponent<SlamShieldEffect> ();
        // The values are copied at activation, so later changes to the skill's fields do not reach
        // a shield that is already running.
        slamShieldEffect.duration = duration;
        slamShieldEffect.attack   = attack;
        slamShieldEffect.range    = range;
        slamShieldEffect.speed    = speed;
        slamShieldEffect.rate     = rate;

        // Play SE
        SoundSystem.playSE (22);
    }
}
