/*
 * Drives a unit's attack every frame. Start copies combat values from the unit's Status into
 * range, attack, rate and splash, scaling attack and splash by an element-board bonus when a
 * BattleSystem exists. It also moves Muzzle-tagged children under the body and caches the numeric
 * id. Update adds up time and, once it passes rateOfFire, picks a target through assessTargets and
 * dispatches on id to a fire, charge or lazer method. Those methods take a muzzle from
 * getMuzzleTransform, spawn flash and bullet prefabs, and either hand damage, stun and splash to a
 * bullet component or apply attack straight to the target's HealthSystem. State carried between
 * calls is time, target, muzzlesCount (the rotating muzzle index) and randomSeed for the spread
 * generator.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Expects a Status and a Sensor on the same GameObject. Start reads Status.id directly, and Sensor
/// supplies the only candidate list that assessTargets looks at.
/// </summary>
public class Weapon : MonoBehaviour
{
    // Monobehaviour State /////////////////////////////////////////////////////////////////////////

    // public:
    public float range = 10.0f;
    /// <summary>
    /// Seconds between shots. Update adds Time.deltaTime to time and fires only once time exceeds
    /// this value. Zero or less disables the weapon, because Update returns before doing anything
    /// else.
    /// </summary>
    public float rateOfFire = 10.0f;
    /// <summary>
    /// Damage per shot, passed to missiles or to HealthSystem.takeDamage. setStats sets it to
    /// Status.attack times (1 + bonus). For id 25, Update overwrites it from the BeamTurret every
    /// interval.
    /// </summary>
    public float attack = 1.0f;
    /// <summary>
    /// Copied from Status.id at the end of Start. Update's beam handling, turret check and dispatch
    /// switch all branch on it.
    /// </summary>
    public int id = -1;

    /// <summary>
    /// Length in seconds of the start-up window that Update tests together with warpDidEnd.
    /// </summary>
    public const float WARP_WAIT_TIME = 1.0f;
    
    /// <summary>
    /// Generator state used by randomRange. Start sets a fixed seed, so every weapon instance draws
    /// the same spread sequence from its own copy.
    /// </summary>
    public uint randomSeed;
    /// <summary>
    /// Mask of the low 15 bits (2^15 - 1), applied to the shifted seed. It is also the divisor that
    /// maps the masked value into 0..1.
    /// </summary>
    public const uint RANDOM_MAX_VALUE = 32767;

    /// <summary>
    /// Seconds since the last shot or since the warp reset. Branches that fire set it back to 0.
    /// Paths that fail to shoot leave it running, so the attempt repeats on the next frame.
    /// </summary>
    public float time = 0.0f;

    /// <summary>
    /// setStats scales splashDamage by the same bonus as attack. splashRange, stun and the burn
    /// values are copied unscaled.
    /// </summary>
    public float splashDamage;
    public float splashRange;
    public float stun;
    public float burnLength;
    public float burnDamage;

    public bool targetClosest = false;

    /// <summary>
    /// Cached once in Start. assessTargets reads its targetsInRange list on every firing interval.
    /// </summary>
    public Sensor sensor;
    /// <summary>
    /// Current target. assessTargets rewrites it on each interval for most ids, so it can change
    /// between shots.
    /// </summary>
    public GameObject target = null;
    /// <summary>
    /// Preferred target. assessTargets picks it whenever its horizontal distance is within range,
    /// even if a sensor target is nearer.
    /// </summary>
    public GameObject forcedTarget = null;

    /// <summary>
    /// Set by the warp-window test in Update. Once it is true, that test can no longer end a frame
    /// early.
    /// </summary>
    public bool warpDidEnd = false;

    /// <summary>
    /// When true, Update clears target, stops any beam and returns before time advances, so the
    /// timer pauses while enemies are ignored.
    /// </summary>
    public bool ignoreEnemy = false;

    /// <summary>
    /// Muzzle index read by several fire methods. Methods that cycle it wrap with % 2 or % 3, and
    /// getMuzzleTransform clamps it to the muzzles actually present.
    /// </summary>
    public int muzzlesCount = 0;

    /// <summary>
    /// Child named body, found in Start. It receives the Muzzle children, is hidden for id 26, and
    /// is rotated toward the target by the turret check in Update.
    /// </summary>
    public Transform body;

    /// <summary>
    /// Runs once before the first Update. It fixes the random seed, caches Sensor, loads stats,
    /// restructures the hierarchy, then copies id. id is assigned last, so code in Start that needs
    /// the id reads it from Status.
    /// </summary>
    void Start()
    {
        randomSeed = 108169;

        sensor = this.gameObject.GetComponent<Sensor>();
        if (this.gameObject.GetComponent<Status>() != null)
        {
            setStats(this.gameObject.GetComponent<Status>());
        }

        // FindChild looks only at direct children and returns null when none is named body. Both
        // later uses of body check for that.
        body = transform.FindChild("body");
        // id 26 starts hidden: Status.isHidden is set and, if there is a body, its MeshRenderer is
        // turned off.
        if (gameObject.GetComponent<Status>().id == 26)
        {
            GetComponent<Status>().isHidden = true;

            if (body != null)
            {
                body.gameObject.GetComponent<MeshRenderer>().enabled = false;
            }
        }

        if (body != null)
        {
            // i only advances when a child stays put. Setting parent removes that child from this
            // transform, so the next sibling slides into index i. Example: children [body, A, B,
            // x] with A and B tagged. At i=1, A moves and B shifts to index 1; B then moves too; x
            // is checked at i=1 and the loop ends at i=2.
            for (int i = 0; i < transform.childCount; )
            {
                Transform child = transform.GetChild(i);
                if (child.CompareTag("Muzzle"))
                {
                    child.parent = body;
                }
                else
                {
                    i++;
                }
            }
        }

        // Update, playFireSnd(this.id) and fireTurret3 all read this copy of the id.
        id = (int)gameObject.GetComponent<Status>().id;
    }

    /// <summary>
    /// Horizontal distance to target, using localPosition with y dropped. target must be non-null.
    /// </summary>
    private float distanceToTarget()
    {
        Vector3 from = transform.localPosition;
        Vector3 to = target.transform.localPosition;
        from.y = 0.0f;
        to.y = 0.0f;
        return Vector3.Distance(from, to);
    }

    // monobehaviour
    public void Update()
    {
        // Called every frame. The gates run in order: rateOfFire, the id 25 beam bookkeeping,
        // ignoreEnemy, the warp window, then the rate check. Each gate can end the frame before
        // time or targeting changes.
        if (rateOfFire <= 0.0f)
        {
            return;
        }

        // bt is fetched only for id 25, and every later use of bt sits behind the same id test.
        BeamTurret bt = null;
        if (id == 25)
        {
            bt = this.gameObject.GetComponent<BeamTurret>();
            
            //to stop targeting do to splash damage
            if (GetComponent<Sensor>().targetsInRange.IndexOf(target) == -1)
            {
                target = null;
            }

            // A beam with no target is stopped on every frame, not only at firing intervals. It
            // switches off as soon as the target leaves the sensor list.
            if (target == null)
            {
                bt.stopFire();
            }
        }

        if (ignoreEnemy)
        {
            target = null;
            if (id == 25)
            {
                bt.stopFire();
            }
            return;
        }

        // time only advances past the gates above. A disabled or ignoring weapon therefore does
        // not bank time toward an instant shot.
        time += Time.deltaTime;
        // Warp window: the first frame with warpDidEnd false and time still within WARP_WAIT_TIME
        // sets the flag, clears time and skips firing. After that the test cannot pass again. With
        // rateOfFire 0.5, the earliest shot comes just over 0.5 s after that reset.
        if (!warpDidEnd && time <= WARP_WAIT_TIME)
        {
            warpDidEnd = true;
            time = 0.0f;
            return;
        }

        // The comparison is strictly greater. With rateOfFire 1.0 at 60 fps, time first exceeds
        // 1.0 on about the 61st frame after a reset.
        if (time > rateOfFire)
        {
            // Beam path for id 25. A target is searched for only when none is held, and the beam
            // starts once one is found. Damage then lands once per interval while the target stays
            // in the sensor list.
            if (id == 25)
            {
                if (target == null)
                {
                    assessTargets();
                    if (target != null)
                    {
                        bt.startFire();
                    }
                }

                // attack is refreshed from the beam every interval, so for id 25 the damage dealt
                // is the beam's, not the value from setStats.
                attack = bt.getFireDamage();

                if (target != null)
                {
                    HealthSystem healthSystem = target.GetComponent<HealthSystem>();
                    if (healthSystem != null)
                    {
                        healthSystem.takeDamage(this.attack, false);
                        // time resets only when damage landed. With no target it keeps growing, so
                        // the search repeats every frame.
                        time = 0.0f;
                    }
                }
            }
            else
            {
                // Every other id re-evaluates the target each interval. A forcedTarget in range,
                // or a nearer enemy, can take over between shots.
                assessTargets();

                if (target != null)
                {
                    // Units of type 6 turn their body toward the target and fire only once it is
                    // in front of the body's facing and close to its line of fire.
                    if (Status.getIDType(this.id) == Status.ID_TYPE_TURRET)
                    {
                        // Turret alignment: the body is slerped toward the target by a factor of 5
                        // * deltaTime per frame. The shot waits until the target is ahead of the
                        // body's forward and close to its line.
                        Vector3 start = this.transform.position;
                        Vector3 aim = target.transform.position - start;
                        aim.y = 0;
                        this.body.rotation = Quaternion.Slerp(this.body.rotation, Quaternion.LookRotation(aim), 5 * Time.deltaTime);
                        Vector3 direction = this.body.forward;
                        Vector3 targetToPoint = target.transform.position;
                        start.y = 0;
                        direction.y = 0;
                        direction = Vector3.Normalize(direction);
                        targetToPoint.y = 0;
                        // A negative dot product means the target is behind the body's facing, so
                        // nothing fires this frame and time is kept.
                        if (Vector3.Dot(direction, Vector3.Normalize(targetToPoint - start)) < 0)
                        {
                            return;
                        }
                        // Projects the target point onto the body's forward line through start. d
                        // is 1 after normalising, t is the distance along the line, and p is the
                        // closest point on it. Example: start (0,0,0), forward (1,0,0) and target
                        // (3,0,2) give t=3 and p=(3,0,0). The offset is 2, which is above 1.5.
                        float d = Vector3.Dot(direction, direction);
                        float t = Vector3.Dot(direction, targetToPoint) - Vector3.Dot(direction, start);
                        Vector3 p = start + direction * (t / d);
                        // A target more than 1.5 units to the side of the barrel line is skipped.
                        // time is not reset, so the body turns on and the check repeats next frame.
                        if (Vector3.Distance(targetToPoint, p) > 1.5f)
                        {
                            return;
                        }
                    }

                    // id 61 holds fire while its Status is hidden and keeps time. It shoots on the
                    // first frame it is revealed with a target, since time is still over the rate.
                    if (id == 61 && GetComponent<Status>().isHidden)
                    {
                        return;
                    }

                    // Dispatch on id. Some ids share a method: 55 uses fireDrone3 and 600 uses
                    // fireCapital2. Ids 58 and 54 fire nothing but still reset time. Any id not
                    // listed goes to fireDefaultLazer.
                    switch (id)
                    {
                    case 10:
                        //drone 1
                        fireDrone1();
                        break;
                    case 11:
                        //drone 2
                        fireDrone2();
                        break;
                    case 12:
                        //drone 3
                        fireDrone3();
                        break;
                    case 52:
                        //drone 6
                        fireDrone6(target);
                        break;
                    case 55:
                        //drone 8
                        fireDrone3();
                        break;
                    case 57:
                        //drone 9
                        fireDrone9();
                        break;
                    case 60:
                        //drone 10
                        fireDrone10();
                        break;
                    case 61:
                        //drone 11
                        fireDrone11();
                        break;
                    case 100:
                        //carrier 1
                        fireCapital1();
                        break;
                    case 101:
                        //carrier 2
                        fireCapital2();
                        break;
                    case 102:
                        //carrier 3
                        fireCapital3();
                        break;
                    case 600:
                        //nideger's carrier
                        fireCapital2();
                        break;
                    case 8:
                        //beta
                        fireTurret2();
                        break;
                    case 9:
                        //beta Mortar
                        fireTurret3();
                        break;
                    case 24:
                        //omega Laser
                        chargeTurret4();
                        break;
                    case 53:
                        //omicron Sniper
                        fireTurret7();
                        break;
                    case 58:
                        //Destroyer
                        break;
                    case 59:
                        //Predator
                        firePredator();
                        break;
                    case 54:
                        //Medic
                        break;
                    default:
                        fireDefaultLazer();
                        break;
                    }

                    // Reached after every dispatch case, including those that fire nothing, so the
                    // next attempt waits a full rateOfFire.
                    time = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds target from scratch. A forcedTarget within range wins; otherwise the nearest living
    /// candidate in the sensor list is chosen. An empty list, or one holding only null, dead or
    /// HealthSystem-less entries, leaves target null.
    /// </summary>
    public void assessTargets()
    {
        target = null;

        if (forcedTarget != null)
        {
            // Distance is measured on the XZ plane using world positions. A forced target beyond
            // range falls through to the normal search.
            Vector3 d = gameObject.transform.position - forcedTarget.transform.position;
            d.y = 0;
            float length = d.magnitude;
            if (length <= range)
            {
                target = forcedTarget;
                return;
            }
        }

        GameObject topPriorityTarget = null;

        float minLength = float.MaxValue;
        // Nearest wins by a strict comparison, so on equal distances the earlier entry in
        // targetsInRange is kept. No range test is applied to these candidates.
        for (int i = 0; i < sensor.targetsInRange.Count; ++i)
        {
            // Skips null entries, objects without a HealthSystem, and those at zero health or
            // below.
            if (sensor.targetsInRange[i] == null)
            {
                continue;
            }

            GameObject otherStructure = sensor.targetsInRange[i];
            HealthSystem hs = otherStructure.GetComponent<HealthSystem>();
            if (hs == null)
            {
                continue;
            }

            if (hs.health <= 0.0f)
            {
                continue;
            }

            // Uses localPosition with y zeroed, unlike the world-position check for forcedTarget
            // above.
            Vector3 d = transform.localPosition - otherStructure.transform.localPosition;
            d.y = 0;

            float length = d.magnitude;
            if (minLength > length)
            {
                minLength = length;
                topPriorityTarget = otherStructure;
            }
        }

        target = topPriorityTarget;
    }

    /// <summary>
    /// Copies combat values from Status, scaling attack and splashDamage by an element bonus chosen
    /// by idType. Example: attack 20 with a bonus of 0.25 gives 20 + 20 * 0.25 = 25. Without a
    /// BattleSystem instance, or for an idType outside the three checked, the bonus stays 0 and
    /// base values pass through.
    /// </summary>
    public void setStats(Status status)
    {
        float powerBonus = 0.0f;
        if (BattleSystem.instance != null)
        {
            // The board is looked up by alliance and the isAliment flag. Each getElementPower
            // result is used as a fraction added on top of the base value.
            ElementBoard eb = BattleSystem.instance.getElementBoard(status.alliance, status.isAliment);
            //ドローン
            if (status.idType == Status.ID_TYPE_DRONE)
            {
                powerBonus = eb.getElementPower(ElementType.DroneAttackUp);
            }
            //キャリア
            else if (status.idType == Status.ID_TYPE_CAPITAL)
            {
                powerBonus = eb.getElementPower(ElementType.CapitalShipAttackUp);
            }
            //タレット,矢倉
            else if (status.idType == Status.ID_TYPE_TURRET)
            {
                powerBonus = eb.getElementPower(ElementType.TrurretAttackUp);
            }
        }
        
        // id 59 reads range2 instead of range. Every other id reads range.
        if (status.id == 59)
        {
            range = status.range2;
        }
        else
        {
            range = status.range;
        }
        attack = status.attack + ((float)status.attack * powerBonus);
        // Update treats rate as the number of seconds between shots.
        rateOfFire = status.rate;
        stun = status.stun;

        splashDamage = status.splashDamage + ((float)status.splashDamage * powerBonus);
        splashRange = status.splashRange;
        burnLength = status.burnLength;
        burnDamage = status.burnDamage;
    }

    /// <summary>
    /// Generic projectile launcher. It picks a prefab and hit effect by Status.id, prepares a
    /// Missile with fixed range 100 and speed 1/3 aimed at the given target, places it under the
    /// missile container, plays the sound and a Fire animation, and returns the new object. The
    /// parameter hides the target field.
    /// </summary>
    public GameObject fire(GameObject target)
    {
        Status stat = this.gameObject.GetComponent<Status>();

        GameObject missileObject = null;

        string hitEffect = null;

        // Any id not listed gets the green projectile and the hit1 effect, the same as the carrier
        // cases.
        switch (stat.id)
        {
        case 7:
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (cannon)");
            hitEffect = "ParticleSystem (hit2)";
            break;
        case 8:
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (orange)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 9:
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (mortar)");
            hitEffect = "ParticleSystem (hit2)";
            break;
        case 24:
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (mortar)");
            hitEffect = "ParticleSystem (hit2)";
            break;
        case 25:
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (mortar)");
            hitEffect = "ParticleSystem (hit2)";
            break;
        case 26:
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (mortar)");
            hitEffect = "ParticleSystem (hit2)";
            break;
        case 100: //carrier 1
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (green)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 101: //carrier 2
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (green)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 102: //carrier 3
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (green)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 103: //carrier 3
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (green)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 104: //carrier 3
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (green)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 10: //drone 1
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (blue)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 11: //drone 2
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (yellow)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 12: //drone 3    
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (purple)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 22: //drone 3    
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (purple)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        case 23: //drone 3    
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (green)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        default:
            missileObject = SceneSystem.ASSET.Instantiate("Prefabs/projectiles/Projectile (green)");
            hitEffect = "ParticleSystem (hit1)";
            break;
        }

        // A Missile already on the prefab is reset through initalaize; otherwise a new one is
        // added. All fields below are assigned after that reset, so it cannot undo them.
        Missile missile = missileObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = missileObject.AddComponent<Missile>() as Missile;
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = 100.0f;
        missile.hitEffect = hitEffect;
        missile.speed = 1.0f / 3.0f;

        GameObject missileContainer = Missile.getMissileContainer();
        missileObject.transform.parent = missileContainer.transform;
        // The shooter's localPosition is copied as the missile's local position under the
        // container.
        missileObject.transform.localPosition = gameObject.transform.localPosition;
        missileObject.name = "GameObject (missile)";

        playFireSnd((int)stat.id);

        // The Fire clip is looked up by name first. Units without an Animation, or without that
        // clip, skip the cross-fade.
        if (gameObject.GetComponent<Animation>() != null && gameObject.GetComponent<Animation>()["Fire"] != null)
        {
            GetComponent<Animation>().CrossFade("Fire", 0.1f);
        }

        return missileObject;
    }

    /// <summary>
    /// Maps a unit id to a sound effect number for SoundSystem.playSE. Ids with no case play
    /// nothing.
    /// </summary>
    private void playFireSnd(int id)
    {
        switch (id)
        {
        case 100: //carrier 1
        case 101: //carrier 2
        case 102: //carrier 3
        case 103: //carrier 3
        case 104: //carrier 3
            SoundSystem.playSE(26);
            break;
        case 10: //drone 1
            SoundSystem.playSE(21);
            break;
        case 11: //drone 2
            SoundSystem.playSE(53);
            break;
        case 12: //drone 3
            SoundSystem.playSE(20);
            break;
        case 22: //drone 6
            SoundSystem.playSE(19);
            break;
        case 23: //drone 3    
            SoundSystem.playSE(22);
            break;
        case 52: //drone 8
            SoundSystem.playSE(23);
            break;
        case 7: //delta
            SoundSystem.playSE(56);
            break;
        case 8: //beta
            SoundSystem.playSE(54);
            break;
        case 9: //beta Mortar
            SoundSystem.playSE(61);
            break;
        case 24: //omega Laser
            SoundSystem.playSE(60);
            break;
        case 25: //omega Laser
            SoundSystem.playSE(59);
            break;
        case 26: //omega Laser
            SoundSystem.playSE(57);
            break;
        }
    }

    /// <summary>
    /// Returns a value in [min, max] from bits 16 to 30 of the seed, then advances the seed with a
    /// linear congruential step. The unsigned multiply wraps modulo 2^32 in the default unchecked
    /// context. The value is taken before the step, so the first call uses the Start seed: 108169
    /// &gt;&gt; 16 = 1, and 1/32767 ≈ 0.00003, almost exactly min.
    /// </summary>
    private float randomRange(float min, float max)
    {
        uint r = (randomSeed >> 16) & RANDOM_MAX_VALUE;
        randomSeed = randomSeed * 1103515245 + 12345;
        float randomValue = r / (float)RANDOM_MAX_VALUE;
        return min + (max - min) * randomValue;
    }

    /// <summary>
    /// Returns the muzzle at index. It prefers the StructureMesh muzzle array and otherwise scans
    /// body for Muzzle-tagged children and grandchildren in hierarchy order. An index past the end
    /// is clamped to the last muzzle: with 3 muzzles, index 5 gives muzzle 2. With no muzzles at
    /// all it returns the weapon's own transform.
    /// </summary>
    public Transform getMuzzleTransform(int index = 0)
    {
        // The StructureMesh search runs until one is found and is cached in structureMesh. While
        // none exists, the search repeats on every call.
        if (structureMesh == null)
        {
            structureMesh = GetComponentInChildren<StructureMesh>();
        }

        if (structureMesh != null && structureMesh.muzzle != null)
        {
            // An empty muzzle array returns this transform straight away, without falling back to
            // the body scan.
            if (structureMesh.muzzle.Length <= 0)
            {
                return transform;
            }

            if (structureMesh.muzzle.Length <= index)
            {
                index = structureMesh.muzzle.Length - 1;
            }

            return structureMesh.muzzle[index].transform;            
        }

        List<Transform> muzzles = new List<Transform>();

        // Fallback scan. Start has already moved this object's Muzzle children under body, so they
        // appear here as direct children. One more level is searched, but only under children that
        // are not muzzles themselves.
        Transform structureMeshTransform = transform.FindChild("body");
        if (structureMeshTransform != null)
        {
            for (int i = 0; i < structureMeshTransform.childCount; ++i)
            {
                Transform t = structureMeshTransform.GetChild(i);
                if (t.CompareTag("Muzzle"))
                {
                    muzzles.Add(t);
                }
                else
                {
                    for (int j = 0; j < t.childCount; ++j)
                    {
                        Transform m = t.GetChild(j);
                        if (m.CompareTag("Muzzle"))
                        {
                            muzzles.Add(m);
                        }
                    }
                }
            }
        }
                
        if (muzzles.Count <= 0)
        {
            return transform;
        }
        else if (muzzles.Count <= index)
        {
            index = muzzles.Count - 1;
        }

        return muzzles[index];
    }
  
    /// <summary>
    /// Single aimed shot from the muzzle at muzzlesCount, which this method reads but does not
    /// advance. A flash is spawned on the unit, and a bullet carrying a Missile and a Drone1Bullet
    /// goes under the effect container.
    /// </summary>
    private void fireDrone1()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(muzzlesCount);

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_Gp01";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = gameObject.transform;
        muzzle.transform.position = t.position;
        muzzle.transform.forward = t.forward;
        // The flash is parented to the unit so it moves with it and is removed after 0.5 s. The
        // bullet goes under the shared effect container, so it is not destroyed along with the
        // shooter.
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        GameObject container = SceneSystem.getEffectContainer();
        
        Vector3 startLocation = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - startLocation);

        //bullet
        string bulletEffectName = "Eff_Battle_Gatling_Bullet_01";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = startLocation;
        bulletObject.transform.forward = direction;
        
        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = range;
        missile.hitEffect = "Battle/Eff_Battle_Hit_02";
        // The Missile values match fireDrone3. The two shots differ in muzzle index, spread and
        // bullet behaviour component.
        missile.hitRandomPosition = true;
        missile.speed = 0.5f;//距離500くらい。射程の長さには関係ない。
        missile.destroyDelayTime = 0.0f;
        missile.radius = 0.5f;

        // The behaviour component is added only when the prefab lacks one, so a pooled or
        // prefab-provided one is kept.
        if (bulletObject.GetComponent<Drone1Bullet>() == null)
        {
            bulletObject.AddComponent<Drone1Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }
    
    /// <summary>
    /// Aimed shot that always uses muzzle 0. Both the flash and the bullet face the target
    /// direction rather than the muzzle's forward.
    /// </summary>
    private void fireDrone2()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(0);

        //bullet start point and direction
        Vector3 location = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_S01";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = gameObject.transform;
        muzzle.transform.position = location;
        muzzle.transform.forward = direction;
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        GameObject container = SceneSystem.getEffectContainer();

        //bullet
        string bulletEffectName = "Eff_Battle_Sniper_Bullet";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        // Speed comes from the prefab's EffectControllable, which the prefab must carry for this
        // read. Zero or negative falls back to 0.7/3 ≈ 0.233.
        float bulletSpeed = bulletObject.GetComponent<EffectControllable>().bulletSpeed;
        if (bulletSpeed <= 0.0f)
        {
            bulletSpeed = 0.7f / 3.0f;
        }

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = range;
        missile.hitEffect = "Battle/Eff_Battle_Hit_02";
        missile.hitRandomPosition = true;
        missile.speed = bulletSpeed;//距離400くらい。射程の長さには関係ない
        // Radius 1.0 is twice the 0.5 used by the other drone bullets. destroyDelayTime is not
        // assigned in this method.
        missile.radius = 1.0f;

        if (bulletObject.GetComponent<Drone2Bullet>() == null)
        {
            bulletObject.AddComponent<Drone2Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Scattered shot from muzzle 0. The aim direction is turned around the world up axis by a
    /// random angle between -15° and +15° before the bullet is spawned.
    /// </summary>
    private void fireDrone3()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(0);

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_Gp01";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = gameObject.transform;
        muzzle.transform.position = t.position;
        muzzle.transform.forward = t.forward;
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        GameObject container = SceneSystem.getEffectContainer();

        //bullet start point and direction
        Vector3 startLocation = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - startLocation);
        //弾が出現する位置が任意の場合は以下をコメントアウト
        float angle = 30.0f;
        float randomValue = randomRange(0.0f, 1.0f);
        // angle * r - angle / 2 maps r in 0..1 onto -15..+15 degrees: r = 0.5 gives 0° and r = 1
        // gives +15°. With the fixed seed, the first call gives about -15°.
        Quaternion rotation = Quaternion.AngleAxis((angle * randomValue) - (angle / 2.0f), Vector3.up);
        direction = rotation * direction;

        //bullet
        string bulletEffectName = "Eff_Battle_Gatling_Bullet_01";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = startLocation;
        // Only the bullet direction carries the spread; the flash above still follows the muzzle's
        // forward.
        bulletObject.transform.forward = direction;

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = range;
        missile.hitEffect = "Battle/Eff_Battle_Hit_02";
        missile.hitRandomPosition = true;
        missile.speed = 0.5f;//距離500くらい。射程の長さには関係ない。
        missile.destroyDelayTime = 0.0f;
        missile.radius = 0.5f;

        if (bulletObject.GetComponent<Drone3Bullet>() == null)
        {
            bulletObject.AddComponent<Drone3Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Instant hit with no projectile. A spark sits 0.5 above the unit's origin for 1 s, and attack
    /// goes straight to the target's HealthSystem with no stun or splash. target is dereferenced
    /// directly, so callers pass a non-null one, as Update does.
    /// </summary>
    private void fireDrone6(GameObject target)
    {
        //電撃エフェクト
        GameObject effect = GameObject.Instantiate(Resources.Load("Prefabs/effects/Particle System (drone6Spark)")) as GameObject;
        effect.transform.parent = gameObject.transform;
        effect.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);
        effect.transform.localScale = Vector3.one;
        effect.name = "GameObject (effect)";
        GameObject.Destroy(effect, 1.0F);
        
        //ダメージ
        HealthSystem healthSystem = target.GetComponent<HealthSystem>();
        if (healthSystem != null)
        {
            healthSystem.takeDamage(attack, false);
        }
    }

    /// <summary>
    /// Missile aimed past and around the target, alternating muzzles 0 and 1. Status.debug.value
    /// supplies five comma-separated numbers: splashDamage, splashRange, overshoot d, scatter range
    /// and speed. A missing or unreadable field throws; fields 2 and 3 are read before the missile
    /// is created, fields 0, 1 and 4 after.
    /// </summary>
    private void fireDrone9()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(muzzlesCount);
        this.muzzlesCount = (this.muzzlesCount + 1) % 2;

        string[] debugParams = this.gameObject.GetComponent<Status>().debug.value.Split(',');

        float ox = target.transform.localPosition.x - transform.localPosition.x;
        float oz = target.transform.localPosition.z - transform.localPosition.z;
        // The aim point is pushed d further along the weapon-to-target direction on the XZ plane.
        // Example: weapon at (0,0,0), target at (10,0,0) and d = 2 give angle 0 and the point
        // (12,0,0).
        float angle = Mathf.Atan2(oz, ox);
        float d = float.Parse(debugParams[2]);
        Vector3 targetLocation = target.transform.localPosition + new Vector3(Mathf.Cos(angle) * d, 0.0f, Mathf.Sin(angle) * d);
        float splashRandomRange = float.Parse(debugParams[3]);
        // Scatter: sx and sz are each up to splashRandomRange and scale cos(sr) and sin(sr), so
        // the offset on each axis stays within splashRandomRange.
        float sx = (UnityEngine.Random.value * splashRandomRange);
        float sz = (UnityEngine.Random.value * splashRandomRange);
        float sr = UnityEngine.Random.value * 360.0f;
        Vector3 splashTargetLocation = targetLocation + new Vector3(Mathf.Cos(sr) * sx, 0.0f, Mathf.Sin(sr) * sz);

        GameObject effectContiner = SceneSystem.getEffectContainer();

        GameObject prefab = SceneSystem.ASSET.Instantiate("Prefabs/effects/Battle/Eff_Battle_Missile_01");
        prefab.name = "GameObject (missile)";
        prefab.transform.SetParent(effectContiner.transform, false);
        prefab.transform.position = t.position;
        prefab.transform.localScale = Vector3.one;
        // Range(int, int) excludes its upper bound, so the launch tilt is a whole number of
        // degrees from 0 to 19 about the left axis, relative to the muzzle's rotation.
        float angleRange = UnityEngine.Random.Range(0, 20);
        prefab.transform.rotation = t.rotation * Quaternion.AngleAxis(angleRange, Vector3.left);

        // Drone9Bullet is reused and reset with initalaize when the prefab has one; otherwise it
        // is added. Its fields are set after the reset.
        Drone9Bullet d9b = prefab.GetComponent<Drone9Bullet>();
        if (d9b == null)
        {
            d9b = prefab.AddComponent<Drone9Bullet>();
        }
        else
        {
            d9b.initalaize();
        }
        d9b.targetLocation = splashTargetLocation;
        d9b.target = target;
        d9b.attack = this.attack;
        d9b.alliance = gameObject.GetComponent<Status>().alliance;
        // Splash comes from the debug string, not from the splashDamage and splashRange set by
        // setStats. attack is still the weapon's own.
        d9b.splashDamage = float.Parse(debugParams[0]);
        d9b.splashRange = float.Parse(debugParams[1]);
        d9b.speed = float.Parse(debugParams[4]);

        // A positive EffectControllable speed on the prefab overrides the speed from the debug
        // string.
        float bulletSpeed = prefab.GetComponent<EffectControllable>().bulletSpeed;
        if (0 < bulletSpeed)
        {
            d9b.speed = bulletSpeed;
        }
    }

    /// <summary>
    /// Aimed shot alternating muzzles 0 and 1, with the fixed-position hit effect 01 and a fallback
    /// speed of 0.35. It reuses Drone1Bullet as its behaviour.
    /// </summary>
    private void fireDrone10()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(this.muzzlesCount);
        // Advanced after the muzzle is taken, so the shots go 0, 1, 0, 1 and so on, starting from
        // whatever value muzzlesCount holds.
        this.muzzlesCount = (this.muzzlesCount + 1) % 2;

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_S01";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = gameObject.transform;
        muzzle.transform.position = t.position;
        muzzle.transform.forward = t.forward;
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        Vector3 location = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        GameObject container = SceneSystem.getEffectContainer();

        //bullet
        string bulletEffectName = "Eff_Battle_Drone_Bullet_03";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        float bulletSpeed = bulletObject.GetComponent<EffectControllable>().bulletSpeed;
        if (bulletSpeed <= 0.0f)
        {
            bulletSpeed = 0.35f;
        }

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = range;
        missile.hitEffect = "Battle/Eff_Battle_Hit_01";
        missile.hitRandomPosition = false;
        missile.speed = bulletSpeed;//早い
        missile.destroyDelayTime = 0.0f;
        missile.radius = 0.5f;

        if (bulletObject.GetComponent<Drone1Bullet>() == null)
        {
            bulletObject.AddComponent<Drone1Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Aimed shot like fireDrone10, but from the muzzle at muzzlesCount without advancing it. It
    /// uses hit effect 02 at random positions and a fallback speed of 0.7/3.
    /// </summary>
    private void fireDrone11()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(muzzlesCount);

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_02";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = gameObject.transform;
        muzzle.transform.position = t.position;
        muzzle.transform.forward = t.forward;
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        Vector3 location = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        GameObject container = SceneSystem.getEffectContainer();

        //bullet
        string bulletEffectName = "Eff_Battle_Drone_Bullet_02";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        float bulletSpeed = bulletObject.GetComponent<EffectControllable>().bulletSpeed;
        if (bulletSpeed <= 0.0f)
        {
            bulletSpeed = 0.7f / 3.0f;
        }

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = range;
        missile.hitEffect = "Battle/Eff_Battle_Hit_02";
        missile.hitRandomPosition = true;
        missile.speed = bulletSpeed;//距離400くらい。射程の長さには関係ない
        missile.destroyDelayTime = 0.0f;
        missile.radius = 0.5f;

        if (bulletObject.GetComponent<Drone1Bullet>() == null)
        {
            bulletObject.AddComponent<Drone1Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Starts a charge effect parented to muzzle 0 at zero local offset and rotation, so it follows
    /// the muzzle. It primes Turret1Charge with count 0, this weapon and the current target. No
    /// damage is dealt here.
    /// </summary>
    private void chargeTurret1()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(0);

        //チャージ
        string effectPath = "Prefabs/effects/weapon/";
        string hitEffectName = "GameObject (Turret1Charge)";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(effectPath + hitEffectName);
        bulletObject.name = hitEffectName;
        bulletObject.transform.parent = t.transform;
        bulletObject.transform.localPosition = Vector3.zero;
        bulletObject.transform.localRotation = Quaternion.identity;

        Turret1Charge component = bulletObject.AddComponent<Turret1Charge>();
        if (component == null)
        {
            component = bulletObject.GetComponent<Turret1Charge>();
        }
        component.count = 0;
        component.weapon = this;
        component.target = target;

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Slow cannon shot at the passed target: flash and bullet from muzzle 0 under the effect
    /// container, Missile range fixed at 100 and speed 1/3, plus a Turret1Bullet. It reads the
    /// target parameter, not the field.
    /// </summary>
    public void fireTurret1(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(0);

        GameObject effectContiner = SceneSystem.getEffectContainer();
                
        Vector3 location = t.transform.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        //muzzle flash
        string effectPath = "Prefabs/effects/weapon/";
        string muzzleEffectName = "GameObject (Turret1MuzzleFlash)";
        GameObject muzzle = SceneSystem.ASSET.Instantiate(effectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = effectContiner.transform;
        muzzle.transform.position = location;
        muzzle.transform.forward = direction;

        //bullet
        string bulletEffectName = "Eff_Battle_Cannon_Bullet_01";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = effectContiner.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = 100.0f;
        missile.hitEffect = "Battle/Eff_Battle_Hit_02";
        missile.hitRandomPosition = true;
        missile.speed = 1.0f / 3.0f;//遅い
        missile.destroyDelayTime = 0.0f;

        if (bulletObject.GetComponent<Turret1Bullet>() == null)
        {
            bulletObject.AddComponent<Turret1Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Unaimed spread shot. Like fireDrone3, the direction is turned by -15° to +15°, but the
    /// Missile gets no target and flies toward a fixed point range units along that direction.
    /// </summary>
    private void fireTurret2()
    {
        if (target == null)
        {
            return;
        }
        Transform t = getMuzzleTransform(muzzlesCount);

        Vector3 location = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        float angle = 30.0f;
        float randomValue = randomRange(0.0f, 1.0f);
        Quaternion rotation = Quaternion.AngleAxis((angle * randomValue) - (angle / 2.0f), Vector3.up);
        direction = rotation * direction;

        GameObject container = SceneSystem.getEffectContainer();

        // The GetComponent result is used directly, so the unit must carry a StructureMeshControl.
        GetComponent<StructureMeshControl>().playAnimation();

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_01";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = gameObject.transform;
        muzzle.transform.position = t.position;
        muzzle.transform.forward = t.forward;
        // The flash lives 0.3 s here, against 0.5 s in the drone shots.
        SceneSystem.ASSET.Destroy(muzzle, 0.3f);

        //bullet
        string bulletEffectName = "Eff_Battle_Gatling_Bullet_01";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }
                
        missile.alliance = gameObject.GetComponent<Status>().alliance;
        // End point for the non-targeting missile. Example: muzzle at (0,0,0), range 10 and
        // direction (0,0,1) give (0,0,10) in world space, which SceneSystem.worldToLocalPosition
        // then converts.
        missile.targetLocation = SceneSystem.worldToLocalPosition(location + direction * range);
        missile.target = null;
        missile.nonTargeting = true;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = range;
        missile.hitEffect = "Battle/Eff_Battle_Hit_02";
        missile.hitRandomPosition = true;
        missile.speed = 0.5f;//距離500くらい。射程の長さには関係ない
        missile.destroyDelayTime = 0.0f;
        missile.radius = 0.5f;

        if (bulletObject.GetComponent<Turret2Bullet>() == null)
        {
            bulletObject.AddComponent<Turret2Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Heavy shot cycling muzzles 0, 1, 2 with % 3; a ship with fewer muzzles has the index clamped
    /// by getMuzzleTransform. Enemy-alliance ships swap in the enemy flash and bullet prefabs. The
    /// Missile uses fixed range 100, the capital hit effect and a Captital1Bullet.
    /// </summary>
    private void fireCapital1()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(muzzlesCount);
        muzzlesCount = (muzzlesCount + 1) % 3;

        Vector3 location = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        //container
        GameObject container = SceneSystem.getEffectContainer();

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_CS01";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        // Only alliance equal to Status.TYPE_ENEMY switches prefabs; every other alliance keeps
        // the CS01 flash and Bullet_01.
        if (gameObject.GetComponent<Status>().alliance == Status.TYPE_ENEMY)
        {
            muzzleEffectName = "Eff_Battle_MuzzleFlash_Enemy_CS01";
            muzzleEffectPath = "Prefabs/effects/Battle/";
        }
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = container.transform;
        muzzle.transform.position = location;
        muzzle.transform.forward = direction;
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        //bullet
        string bulletEffectName = "Eff_Battle_CapitalShip_Bullet_01";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        if (gameObject.GetComponent<Status>().alliance == Status.TYPE_ENEMY)
        {
            bulletEffectName = "Eff_Battle_CapitalShip_Enemy_Bullet_05";
            bulletEffectPath = "Prefabs/effects/Battle/";
        }
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        float bulletSpeed = bulletObject.GetComponent<EffectControllable>().bulletSpeed;
        if (bulletSpeed <= 0.0f)
        {
            bulletSpeed = 0.7f / 3.0f;
        }

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }
        
        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = 100.0f;
        missile.hitEffect = "Battle/Eff_Battle_CapitalShip_Hit_01";
        missile.hitRandomPosition = false;
        missile.speed = bulletSpeed;//距離400くらい。射程の長さには関係ない
        missile.destroyDelayTime = 0.0f;

        if (bulletObject.GetComponent<Captital1Bullet>() == null)
        {
            bulletObject.AddComponent<Captital1Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Same flow as fireCapital1 with the CS02 flash and Bullet_02. Enemy ships end up with the
    /// same enemy prefabs as in fireCapital1. Update also routes id 600 here.
    /// </summary>
    private void fireCapital2()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(muzzlesCount);
        muzzlesCount = (muzzlesCount + 1) % 3;

        Vector3 location = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        GameObject container = SceneSystem.getEffectContainer();

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_CS02";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        if (gameObject.GetComponent<Status>().alliance == Status.TYPE_ENEMY)
        {
            muzzleEffectName = "Eff_Battle_MuzzleFlash_Enemy_CS01";
            muzzleEffectPath = "Prefabs/effects/Battle/";
        }
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = container.transform;
        muzzle.transform.position = location;
        muzzle.transform.forward = direction;
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        //bullet
        string bulletEffectName = "Eff_Battle_CapitalShip_Bullet_02";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        if (gameObject.GetComponent<Status>().alliance == Status.TYPE_ENEMY)
        {
            bulletEffectName = "Eff_Battle_CapitalShip_Enemy_Bullet_05";
            bulletEffectPath = "Prefabs/effects/Battle/";
        }
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        float bulletSpeed = bulletObject.GetComponent<EffectControllable>().bulletSpeed;
        if (bulletSpeed <= 0.0f)
        {
            bulletSpeed = 0.7f / 3.0f;
        }

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = 100.0f;
        missile.hitEffect = "Battle/Eff_Battle_CapitalShip_Hit_01";
        missile.hitRandomPosition = false;
        missile.speed = bulletSpeed;//距離400くらい。射程の長さには関係ない
        missile.destroyDelayTime = 0.0f;

        if (bulletObject.GetComponent<Captital1Bullet>() == null)
        {
            bulletObject.AddComponent<Captital1Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Same flow as fireCapital1 with the CS03 flash and Bullet_03; enemy ships again use the
    /// shared enemy prefabs.
    /// </summary>
    private void fireCapital3()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(muzzlesCount);
        this.muzzlesCount = (this.muzzlesCount + 1) % 3;

        Vector3 location = t.position;
        Vector3 direction = Vector3.Normalize(target.transform.position - location);

        GameObject container = SceneSystem.getEffectContainer();

        //muzzle flash
        string muzzleEffectName = "Eff_Battle_MuzzleFlash_CS03";
        string muzzleEffectPath = "Prefabs/effects/Battle/";
        if (gameObject.GetComponent<Status>().alliance == Status.TYPE_ENEMY)
        {
            muzzleEffectName = "Eff_Battle_MuzzleFlash_Enemy_CS01";
            muzzleEffectPath = "Prefabs/effects/Battle/";
        }
        GameObject muzzle = SceneSystem.ASSET.Instantiate(muzzleEffectPath + muzzleEffectName);
        muzzle.name = muzzleEffectName;
        muzzle.transform.parent = container.transform;
        muzzle.transform.position = location;
        muzzle.transform.forward = direction;
        SceneSystem.ASSET.Destroy(muzzle, 0.5f);

        //bullet
        string bulletEffectName = "Eff_Battle_CapitalShip_Bullet_03";
        string bulletEffectPath = "Prefabs/effects/Battle/";
        if (gameObject.GetComponent<Status>().alliance == Status.TYPE_ENEMY)
        {
            bulletEffectName = "Eff_Battle_CapitalShip_Enemy_Bullet_05";
            bulletEffectPath = "Prefabs/effects/Battle/";
        }
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(bulletEffectPath + bulletEffectName);
        bulletObject.name = bulletEffectName;
        bulletObject.transform.parent = container.transform;
        bulletObject.transform.position = location;
        bulletObject.transform.forward = direction;

        float bulletSpeed = bulletObject.GetComponent<EffectControllable>().bulletSpeed;
        if (bulletSpeed <= 0.0f)
        {
            bulletSpeed = 0.7f / 3.0f;
        }

        Missile missile = bulletObject.GetComponent<Missile>();
        if (missile == null)
        {
            missile = bulletObject.AddComponent<Missile>();
        }
        else
        {
            missile.initalaize();
        }

        missile.alliance = gameObject.GetComponent<Status>().alliance;
        missile.target = target;
        missile.damage = attack;
        missile.stun = stun;
        missile.splashDamage = splashDamage;
        missile.splashRange = splashRange;
        missile.range = 100.0f;
        missile.hitEffect = "Battle/Eff_Battle_CapitalShip_Hit_01";
        missile.hitRandomPosition = false;
        missile.speed = bulletSpeed;//距離400くらい。射程の長さには関係ない
        missile.destroyDelayTime = 0.0f;

        if (bulletObject.GetComponent<Captital1Bullet>() == null)
        {
            bulletObject.AddComponent<Captital1Bullet>();
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Charge step for id 24. It spawns a charge effect on muzzle 0 and primes Turret4Charge with
    /// count 0, this weapon and the current target. Unlike chargeTurret1, it reuses a component
    /// already on the prefab and plays no sound.
    /// </summary>
    private void chargeTurret4()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(0);

        //チャージ
        string effectPath = "Prefabs/effects/weapon/";
        string hitEffectName = "GameObject (Turret4Charge)";
        GameObject bulletObject = SceneSystem.ASSET.Instantiate(effectPath + hitEffectName);
        bulletObject.name = hitEffectName;
        bulletObject.transform.parent = t.transform;
        bulletObject.transform.localPosition = Vector3.zero;
        bulletObject.transform.localRotation = Quaternion.identity;

        Turret4Charge component = bulletObject.GetComponent<Turret4Charge>();
        if (component == null)
        {
            component = bulletObject.AddComponent<Turret4Charge>();
        }
        component.count = 0;
        component.weapon = this;
        component.target = target;
    }

    /// <summary>
    /// Instant beam at the passed target. It spawns a spark at the muzzle, a beam parented to the
    /// unit and stretched along z to the muzzle-to-target distance, and a hit effect at the target.
    /// attack is applied directly to the target's HealthSystem.
    /// </summary>
    public void fireTurret4(GameObject target)
    {
        if (target == null)
        {
            return;
        }

        GetComponent<StructureMeshControl>().playAnimation();

        GameObject effectContiner = SceneSystem.getEffectContainer();

        Vector3 targetLocation = target.transform.position;
        Transform t = getMuzzleTransform(0);
        Vector3 startLocation = t.transform.position;
        Vector3 direction = Vector3.Normalize(targetLocation - startLocation);

        string effectPath = "Prefabs/effects/weapon/";
        string sparkEffectName = "GameObject (Turret4Spark)";
        GameObject effectObject = SceneSystem.ASSET.Instantiate(effectPath + sparkEffectName);
        effectObject.name = sparkEffectName;
        effectObject.transform.parent = effectContiner.transform;
        effectObject.transform.position = startLocation;
        effectObject.transform.forward = direction;

        string beamEffectName = "GameObject (Turret4Beam)";
        GameObject beamEffect = SceneSystem.ASSET.Instantiate(effectPath + beamEffectName);
        beamEffect.name = beamEffectName;
        beamEffect.transform.parent = transform;
        beamEffect.transform.position = startLocation;
        beamEffect.transform.forward = direction;
        // Example: muzzle at (0,0,0) and target at (3,0,4) set scale.z to 5, so the beam spans
        // exactly to the target.
        beamEffect.GetComponent<MeshEditable>().scale.z = Vector3.Distance(startLocation, targetLocation);

        string hitEffectName = "GameObject (Turret4Hit)";
        GameObject hitEffect = SceneSystem.ASSET.Instantiate(effectPath + hitEffectName);
        hitEffect.name = hitEffectName;
        hitEffect.transform.parent = effectContiner.transform;
        hitEffect.transform.position = targetLocation;
        hitEffect.transform.forward = direction;

        HealthSystem healthSystem = target.GetComponent<HealthSystem>();
        if (healthSystem != null)
        {
            healthSystem.takeDamage(this.attack, false);
        }

        Status stat = gameObject.GetComponent<Status>();
        playFireSnd((int)stat.id);
    }

    /// <summary>
    /// Creates a bare GameObject at muzzle 0 with a Turret3Bullet holding this turret, the target,
    /// attack and splash values. No prefab, Missile or effect container is involved, so the object
    /// is left at the scene root.
    /// </summary>
    private void fireTurret3()
    {
        if (target == null)
        {
            return;
        }

        GetComponent<StructureMeshControl>().playAnimation();

        Transform t = getMuzzleTransform(0);

        GameObject prefab = new GameObject("GameObject (turret3Bullet)");
        prefab.transform.position = t.position;

        Turret3Bullet turret3Bullet = prefab.AddComponent<Turret3Bullet>();
        turret3Bullet.turret = this.gameObject;
        turret3Bullet.target = target;
        turret3Bullet.damage = attack;
        turret3Bullet.splashRange = splashRange;
        turret3Bullet.splashDamage = splashDamage;

        // Uses the id field copied in Start, which equals Status.id.
        playFireSnd(this.id);
    }

    /// <summary>
    /// Delegates to a Turret7LongRangeLazer kept on the unit and added on first use. It passes
    /// attack, Status size and duration, and 1.5. target is not checked here; Update calls this
    /// only with a target set.
    /// </summary>
    private void fireTurret7()
    {
        GetComponent<StructureMeshControl>().playAnimation();

        Status stat = gameObject.GetComponent<Status>();
        
        Turret7LongRangeLazer longRangeLazer = gameObject.GetComponent<Turret7LongRangeLazer>();
        if (longRangeLazer == null)
        {
            longRangeLazer = gameObject.AddComponent<Turret7LongRangeLazer>();
        }

        longRangeLazer.fire(target, this.attack, stat.size, stat.duration, 1.5f);
    }

    /// <summary>
    /// Same launch as fireDrone9, with fixed values instead of the debug string: overshoot 1,
    /// scatter 1, and speed 4 unless the prefab's EffectControllable speed is positive. It uses the
    /// weapon's own splash values.
    /// </summary>
    private void firePredator()
    {
        if (target == null)
        {
            return;
        }

        Transform t = getMuzzleTransform(muzzlesCount);
        this.muzzlesCount = (this.muzzlesCount + 1) % 2;

        float ox = target.transform.localPosition.x - transform.localPosition.x;
        float oz = target.transform.localPosition.z - transform.localPosition.z;
        float angle = Mathf.Atan2(oz, ox);
        float d = 1.0f;
        Vector3 targetLocation = target.transform.localPosition + new Vector3(Mathf.Cos(angle) * d, 0.0f, Mathf.Sin(angle) * d);
        float splashRandomRange = 1.0f;
        float sx = (UnityEngine.Random.value * splashRandomRange);
        float sz = (UnityEngine.Random.value * splashRandomRange);
        float sr = UnityEngine.Random.value * 360.0f;
        Vector3 splashTargetLocation = targetLocation + new Vector3(Mathf.Cos(sr) * sx, 0.0f, Mathf.Sin(sr) * sz);

        GameObject effectContiner = SceneSystem.getEffectContainer();

        GameObject prefab = SceneSystem.ASSET.Instantiate("Prefabs/effects/Battle/Eff_Battle_Missile_02");
        prefab.name = "GameObject (missile)";
        prefab.transform.SetParent(effectContiner.transform, false);
        prefab.transform.position = t.position;
        prefab.transform.localScale = Vector3.one;
        float angleRange = UnityEngine.Random.Range(0, 20);
        prefab.transform.rotation = t.rotation * Quaternion.AngleAxis(angleRange, Vector3.left);

        Drone9Bullet d9b = prefab.GetComponent<Drone9Bullet>();
        if (d9b == null)
        {
            d9b = prefab.AddComponent<Drone9Bullet>();
        }
        else
        {
            d9b.initalaize();
        }
        d9b.targetLocation = splashTargetLocation;
        d9b.target = target;
        d9b.attack = this.attack;
        d9b.alliance = gameObject.GetComponent<Status>().alliance;
        d9b.splashDamage = splashDamage;
        d9b.splashRange = splashRange;
        d9b.speed = 4.0f;
        // Set only here; fireDrone9 does not assign homing.
        d9b.homing = true;

        float bulletSpeed = prefab.GetComponent<EffectControllable>().bulletSpeed;
        if (0 < bulletSpeed)
        {
            d9b.speed = bulletSpeed;
        }
    }

    /// <summary>
    /// Fallback for ids without a method of their own. It shows a LazerEffect with a random XZ
    /// offset of up to ±0.5, colours it by id, removes the component after 0.5 s, and applies
    /// attack directly to the target's HealthSystem.
    /// </summary>
    private void fireDefaultLazer()
    {
        if (target != null)
        {
            LazerEffect lazerEffect = gameObject.GetComponent<LazerEffect>();
            if (lazerEffect == null)
            {
                lazerEffect = gameObject.AddComponent<LazerEffect>();
            }

            lazerEffect.startWidth = 0.1f;
            lazerEffect.endWidth = 0.2f;
            lazerEffect.offset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.0f, UnityEngine.Random.Range(-0.5f, 0.5f));
            // Ids not listed keep whatever colours the LazerEffect already holds. id 22 also
            // spawns an attack effect at the target, destroyed after 1 s.
            switch (gameObject.GetComponent<Status>().id)
            {
            case 100://carrier 1
                lazerEffect.startColor = lazerEffect.endColor = Color.red;
                break;
            case 101://carrier 2
                lazerEffect.startColor = lazerEffect.endColor = Color.red;
                break;
            case 102://carrier 3
                lazerEffect.startColor = lazerEffect.endColor = Color.red;
                break;
            case 103://carrier 3
                lazerEffect.startColor = lazerEffect.endColor = Color.red;
                break;
            case 104://carrier 3
                lazerEffect.startColor = lazerEffect.endColor = Color.red;
                break;
            case 10://drone 1
                lazerEffect.startColor = lazerEffect.endColor = Color.cyan;
                break;
            case 12://drone 3
                lazerEffect.startColor = lazerEffect.endColor = Color.yellow;
                break;
            case 22://drone 3
                lazerEffect.startColor = lazerEffect.endColor = Color.magenta;

                string effectPath = "Prefabs/effects/weapon/";
                string hitEffectName = "GameObject (Drone4Attack)";
                GameObject hitEffect = SceneSystem.ASSET.Instantiate(effectPath + hitEffectName);
                hitEffect.name = hitEffectName;
                hitEffect.transform.parent = SceneSystem.getEffectContainer().transform;
                hitEffect.transform.position = target.transform.position;
                SceneSystem.ASSET.Destroy(hitEffect, 1.0f);
                break;
            }
            // Only the component is destroyed, not the GameObject. A later shot reuses it while it
            // still exists or adds a new one once it is gone.
            Destroy(gameObject.GetComponent<LazerEffect>(), 0.5f);

            HealthSystem healthSystem = target.GetComponent<HealthSystem>();
            if (healthSystem != null)
            {
                healthSystem.takeDamage(attack, false);
            }
        }
    }

    /// <summary>
    /// Cache for getMuzzleTransform, filled by its first successful StructureMesh lookup.
    /// </summary>
    private StructureMesh structureMesh;
}
