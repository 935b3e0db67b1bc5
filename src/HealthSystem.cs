/*
 * Gives a unit or structure its hit points, a floating health slider and its whole destruction
 * sequence. Start builds the slider under a shared container. Update then keeps the slider over
 * its owner, recomputes percent from health and maxHealth, shows and recolors the slider, and
 * calls startSelfDestruct when health reaches zero. startSelfDestruct picks an explosion routine
 * from the Status id or id type, and most routines end by destroying the GameObject. That destroy
 * runs OnDestroy, which reports capital health, removes the slider and unregisters the object from
 * the target grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class HealthSystem : MonoBehaviour
{
    public const float MINIMUM_DAMAGE = 3f;
    public const string PREFAB_NAME_HEALTH_BAR = "Prefabs/ui/Panel (healthBar)";

    /// <summary>
    /// Assigned in Start and set back to null when destroyed; Update and OnDestroy read null as
    /// meaning the bar is already gone.
    /// </summary>
    public GameObject healthBar = null;
	public UISlider slider = null;
    /// <summary>
    /// Recomputed every Update as health / maxHealth * 100, so 35 of 140 gives 25; the 100, 20 and
    /// 0 thresholds in Update compare against this value, not against health.
    /// </summary>
    public float percent = 100;

    public float maxHealth = 100;
	public float health = 100;
	/// <summary>
	/// When false, reaching zero health never starts destruction from Update, and the object stays
	/// at zero with its bar.
	/// </summary>
	public bool destruct = true;
	public bool ignoreDamage = false;
	public bool halfDamage = false;
    public Status status = null;
    /// <summary>
    /// Shield pool that takeDamage spends before health; only the overflow past zero reaches
    /// health.
    /// </summary>
    public float deflectHealth = 0f;

    /// <summary>
    /// Slider fill colors: the enemy color for alliance TYPE_ENEMY, the player color otherwise, and
    /// the danger color while percent is below 20.
    /// </summary>
    public static readonly Color ENEMY_HP_COLOR = ColorExtends.SetFromHexString("c02ef0ff");
    public static readonly Color PLAYER_HP_COLOR = ColorExtends.SetFromHexString("56f52bff");
    public static readonly Color DENGER_HP_COLOR = ColorExtends.SetFromHexString("e52c2cff");
    GameObject sliderGM;
    UISprite sliderFront;
    /// <summary>
    /// Added to the owner's world position every frame; it stays zero until the bar is first shown
    /// and is then computed once.
    /// </summary>
    Vector3 healthBarOffset = Vector3.zero;
    /// <summary>
    /// Latches after the first offset calculation, so the mesh bounds are not queried every frame.
    /// </summary>
    bool calcuratedOffset = false;
    /// <summary>
    /// Records that the danger color is applied, so Update restores the alliance color only once
    /// when health recovers.
    /// </summary>
    bool isDenger = false;

    private void Start()
    {
        // ContainerGameObject
        GameObject container = GameObject.Find("GameObject (healthContainer)");
        // All health bars share one container found by name. The first HealthSystem to start
        // creates it under the world root, with a UIPanel on the 3D layer. Later instances reuse
        // it because they look it up by the same name.
        if (container == null)
        {
            container = new GameObject();
            container.transform.parent = SceneSystem.WORLD.transform;
            container.name = "GameObject (healthContainer)";
            container.transform.localPosition = Vector3.zero;
            container.transform.localScale = Vector3.one;
            container.AddComponent<UIPanel>();
            container.layer = LayerMask.NameToLayer("3D");
        }

        // healthBarGameObject
        GameObject prefab = SceneSystem.ASSET.preLoadAsset(PREFAB_NAME_HEALTH_BAR, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES) as GameObject;
		healthBar = Instantiate(prefab) as GameObject;
        // Assigning transform.parent keeps the world transform, so the local position and scale
        // are reset explicitly afterwards to the origin and to the prefab's scale.
        healthBar.transform.parent = container.transform;
		healthBar.transform.localPosition = Vector3.zero;
		healthBar.transform.localScale = prefab.transform.localScale;

		// Strips the "GameObject (" wrapper from the owner's name. For example, "GameObject
		// (turret)" becomes "turret", and the bar is named "Panel (turretHealthBar)".
		string targetName = gameObject.name.Replace("GameObject (", string.Empty).Replace(")", string.Empty);
		healthBar.name = "Panel (" + targetName + "HealthBar)";
		// The prefab must hold a child named Slider; its foreground widget is the fill sprite that
		// is recolored below and in Update.
		slider = healthBar.transform.FindChild ("Slider").GetComponent<UISlider> ();
        sliderFront = slider.foregroundWidget as UISprite;
        // The slider stays hidden until Update sees percent below 100 while the owner's world
        // scale is exactly one.
        slider.gameObject.SetActive(false);
        sliderGM = healthBar.transform.FindChild("Slider").gameObject;


        // Needs a Status on the same GameObject; the fill color, the offset choice and every
        // destruction path read it.
        status = GetComponent<Status>();
        if (status.alliance == Status.TYPE_ENEMY)
        {
            sliderFront.color = ENEMY_HP_COLOR;
        }
        else
        {
            sliderFront.color = PLAYER_HP_COLOR;
        }

        int idType = Status.getIDType(status.id);
        // Only capital-type ids and the space station keep a full-size slider; every other
        // object's slider is scaled to 70 percent on x and y.
        if (idType != Status.ID_TYPE_CAPITAL && status.id != Status.ID_SPACE_STATION)
        {
            sliderGM.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        }
    }

    /// <summary>
    /// Because startSelfDestruct destroys the bar and nulls healthBar, the early return below stops
    /// the zero-health branch from firing again on later frames.
    /// </summary>
    private void Update()
    {
        if(healthBar == null)
        {
            return;
        }
		// adjust health bar
        healthBar.transform.position = this.transform.position + healthBarOffset;

        // adjust health bar slider
        percent = (health / maxHealth) * 100.0f;
        // During replay the slider value is kept at 3 percent or more, so a nearly destroyed
        // object still shows a sliver: percent 1 gives 0.01, which is clamped to 0.03. Outside
        // replay the raw fraction is used.
        if (SceneSystem.isReplay)
        {
            slider.value = Mathf.Clamp(((percent / 100.0f)), 0.03f, 1.0f);
        }
        else
        {
            slider.value = (percent / 100.0f);
        }
        

        // The bar appears on the first frame that health is below full, but only while lossyScale
        // equals Vector3.one exactly; an object at any other world scale gets no bar yet.
        if (percent < 100)
        {
            if(transform.lossyScale == Vector3.one)
            {
                sliderGM.SetActive(true);
                if (!calcuratedOffset)
                {
                    // Two ids use fixed heights. Every other id sits at the top of the combined
                    // mesh bounds, extents.y + center.y, so center 1 and extents 2 give 3, plus
                    // 0.5 for the sanctuary. Without a StructureMeshControl the offset stays zero
                    // but is still latched.
                    switch ((int)status.id)
                    {
                        case Status.ID_ONCE_SHIELD:
                            healthBarOffset = new Vector3(0, 0.7f, 0);
                            break;
                        case Status.ID_ALIEN_WEAPON_GENERATOR:
                            healthBarOffset = new Vector3(0, 1, 0);
                            break;
                        default:
                            StructureMeshControl testMesh = GetComponent<StructureMeshControl>();
                            if (testMesh != null)
                            {
                                Bounds bound = testMesh.getMeshesBounds();
                                healthBarOffset = new Vector3(0f, bound.extents.y + bound.center.y, 0f);
                                if (status.id == Status.ID_SANCTUARY)
                                {
                                    healthBarOffset.y += 0.5f;
                                }
                            }
                            else
                            {
                                Debug.LogWarning("Not found structureMesh", this.gameObject);
                            }
                            break;
                    }
                    calcuratedOffset = true;
                }

            }
        }

		// Zero or negative percent starts destruction only when destruct is set and the replay
		// mode is not PLAYER. Being the first branch, it also keeps the danger-color branches
		// below from running.
		if (percent <= 0)
        {
            if (destruct && ReplaySystem.mode != ReplaySystem.Mode.PLAYER)
            {

                // TA points are added only when taPoint, cast to int, is positive, and this
                // happens before destruction begins, while the object still exists for the effect.
                if(0 < (int)status.taPoint)
                {
                    TABattleSystem.addPoint((int)status.taPoint);
                    playTAPointEffect();
                }

                startSelfDestruct ();
                // The destruct event is stored by uniqueID after the destruction routine has been
                // started.
                if (ReplaySystem.isRecordingEvents())
                {
                    ReplaySystem.recordDestructEvect((string)status.uniqueID);
                }
            }
		}
        else if (percent < 20)
        {
            // The color uses hysteresis: it switches to danger below 20 and back only above 20.
            // For example, 19 sets danger, 20 leaves whichever color is current, and 21 restores
            // the alliance color.
            sliderFront.color = DENGER_HP_COLOR;
            isDenger = true;
        }
        else if (isDenger && 20 < percent)
        {
            isDenger = false;
            if (status.alliance == Status.TYPE_ENEMY)
            {
                sliderFront.color = ENEMY_HP_COLOR;
            }
            else
            {
                sliderFront.color = PLAYER_HP_COLOR;
            }
        }
    }

    /// <summary>
    /// Copies final health and maxHealth into BattleResultSystem only for a capital-type object
    /// that the result system holds as its capital. It runs from OnDestroy, so the values are those
    /// at removal.
    /// </summary>
    private void writebackBattleResultSystem()
    {
        if (status.idType == Status.ID_TYPE_CAPITAL)
        {
            GameObject uiRoot = GameObject.Find("Panel (uiElements)");
            if (uiRoot != null)
            {
                BattleResultSystem battleResultSystem = uiRoot.GetComponent<BattleResultSystem>();
                if (battleResultSystem != null && battleResultSystem.capital == gameObject)
                {
                    battleResultSystem.capitalHealth = health;
                    battleResultSystem.capitalMaxHealth = maxHealth;
                }
            }
        }
    }

    /// <summary>
    /// Also runs when a destruction coroutine calls Destroy(gameObject). The bar is destroyed here
    /// as well, for objects removed without going through startSelfDestruct.
    /// </summary>
    private void OnDestroy()
    {
        writebackBattleResultSystem();

        if (healthBar != null)
        {
            Destroy(healthBar);
            healthBar = null;
        }
        // In tutorial battles, each player drone that is removed lowers the tutorial's drone
        // count.
        if (SceneSystem.isBattle && SceneSystem.isTutorial
            && status.idType == Status.ID_TYPE_DRONE
            && status.alliance == Status.TYPE_PLAYER)
        {
            TutorialBattleSystem.decrementDroneCount();
        }

        
        // Capitals, drones and bugs are skipped; every other id type is removed from the world's
        // TargetGrid.
        if (status.idType != Status.ID_TYPE_CAPITAL
            && status.idType != Status.ID_TYPE_DRONE
            && status.idType != Status.ID_TYPE_BUG)
        {
            TargetGrid grid = SceneSystem.WORLD.GetComponent<TargetGrid>();
            if (grid != null)
            {
                grid.unRegisterStructure(this.gameObject);
            }
        }
    }

    /// <summary>
    /// The hit is dropped by ignoreDamage, halved by halfDamage, cut by the barrier unless the call
    /// comes from the damage base system, and then absorbed by deflectHealth. For example, 40 is
    /// halved to 20 and a 25 percent cut leaves 15. With deflectHealth 10, the deflect pool goes to
    /// -5, health loses 5 and the pool resets to 0.
    /// </summary>
    public void takeDamage(float damage, bool fromDamageBaseSystem = false)
    {
        if (ignoreDamage)
        {
            return;
        }

        float calculatedDamage = damage;
        if (halfDamage)
        {
            calculatedDamage *= 0.5f;
        }

        if (!fromDamageBaseSystem)
        {
            // Barrier returns a percentage for this alliance and position, so 25 removes a quarter
            // of the hit; a value of zero or less leaves the hit unchanged.
            float damageCutPercent = Barrier.getDamageCutPercent((int)status.alliance, transform.position);
            if (0f < damageCutPercent)
            {
                calculatedDamage -= (calculatedDamage * damageCutPercent / 100.0f);
            }
        }


        if(deflectHealth > 0)
        {
            deflectHealth -= calculatedDamage;
            if(deflectHealth < 0)
            {
                health -= Mathf.Abs(deflectHealth);
                deflectHealth = 0;
            }
        }
        else
        {
            // health is not clamped here and may go below zero; Update treats any percent at or
            // below zero as destroyed.
            health -= calculatedDamage;
        }
    }

    /// <summary>
    /// Assigns the argument straight to health, without clamping and without touching maxHealth.
    /// </summary>
    public void setReplayHealth(float damage)
    {
        health = damage;
    }

    /// <summary>
    /// Sets both maximum and current health, so the bar reads 100 percent afterwards.
    /// </summary>
    public void setHealth(float health)
    {
        maxHealth = this.health = health;
    }

    /// <summary>
    /// Healing is capped at maxHealth: 90 plus 30 with a maximum of 100 ends at 100.
    /// </summary>
    public void heal(float gainedHealth)
    {
        health += gainedHealth;
        if (health > maxHealth)
        {
            health = maxHealth;
        }
    }

    /// <summary>
    /// Anchor for effects: the mesh's model center when a StructureMeshControl exists, otherwise
    /// the transform position.
    /// </summary>
    private Vector3 getModelCenter()
    {
        StructureMeshControl structureMesh = GetComponent<StructureMeshControl>();
        if (structureMesh != null)
        {
            return structureMesh.getModelCenter();
        }
        return transform.position;
    }

    /// <summary>
    /// Spawns three explosion prefabs at the model center under the effect container, each removed
    /// after 4 seconds, then plays the shared explosion sound and the second destruction sound.
    /// </summary>
    private void playSpaceStation()
    {
        // プレハブ読み込み
        string prefix = "Eff_Battle_Explosion_04";
        string prefix_Path = "Prefabs/effects/Battle/";
        GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
        prefab.name = prefix;
        // EffectContainer の下に置く
        prefab.transform.parent = SceneSystem.getEffectContainer().transform;
        prefab.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
        prefab.transform.localRotation = Quaternion.identity;
        prefab.transform.localScale = Vector3.one;
        SceneSystem.ASSET.Destroy(prefab, 4f);

        // プレハブ読み込み
        string prefix2 = "Eff_Battle_Explosion_04Debris_2";
        string prefix2_Path = "Prefabs/effects/Battle/";
        GameObject prefab2 = SceneSystem.ASSET.Instantiate(prefix2_Path + prefix2) as GameObject;
        prefab2.name = prefix2;
        // EffectContainer の下に置く
        prefab2.transform.parent = SceneSystem.getEffectContainer().transform;
        prefab2.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
        prefab2.transform.localRotation = Quaternion.identity;
        prefab2.transform.localScale = Vector3.one;
        SceneSystem.ASSET.Destroy(prefab2, 4f);

        // プレハブ読み込み
        string prefix3 = "Eff_Battle_Explosion_04Debris_3";
        string prefix3_Path = "Prefabs/effects/Battle/";
        GameObject prefab3 = SceneSystem.ASSET.Instantiate(prefix3_Path + prefix3) as GameObject;
        prefab3.name = prefix3;
        // EffectContainer の下に置く
        prefab3.transform.parent = SceneSystem.getEffectContainer().transform;
        prefab3.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
        prefab3.transform.localRotation = Quaternion.identity;
        prefab3.transform.localScale = Vector3.one;
        SceneSystem.ASSET.Destroy(prefab3, 4f);

        playExplosionSnd();
        SoundSystem.playSE(SoundList.SE_STRUCTURE_DESTROYED_2);
    }

    /// <summary>
    /// Used for both drones and bugs: one small blast at the model center with a 4-second lifetime,
    /// plus the destruction sounds, where the first is skipped for bugs.
    /// </summary>
    private void playDroneExplosion()
    {
        playExplosionSnd();
        // プレハブ読み込み
        string prefix = "Eff_Battle_Explosion_Small";
        string prefix_Path = "Prefabs/effects/Battle/";
        GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
        prefab.name = prefix;
        // EffectContainer の下に置く
        prefab.transform.parent = SceneSystem.getEffectContainer().transform;
        prefab.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
        prefab.transform.localRotation = Quaternion.identity;
        prefab.transform.localScale = Vector3.one;
        SceneSystem.ASSET.Destroy(prefab, 4f);
        SoundSystem.playSE(SoundList.SE_STRUCTURE_DESTROYED_2);
    }

    private void playExplosionSnd()
    {
        int statusId = (int)this.status.id;
        // Bugs skip the first destruction sound; every other id type plays it.
        if (Status.getIDType(statusId) != Status.ID_TYPE_BUG)
        {
            SoundSystem.playSE(SoundList.SE_STRUCTURE_DESTROYED_1);
        }
    }

    /// <summary>
    /// Passes this id and world position to SceneSystem.addDestroyedStructure; each of the three
    /// destruction coroutines calls it right before Destroy.
    /// </summary>
    private void addDestroyedStructureEffect()
    {
        SceneSystem.addDestroyedStructure((int)status.id, gameObject.transform.position);
    }

    /// <summary>
    /// Explosion and shake happen at once, the resource fountain follows after 1 second, and after
    /// another second the destroyed structure is reported and the object destroyed, about 2 seconds
    /// in all.
    /// </summary>
    IEnumerator selfDestructSpaceStation()
    {
        playSpaceStation();
        // shakeを管理するコンポーネント取得
        WorldShakable worldShakable = SceneSystem.WORLD.GetComponent<WorldShakable>();
        // The shake component is added to the world on first use and reused after that.
        if (worldShakable == null)
        {
            worldShakable = SceneSystem.WORLD.AddComponent<WorldShakable>();
        }
        worldShakable.setSpaceStationExplosionShake();

        yield return new WaitForSeconds(1f);
        playResourceFountainEffect();
        yield return new WaitForSeconds(1f);
        addDestroyedStructureEffect();
        Destroy(gameObject);
    }

    /// <summary>
    /// Fifteen small blasts at random offsets around the model center, within 2 on x and z and 1 on
    /// y, one every 0.1 seconds for 1.5 seconds. Then come the large blast and three debris
    /// effects, a shake, and a 1-second wait before Destroy.
    /// </summary>
    IEnumerator selfDestructCapitalShip()
    {
        for (int i = 0; i < 15; i++)
        {
            Vector3 pos = getModelCenter();
            pos.x += UnityEngine.Random.Range(-2f, 2f);
            pos.y += UnityEngine.Random.Range(-1f, 1f);
            pos.z += UnityEngine.Random.Range(-2f, 2f);

            string prefix = "Eff_Battle_Explosion_Small";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(pos);
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 3f);
            playExplosionSnd();
            yield return new WaitForSeconds(0.1f);
        }

        {
            SoundSystem.playSE(SoundList.SE_STRUCTURE_DESTROYED_2);
            string prefix = "Eff_Battle_Explosion_Large";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 3f);
        }

        {
            string prefix = "Eff_Battle_Explosion_Large_Debris_01";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 3f);
        }

        {
            string prefix = "Eff_Battle_Explosion_Large_Debris_02";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 3f);
        }

        {
            string prefix = "Eff_Battle_Explosion_Large_Debris_02_Add";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(getModelCenter());
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 3f);
        }

        // 画面を揺らす
        WorldShakable worldShakable = SceneSystem.WORLD.GetComponent<WorldShakable>();
        if (worldShakable == null)
        {
            worldShakable = SceneSystem.WORLD.AddComponent<WorldShakable>();
        }
        worldShakable.setSpaceStationExplosionShake();
        yield return new WaitForSeconds(1f);

        addDestroyedStructureEffect();
        Destroy(gameObject);
    }

    /// <summary>
    /// Pins every effect to height 1 over the model center. It waits 0.1 seconds, then calls
    /// setOffsetColor with white and 1. After 0.8 seconds it calls it with black and 0, and after
    /// another 0.5 seconds it plays the sounds, shakes, reports and destroys, 1.4 seconds in all.
    /// It needs a StructureMeshControl on this object.
    /// </summary>
    IEnumerator selfDestructCivic()
    {
        Vector3 pos = getModelCenter();
        pos.y = 1;

        {
            string prefix = "Eff_Battle_Explosion_Medium";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(pos);
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 4f);
        }

        {
            string prefix = "Eff_Battle_Explosion_MediumDebris_01";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(pos);
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 4f);
        }

        {
            string prefix = "Eff_Battle_Explosion_MediumDebris_02";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(pos);
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 4f);
        }

        {
            string prefix = "Eff_Battle_Explosion_MediumDebris_03";
            string prefix_Path = "Prefabs/effects/Battle/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            // EffectContainer の下に置く
            prefab.transform.parent = SceneSystem.getEffectContainer().transform;
            prefab.transform.localPosition = SceneSystem.worldToLocalPosition(pos);
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 4f);
        }

        yield return new WaitForSeconds(0.1f);

        GetComponent<StructureMeshControl>().setOffsetColor(new Color(1, 1, 1, 1), 1);



        yield return new WaitForSeconds(0.8f);

        GetComponent<StructureMeshControl>().setOffsetColor(new Color(0, 0, 0, 1), 0);

        yield return new WaitForSeconds(0.5f);
        playExplosionSnd();

        SoundSystem.playSE(SoundList.SE_STRUCTURE_DESTROYED_2);

        // 画面を揺らす
        WorldShakable worldShakable = SceneSystem.WORLD.GetComponent<WorldShakable>();
        if (worldShakable == null)
        {
            worldShakable = SceneSystem.WORLD.AddComponent<WorldShakable>();
        }
        worldShakable.setExplosionShake();
        addDestroyedStructureEffect();
        Destroy(gameObject);
    }

    private void playResourceFountainEffect()
    {
        // Reads Status again through GetComponent instead of the field. The branches below test
        // distinct ids, so at most one of them runs.
        Status status = GetComponent<Status>();
        if (status.id == Status.ID_SPACE_STATION)
        {
            string prefix = "GameObject (resourceFountain)";
            string prefix_Path = "Prefabs/effects/";
            GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>(prefix_Path + prefix, AssetSystem.LoadAssetMode.RESOURCES);
            // The station fountain lasts 5 seconds. Its DelayActionable plays one of two collect
            // sounds at random per call, because Random.Range(0, 2) on ints returns 0 or 1, and it
            // passes 0.2 and 15 as the remaining arguments.
            GameObject _gameObject = Utility.InstantiateAndReset(prefab, SceneSystem.WORLD.transform);
            _gameObject.name = prefix;
            _gameObject.transform.localPosition = base.transform.localPosition;
            SceneSystem.ASSET.Destroy(_gameObject, 5f);

            DelayActionable delayActionable = _gameObject.AddOrGetComponent<DelayActionable>();
            delayActionable.excuteAction(() => {
                if(UnityEngine.Random.Range(0, 2) == 0)
                {
                    SoundSystem.playSE(SoundList.SE_COLLECT_RESOURCE_1);
                }
                else
                {
                    SoundSystem.playSE(SoundList.SE_COLLECT_RESOURCE_2);
                }
                }, 0.2f, 15);
            
        }
        if (status.id == Status.ID_RESOURCE_1)
        {
            string prefix = "GameObject (resource1Fountain)";
            string prefix_Path = "Prefabs/effects/";
            // The resource fountains reuse this object's localPosition as their local position
            // under the world root and are removed after 3 seconds.
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            prefab.transform.parent = SceneSystem.WORLD.transform;
            prefab.transform.localPosition = base.transform.localPosition;
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 3f);
            SoundSystem.playSE(SoundList.SE_COLLECT_RESOURCE_1);
        }
        if (status.id == Status.ID_RESOURCE_2)
        {
            string prefix = "GameObject (resource2Fountain)";
            string prefix_Path = "Prefabs/effects/";
            GameObject prefab = SceneSystem.ASSET.Instantiate(prefix_Path + prefix) as GameObject;
            prefab.name = prefix;
            prefab.transform.parent = SceneSystem.WORLD.transform;
            prefab.transform.localPosition = base.transform.localPosition;
            prefab.transform.localRotation = Quaternion.identity;
            prefab.transform.localScale = Vector3.one;
            SceneSystem.ASSET.Destroy(prefab, 3f);
            SoundSystem.playSE(SoundList.SE_COLLECT_RESOURCE_2);
        }
    }

    /// <summary>
    /// Begins destruction at once: it forces health to 0, disables movement, makes bug drones
    /// release this object, removes the bar and picks a routine. Capitals, the station group and
    /// other structures get a coroutine, which is returned. Drones and bugs explode and are
    /// destroyed immediately, and the method returns null.
    /// </summary>
    public Coroutine startSelfDestruct()
    {
        health = 0;

        Movable movable = GetComponent<Movable>();
        if (movable != null)
        {
            movable.isDisabled = true;
        }

        // Enemies other than the space station, drones and bugs add an AntimatterEffectable at
        // this position to the object named UI.
        if (status.alliance == Status.TYPE_ENEMY
            && status.id != Status.ID_SPACE_STATION
            && status.idType != Status.ID_TYPE_DRONE
            && status.idType != Status.ID_TYPE_BUG)
        {
            GameObject ui = GameObject.Find("UI");
            if (ui != null)
            {
                var antimatterEffectable = ui.AddComponent<AntimatterEffectable>();
                if(antimatterEffectable != null) 
                {
                    antimatterEffectable.worldPosition = gameObject.transform.position;
                }
            }
        }

        // Searches every BugDroneAI in the scene on each call and tells each one to release this
        // object.
        foreach(BugDroneAI bugDroneAI in UnityEngine.Object.FindObjectsOfType(typeof(BugDroneAI)) as BugDroneAI[])
        {
            bugDroneAI.releaseTarget(gameObject);
        }

        if(healthBar != null)
        {
            Destroy(healthBar);
            healthBar = null;
        }

        // The id-type capital check runs before the id checks, so a capital-type object never
        // takes the station path.
        if (status.idType == Status.ID_TYPE_CAPITAL)
        {
            return StartCoroutine(selfDestructCapitalShip());
        }
        else if (status.id == Status.ID_SPACE_STATION || status.id == 500 || status.id == Status.ID_SANCTUARY)
        {
            return StartCoroutine(selfDestructSpaceStation());
        }
        else if (status.idType == Status.ID_TYPE_DRONE)
        {
            playDroneExplosion();
            Destroy(gameObject);
        }
        else if (status.idType == Status.ID_TYPE_BUG)
        {
            playDroneExplosion();
            Destroy(gameObject);
        }
        else
        {
            return StartCoroutine(selfDestructCivic());
        }
        return null;
    }

    /// <summary>
    /// Waits, plays the resource fountain, then waits for the destruction routine. When
    /// startSelfDestruct returns null, for a drone or bug, the final yield waits only one frame.
    /// </summary>
    IEnumerator selfDestructDelay_(float delay)
    {
        yield return new WaitForSeconds(delay);
        playResourceFountainEffect();
        yield return startSelfDestruct();
    }

    /// <summary>
    /// The coroutine runs on this component, so it stops if this GameObject is deactivated or
    /// destroyed before the delay ends.
    /// </summary>
    public void selfDestructDelay(float delay)
    {
        this.StartCoroutine(selfDestructDelay_(delay));
    }

    
    /// <summary>
    /// Reuses or adds a DelayActionable and queues CollectEffectable from this transform to the
    /// taPoint sprite in UITABattle. The last argument uses integer division, so taPoint 30 gives
    /// (30 + 30) / 3 = 20.
    /// </summary>
    public void playTAPointEffect()
    {
        DelayActionable delayActionable = gameObject.GetComponent<DelayActionable>();

        if(delayActionable == null)
        {
            delayActionable = gameObject.AddComponent<DelayActionable>();
        }

        delayActionable.excuteAction(() =>
        {
            CollectEffectable.create("Common_Icon_Resource_05", transform, UITABattle.instance.transform.FindChild("GameObject (taPoint)/Sprite"));
        }, 0.05f, ((int)status.taPoint + 30) / 3
        );
    }
}
