/*
 * Applies the Slam shield to the ship it is added to. On the first Update it takes the ship out of
 * the navigation wait mode, sets speed to Status speed times the speed multiplier, replaces Status
 * range and spawns a blade-burst effect. On each later frame it advances a timer, damages enemies
 * inside a wedge ahead of the ship every rate seconds, plays an annihilation effect 0.1 s before
 * the end and destroys itself at duration. OnDestroy then restores navigation mode, speed and
 * range, so all settings must be assigned before the first Update.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * Provides Slam Shield effect
 */
public class SlamShieldEffect : MonoBehaviour {

    /** Effect Duration */
    public float  duration;
    /** Skill Attack */
    public float  attack;
    /** Skill Range */
    public float  range;
    /** Skill Speed */
    public float  speed;
    /** Skill Target Switch Rate */
    public float  rate;
    /** Skill Target */
    public GameObject target;
    /** Skill Mameobject */
    public GameObject effectMesh;

    /** Original Speed the ship */
    public float originalSpeed;
    /** Original Range the ship */
    public float originalRange;

    public bool requireNavigationSwitch;

    /** Skill Effect Mode */
    private int            mode;
    /** ShipNavigationSystem Cache */
    private ShipNavigationSystem shipNavigationSystem;
    /** Movable Cache */
    private Movable        movable;
    /** Status Cache */
    private Status         status;
    /** Duration time */
    private float          time;
    /** Attack time */
    private float          attackTime;

    /** Slam Blade Burst */
    private GameObject effectBlade;

    /** Finish flag */
    private bool annihilationFlag;

    private void Update () {
        // Mode 0 means setup is not done. If a required component is missing the method returns
        // before mode becomes 1, so setup is retried next frame and the timer does not start.
        if(mode == 0) {
            // スキル開始時
            // 固定機能システムを解除
            shipNavigationSystem = gameObject.GetComponent<ShipNavigationSystem> ();
            if(shipNavigationSystem == null){
                Debug.Log ("No ShipNavigationSystem");
                return;
            }
            if(shipNavigationSystem.mode == ShipNavigationSystem.MODE_WAIT){
                // The switch is remembered so that OnDestroy can undo it. The ship only leaves
                // MODE_WAIT for the duration of the skill.
                requireNavigationSwitch = true;
                shipNavigationSystem.switchTargetingMode();
            }

            // for Movable
            movable = gameObject.GetComponent<Movable> ();
            if(movable == null){
                Debug.Log ("No Movable");
                return;
            }

            // for Status
            status = gameObject.GetComponent<Status> ();
            if(status == null){
                Debug.Log ("No Status");
                return;
            }

            // store current speed value && provide speed effect
            originalSpeed = (float)status.speed;
            movable.speed = movable.currentSpeed = (float)status.speed * speed;

            // store current range value && provide strong range
            originalRange = (float)status.range;
            // Range is replaced outright by the skill's range, not scaled.
            status.range = (SafeFloat)range;

            // add Effect
            addEffect ();

            gameObject.GetComponent<ShipTiltTurnable> ().shouldRotate = true;

            mode = 1;
        }

        {
            // do effect
            time += Time.deltaTime;

            // do effect
            if (!annihilationFlag && time >= duration - 0.1f) {
                // With duration 5 this runs once at about 4.9 s: the blade stops emitting and is
                // kept 2 s more to fade, and the annihilation burst plays on the ship's body.
                annihilationFlag = true;

                effectBlade.GetComponent<EffectControllable>().stopParticles();
                Object.Destroy (effectBlade, 2.0f);
                effectBlade = null;

                GameObject shipObj = gameObject.transform.FindChild ("body").gameObject;
                GameObject obj2 = (GameObject)Instantiate (Resources.Load ("Prefabs/effects/Battle/Eff_Battle_Skill_Blade Burst_Annihilation"));
                obj2.transform.parent = shipObj.transform;
                obj2.transform.localPosition = Vector3.zero;
                obj2.transform.localScale = Vector3.one;
                obj2.transform.localEulerAngles = Vector3.zero;
                Destroy (obj2, 2.0f);
                obj2 = null;
            }

            // 終了
            if (time >= duration) {
                // Destroy takes effect at the end of the frame, so the damage step below can still
                // run in this last frame.
                Object.Destroy (this);
            }

            // for attack
            attackTime += Time.deltaTime;
            // Damage needs attackTime strictly above rate, then resets it to zero and drops the
            // excess: with rate 0.5 and 0.2 s frames, hits land at 0.6 s, 1.2 s and so on.
            if (attackTime > rate) {
                causeDamage ();
                attackTime = 0f;
            }
        }
    }

