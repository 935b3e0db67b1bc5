/*
 * Marks enemy drones and turrets near the caster as hackable. After use() spends a charge and the
 * base delay passes, Update runs commenceHacking once. It adds a Hackable component to each enemy
 * drone or turret whose collider lies within 100 units.
 */
using UnityEngine;

public class Hacking : SkillCharge {
    // Use this for initialization
	public override void Start () {
        id = 310;
        base.Start();
	}
	
	// Update is called once per frame
    public override void Update()
    {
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
			return true;
		}
		return false;
	}

    void activateSkill() {
        commenceHacking();

    }

    void commenceHacking() {
        Collider[] survey = Physics.OverlapSphere(transform.position, 100f);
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
            if (idType == Status.ID_TYPE_DRONE || idType == Status.ID_TYPE_TURRET) {
                // Selection uses the fixed enemy alliance rather than the caster's own alliance.
                if (status.alliance == Status.TYPE_ENEMY) {
                    survey[i].gameObject.AddComponent<Hackable>();
                }
            }
        }


    }
}
