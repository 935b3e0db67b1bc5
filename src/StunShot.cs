/*
 * Stun Shot skill that, when its inherited charge completes, fires one homing missile at the
 * nearest enemy measured on the ground plane. The missile carries the skill's attack, stun and
 * splash values. use() only starts the charge and plays the charge effects, while Update fires
 * once per charge by clearing isCharged and setting didFire.
 */
using UnityEngine;

/**
 * Stun Shot skill
 */
public class StunShot : SkillCharge {
    /**
     * start
     */ 
    public override  void Start(){
        // These fields are set before base.Start runs, so its setup happens with them already in
        // place.
        id = Status.ID_SKILL_3;	
        
        // prevent triggering interfafce execution
        interfaced = false;
        
        // Set hit sound
        hitSound = 10;

            // do inherit
        base.Start ();
    }
       
    /**
     * ChargeSystem
     */
    public override void Update(){
        // call the superclass to determine charge
        base.Update ();
        
        // check charge and set the effect instance
        if (isCharged && !didFire) {
            activateSkill ();
            
            isCharged = false;
            didFire = true;
        }
    }
    
    /**
     * @Override
     * skill use time for super skill
     * and activate skill effect flag
     */
    public override bool use () {
        if (base.use ()) {
            // 効果音やエフェクトを鳴らす
            playChargeEffects ();
            return true;
        }
        
        return false;
    }
    
    /**
     * 
     * スキルを起動
     * 
     * */
    private void activateSkill () {
        // 一番近い敵を取得
        Status[] statuses = Object.FindObjectsOfType (typeof(Status)) as Status[];
        float    shortestDistance = float.MaxValue;	

        // Null entries, allies and power plants are skipped; anything else with a Status can be
        // chosen, at any distance.
        for (int i = 0; i < statuses.Length; i++) {
            // 敵じゃないなら処理しない
            if (statuses [i] == null || statuses [i].alliance == GetComponent<Status> ().alliance
                || statuses [i].idType == (int)UnitType.TYPE_POWERPLANT) {
                // PowerPlantは狙わない。
                continue;
            }

            // ターゲットとの距離を計算	
            Vector3 diff = transform.position - statuses [i].gameObject.transform.position;
            // Height is dropped so distance is measured on the XZ plane only; a unit at the same
            // spot but higher counts as distance 0.
            diff.y = 0;
            float distance = diff.magnitude;

            // ターゲットを決定
            if (distance < shortestDistance) {
                shortestDistance = distance;
                targetObject = statuses [i].gameObject;
            }
        }

        // When no enemy is found nothing is fired. The target field is cleared after firing so
        // that the next activation searches again.
        if (targetObject != null) {
            // 一番近くの敵がいたのでミサイル生成
            _createMissile (gameObject, targetObject, attack, stun, splashDamage, splashRange	);
            targetObject = null;
        }
    }

    /**
     * ミサイル作成
     */
    private static void _createMissile (GameObject attackerObject, GameObject targetObject, float attack_, float stun ,float splashDamage , float splashRange) {
        // create prefab
        GameObject obj = (GameObject)Instantiate (Resources.Load ("Prefabs/effects/Battle/Eff_Battle_StanShot"));
        
        float xspeed = obj.GetComponent<EffectControllable>().bulletSpeed;
        // A prefab bulletSpeed of zero or below falls back to 1.5.
        if (xspeed <= 0) {
            xspeed = 1.5F;
        }
        
        Missile missile = obj.AddComponent<Missile> ();
        // get target transform
        // random select target transform
        missile.target = targetObject;
        missile.stun = stun;
        missile.alliance = (int)attackerObject.GetComponent<Status> ().alliance;
        missile.damage = attack_;
        // Range, hit sound and removal delay are fixed for every shot; only target, stun,
        // alliance, damage and speed vary.
        missile.range = 100F;
        missile.hitSnd = 25;
        missile.speed = xspeed;
        missile.destroyDelayTime = 2.0F;
        
        // モグラ対策にミサイルはまとめる
        GameObject missileObject = Missile.getMissileContainer ();
        
        // -1 state : Set target environment
        obj.transform.parent = missileObject.transform; 
        // The attacker's localPosition is copied into the container's local space as the launch
        // point.
        obj.transform.localPosition = attackerObject.transform.localPosition;
        obj.transform.localScale    = Vector3.one;
        obj.name = "GameObject (missile)";

        // 範囲ダメージを設定
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.hitEffect = "Battle/Eff_Battle_StanShot_Hit";

        // Play SE
        SoundSystem.playSE (16);
    }
}