    private GameObject getClosestTarget () {
        GameObject closestTarget = null;
        // Only candidates closer than 10000 can win; when none qualifies the method returns null.
        float closest = 10000;
        float distance = 0;

        // すべての船を処理
        Status[] statuses = Object.FindObjectsOfType (typeof(Status)) as Status[];
        // Candidates are every Status in the scene except this ship, those without a HealthSystem
        // and allies. Distance uses localPosition, so positions are compared in each object's
        // parent space.
        for (int i = 0; i < statuses.Length; i++) {

            // 自分なら飛ばす
            if (statuses [i].gameObject == this.gameObject) {
                continue;
            }

            // アンドロイド系以外は飛ばす
            if (statuses [i].gameObject.GetComponent<HealthSystem> () == null) {
                continue;
            }

            // FFチェック
            if(statuses [i].alliance == GetComponent<Status> ().alliance ) {
                continue;
            }

            
            // 距離を取得
            distance = Vector3.Distance(statuses [i].gameObject.transform.localPosition, this.transform.localPosition);
            
            // 近いか判定
            if(distance <  closest ){
                closest = distance;
                closestTarget = statuses [i].gameObject;
            }
        }
        return closestTarget;
    }

    /**
     * on destroy
     */
    private void OnDestroy () {
        Destroy (effectMesh);

        // オブジェクト破棄に伴って固定機能も解除
        if(requireNavigationSwitch && shipNavigationSystem.mode != ShipNavigationSystem.MODE_WAIT){
            // The mode is switched back only if this effect left MODE_WAIT and the ship is still
            // outside it; if it is already waiting again, nothing is toggled.
            shipNavigationSystem.switchTargetingMode();
            requireNavigationSwitch = false;
        }

        if(movable != null){
            movable.speed = movable.currentSpeed = originalSpeed;
        }

        // Range goes back to the value read at setup, overwriting any change made to it while the
        // shield was active.
        status.range = (SafeFloat)originalRange;
    }

    /**
     * Add skill effects
     */
    private void addEffect () {
        /* add blade burst */
        GameObject shipObj = gameObject.transform.FindChild ("body").gameObject;
        // The occurrence burst is a one-off lasting 1 s. effectBlade stays under the ship's body
        // until the annihilation step stops and removes it.
        GameObject obj1 = (GameObject)Instantiate (Resources.Load ("Prefabs/effects/Battle/Eff_Battle_Skill_Blade Burst_Occurrence"));
        obj1.transform.parent = shipObj.transform;
        obj1.transform.localPosition = Vector3.zero;
        obj1.transform.localScale = Vector3.one;
        obj1.transform.localEulerAngles = Vector3.zero;
        Destroy (obj1, 1.0f);

        effectBlade = (GameObject)Instantiate (Resources.Load ("Prefabs/effects/Battle/Eff_Battle_Skill_Blade Burst"));
        effectBlade.transform.parent = shipObj.transform;
        effectBlade.transform.localPosition = Vector3.zero;
        effectBlade.transform.localScale = Vector3.one;
        effectBlade.transform.localEulerAngles = Vector3.zero;
    }

    /**
     * Cause Damage from Skill.  
     */
    private void causeDamage () {
        // Every enemy in the wedge takes the full attack value on each tick.
        List<GameObject> enemies = getEnemiesInRange ();

        for (int i = 0; i < enemies.Count; i++) {
            // get enemy health system
            HealthSystem  hs = enemies[i].GetComponent<HealthSystem>();
            if(hs == null){
                continue;
            }

            // create hit area
            HitArea hitArea = new HitArea ();

            // Get the hit area for ground structure from the ground prefabs
            StructureMeshControl smc = enemies [i].GetComponent<StructureMeshControl> ();
            
            // Ground structures supply their own hit area and ships get a default one around their
            // position. A random point in that area, at height 1, places the hit effect.
            if (smc != null) {
                // Get hit area for ground structure            
                hitArea = smc.getHitArea ();
            } else {
                // Automatically generate hit area for the ship
                hitArea.setDefault (enemies [i].transform.position);
            }

            // Estimate Hit Position
            Vector3 hitPosition = hitArea.getRandomPosition ();
            hitPosition.y = 1F;
            string effect = "Eff_Battle_Skill_Blade Burst_Hit";
            string path   = "Prefabs/effects/Battle/";
            // Look execute effect for 1 seconds
            GameObject hitEffect = SceneSystem.ASSET.Instantiate (path + effect);
            hitEffect.transform.parent  = SceneSystem.getEffectContainer().transform;
            hitEffect.transform.localPosition  = SceneSystem.worldToLocalPosition (hitPosition);
            hitEffect.transform.localScale    = Vector3.one;
            hitEffect.transform.localRotation = Quaternion.identity;
            hitEffect.name         = "GameObject (hitEffect)";
            // The hit effect is only visual and is removed after 1 s; the damage itself goes
            // directly through the HealthSystem.
            SceneSystem.ASSET.Destroy (hitEffect, 1.0f);

            // execute damage
            hs.takeDamage (attack, false);
            hs = null;
        }
    }

