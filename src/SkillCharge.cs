/*
 * Base class for the charge-based skills: it loads the skill's stats and tracks a tally of
 * charges, with a delay between use and firing. Subclasses set id before calling base.Start, which
 * builds a throwaway Status for that id to read stats from. use() spends a charge and clears
 * isCharged and didFire. Update counts the delay, restores the charge and sets isCharged with
 * didFire false, the signal subclasses check right after base.Update to fire once.
 */
using UnityEngine;

public class SkillCharge : MonoBehaviour
{
	public float time;
	public float chargeTime;
	public int maxTally = 1;
	public float currentCharge;
	public float attack;
	public float defence;
	public float health;
	public float stun;
	public float rate;
	public float range;
	public float speed;
	public float duration;
	public float effectDuration;
	public float splashDamage;
	public float splashRange;
	public float burnLength = 0;
	public float burnDamage = 0;
	public int id = -1;
	public int hitSound = -1;
	public int useCost = 1;
	public bool interfaced = false;
	public bool tapAnywhere = false;
	public bool targeting = false;
	public bool isCharged = true;
	public bool didFire = true;
	public bool requireAntimatter = true;

	public GameObject targetObject;
	public int   tally;
	public int useMultiplier = 0;
	public float delay;
	public Inputs inputs;
	public GameObject world;

	public SkillCoolTime coolTime;

	protected virtual void Awake() {

        // Added in Awake so the cool-time component exists before Start hands it a table.
        coolTime = gameObject.AddComponent<SkillCoolTime>();
	}


	public virtual void Start()
	{
		world = SceneSystem.WORLD;
		inputs = world.GetComponent<Inputs>();

        var status = gameObject.GetComponent<Status>();
        // A temporary Status keyed by this skill's id supplies the stats; it copies the owner's
        // alliance and isAliment and is destroyed once they are read.
        var skillStatus = gameObject.AddComponent<Status>();
        skillStatus.id = id;
        skillStatus._id = SceneSystem.DATA.getObjectIDFromID(id);
        skillStatus.alliance = status.alliance;
        skillStatus.isAliment = status.isAliment;
        skillStatus.refresh();
        var elementBoard = BattleSystem.instance.getElementBoard(status.alliance, status.isAliment);
        float capitalUpPower = elementBoard.getElementPower(ElementType.CapitalShipAttackUp);
        // Attack and splash damage are raised by the element board's capital attack power: attack
        // 100 with power 0.2 gives 120.
        attack = (float)skillStatus.attack + (float)skillStatus.attack * capitalUpPower;
        defence = (float)skillStatus.defence;
        health = (float)skillStatus.health;
        range = (float)skillStatus.range;
        speed = (float)skillStatus.speed;
        duration = (float)skillStatus.duration;
        effectDuration = (float)skillStatus.effectDuration;
        stun = (float)skillStatus.stun;
        rate = (float)skillStatus.rate;
        splashDamage = (float)skillStatus.splashDamage + (float)skillStatus.splashDamage * capitalUpPower;
        splashRange = (float)skillStatus.splashRange;
        burnLength = (float)skillStatus.burnLength;
        burnDamage = (float)skillStatus.burnDamage;
        chargeTime = 1f;
        maxTally = 1;
        useCost = (int)skillStatus.useCost;
        useMultiplier = skillStatus.useMultiplier;
        delay = (float)skillStatus.delay;
        currentCharge = 1f;
        setCoolTimeTable(skillStatus);
        Destroy(skillStatus);
        skillStatus = null;

		tally = maxTally;
	}

	void setCoolTimeTable(Status status) {
        if ((string)status.cool == string.Empty || status.cool.value == null) {
            return;
        }
        var strTable = status.cool.value.Split(',');
        var floatTable = new System.Collections.Generic.List<float>();
        foreach (var str in strTable) {
            float value = 0f;
            // A piece that fails to parse becomes 0, so "5,abc,20" yields {5, 0, 20}.
            float.TryParse(str, out value);
            floatTable.Add(value);
        }
        coolTime.setCoolTimeTable(floatTable.ToArray());
    }

	public virtual void Update()
	{
		// After use(), the tally is below its maximum and isCharged is false, so time runs until
		// delay. With delay 0.5, the charge is restored and the subclass fires about half a second
		// after use.
		if (!isCharged)
		{
			if (tally < maxTally) {
				time += Time.deltaTime;
				if (time >= delay) {
					tally++;
					time = 0;
					isCharged = true;
					didFire = false;
				}
			}
		}
	}

	virtual public bool use()
	{
		// Target icons other than the current target are cleared on every call, even one that is
		// refused.
		destroyTargetIcons();
        // isCharged and didFire both false means a use is waiting for its delay, so another use is
        // refused.
        if (!isCharged && !didFire) {
			Debug.Log("skill already in use/charging...");
			return false;
		}

        // In replay PLAYER mode, the cool time is neither checked nor consumed.
        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER && !coolTime.use()) {
            return false;
        }

		if (tally > 0) {
			tally--;
			isCharged = false;
			didFire = false;
			var enemies = FindObjectsOfType(typeof(AIEnemyCapitalBehaviour)) as AIEnemyCapitalBehaviour[];
			for (int i = 0; i < enemies.Length; i++) {
				// Every enemy capital behaviour in the scene is told that a player skill was used.
				enemies[i].activePlayerSkillUsed();
			}
			return true;
		}

		return false;
	}

	virtual public bool useInterfaced()
	{
		if (targetObject != null && Status.getIDType(targetObject.GetComponent<Status>().id) == Status.ID_TYPE_MINE) {
			return false;
		}

		// When requireAntimatter is set, the cost is taken from the antimatter gauge before the
		// charge check.
		if (requireAntimatter && !UIAntimatterGage.useMatter(useCost)) {
			return false;
		}

		if (currentCharge >= 1f && tally > 0) {
			targeting = false;
			if (!tapAnywhere && targetObject != null && targetObject.GetComponent<TargetIcon>() != null) {
				targetObject.GetComponent<TargetIcon>().blink = true;
			}
			tally--;
			return true;
		}
		return false;
	}
	
	public void addTargetIcons() {
		var objects = FindObjectsOfType(typeof(Status)) as Status[];
		for (int i = 0; i < objects.Length; i++) {
			if (objects[i].alliance != gameObject.GetComponent<Status>().alliance && !objects[i].isHidden) {
				if (objects[i].gameObject.GetComponent<TargetIcon>() == null) {
					objects[i].gameObject.AddComponent<TargetIcon>();
				}
			}
		}
	}
	
	public void destroyTargetIcons() {
		var objects = FindObjectsOfType(typeof(Status)) as Status[];
		for (int i = 0; i < objects.Length; i++) {
			if (objects[i].gameObject != targetObject &&
				objects[i].alliance != gameObject.GetComponent<Status>().alliance &&
				objects[i].gameObject.GetComponent<TargetIcon>() != null
			) {
				Destroy(objects[i].gameObject.GetComponent<TargetIcon>());
			}
		}
	}

	public void playChargeEffects() {
		var parent = gameObject;
		var asset = SceneSystem.ASSET;
		var effectName = "Eff_Battle_Charge_01";
		var path = "Prefabs/effects/Battle/";
		
		var mesh = asset.Instantiate(path + effectName);
		mesh.name = effectName;
		mesh.transform.parent = parent.transform;
		// The charge effect sits one unit above the skill owner and is removed after 2 s.
		mesh.transform.localPosition = new Vector3(0, 1f, 0);
		mesh.transform.localScale = Vector3.one;
		asset.Destroy(mesh, 2f);
	}
}