    /**
     * Get enemies in range
     */
    private List<GameObject> getEnemiesInRange () {
        List<GameObject> enemies = new List<GameObject> ();

        // definition
        Vector3 
            pos1 = transform.position + transform.forward * 3.5f,
            pos2 = transform.position + transform.forward * 12,
            pos3 = transform.position + transform.forward * 12;
        // Both wedge edges pass through the same point 12 units ahead, since pos3 equals pos2. All
        // heights are flattened to 0, so only the ground plane matters.
        pos1.y = pos2.y = pos3.y = 0;

        // Cache
        Quaternion cache1 = transform.rotation * Quaternion.AngleAxis (72, Vector3.up);
        // Turning the ship's heading by +72 and -72 degrees gives the outward normals of the two
        // edges. Together they form a wedge with its tip 12 units ahead that widens back toward
        // the ship, about 3.9 units to either side at the ship before offsets.
        Quaternion cache2 = transform.rotation * Quaternion.AngleAxis (-72, Vector3.up);

        float r = 7F;

        // 法線ベクトル１取得
        Vector3 normal1 = cache1 * Vector3.forward;
        normal1.y = 0;
        normal1 = Vector3.Normalize (normal1);

        // 法線ベクトル２取得
        Vector3 normal2 = cache2 * Vector3.forward;
        normal2.y = 0;
        normal2 = Vector3.Normalize (normal2);


        // 衝突判定用に自艦のStatusを取得
        Status own = GetComponent<Status> ();

        // Colliders are first gathered in a sphere of radius 7 centred 3.5 units ahead, and the
        // wedge only trims that set.
        Collider[] colliders = Physics.OverlapSphere (pos1, r);
        // for collider
        for (int i = 0; i < colliders.Length; i++) {
            Status status = colliders [i].gameObject.GetComponent<Status> ();
            // Non-units, allies, hidden units, power plants, units without a HealthSystem and
            // units at 0 health or below are all skipped.
            if (status == null) {
                continue;
            }

            // FF回避  
            if (status.alliance == own.alliance) {
                continue;
            }

            // 同じPowerPlant回避
            if (status.isHidden) {
                continue;
            }

            // PowerPlant回避
            if (status.idType == (int)UnitType.TYPE_POWERPLANT) {
                continue;
            }

            // get health system
            HealthSystem hs = colliders [i].GetComponent<HealthSystem>();
            
            // challenge get health system
            if (hs == null) {
                continue;
            }

            // 既に死んでいるならば飛ばす
            if (hs.health <= 0) {
                continue;
            }


            // The offset moves the test point back along each edge's normal, widening the wedge
            // for this target by that amount: 3 for ids 0, 500 and 501, 0.5 for TYPE_NORMAL units
            // and 1.5 for all others.
            float offset = 1.5F;

            // 戦艦しかなかったらCommandShipも押しちゃうので敵の種類で押し出す量を変更。このままだと戦艦しか押し出せない気がするが最悪戦艦はいれば良い
            if (status.id == 0 || status.id == 500 || status.id == 501) {
                // CommandShip
                offset = 3F;
            } else if (status.idType == (int)UnitType.TYPE_NORMAL) {
                // 艦載機は引っかかりにくいように
                offset = 0.5F;
            }


      

            // 衝突判定用にStatusのPositionを取得   また、1.5し前に引っ張って半径を大きくする
            Vector3 targetPosition = pos2;
            Vector3 normal = normal1;

            // Example: with offset 1.5, a target 2 units outside the first edge stays 0.5 outside
            // and is skipped, while one 1 unit outside ends up 0.5 inside and is kept. A point
            // exactly on the edge gives a dot of 0 and is kept.
            Vector3 targetDirection = status.transform.position - normal*offset;
            targetDirection.y = 0;

            // 法線ベクトルを利用し衝突判定
            if (0F < Vector3.Dot (normal, Vector3.Normalize (targetDirection - targetPosition))) {
                continue;
            }


            // ２枚目判定用に取得し直し
            Vector3 targetPosition2 = pos3;
            Vector3 normal2tmp = normal2;
            Vector3 targetDirection2 = status.transform.position - normal2tmp*offset;
            targetDirection2.y = 0;

            // The second edge uses the same test with its own normal, and a target must pass both
            // tests.
            if (0F < Vector3.Dot (normal2tmp, Vector3.Normalize (targetDirection2 - targetPosition2))) {
                continue;
            }


            // 回避不可＝与ダメージ対象
            enemies.Add (colliders [i].gameObject);
        }

        return enemies;
    }
}
