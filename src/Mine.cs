/*
 * Fires a mine once at the first target its Sensor reports. Update waits for a target and, unless
 * a replay is playing back, calls attack and records the event when recording is on. attack
 * attaches a Missile to this object, with damage scaled by an element power rate, and spawns an
 * id-specific effect and sound. It also shakes the world and sets lockedOn, so no further attacks
 * happen.
 */
using UnityEngine;

public class Mine : MonoBehaviour {
	private const float DESTROY_RANGE = 100.0f;

	//----------------------------------------------------------------------

	public Status status;
	public Sensor sensor;

	public bool lockedOn = false;

	public AISweeperDrone owner;

	//----------------------------------------------------------------------

	void Start()
	{
		status = gameObject.GetComponent<Status>();
		sensor = gameObject.GetComponent<Sensor>();
	}

	//----------------------------------------------------------------------

	void Update()
	{
		if (true == lockedOn) {
			return;
		}

		if (sensor.targetsInRange.Count <= 0) {
			return;
		}

		// In replay player mode nothing fires from the sensor here.
		if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
			attack (sensor.targetsInRange [0]);

			if (ReplaySystem.isRecordingEvents()) {
				Status targetStatus = sensor.targetsInRange[0].GetComponent<Status>();
				ReplaySystem.recordMineAttackEvect(status.uniqueID, targetStatus.uniqueID);
			}
		}
	}

	//----------------------------------------------------------------------

	public void attack(GameObject target)
	{
		Status myStatus = gameObject.GetComponent<Status> ();
		ElementBoard elementBoard = BattleSystem.instance.getElementBoard (1, myStatus.isAliment);
		float droneAttackUpRate = elementBoard.getElementPower (ElementType.DroneAttackUp);
		
		Missile missile = gameObject.AddComponent<Missile>();
		missile.alliance = myStatus.alliance;
		missile.target = target;
		// The rate adds on top of the base value: attack 100 with rate 0.2 gives damage 120, and
		// splash damage scales the same way.
		missile.damage = myStatus.attack + myStatus.attack * droneAttackUpRate;
		missile.stun = myStatus.stun;
		missile.splashDamage = myStatus.splashDamage + myStatus.splashDamage * droneAttackUpRate;
		missile.splashRange = myStatus.splashRange;
		missile.range = DESTROY_RANGE;
		missile.speed = 0.1f;
		missile.hitEffect = "Battle/Eff_Battle_Hit_01";
		
		// Ids 19, 20 and 21 each pick a sound and an effect path; any other id leaves soundId at
		// -1 and the effect path empty.
		int soundId = -1;
		switch ((int)myStatus.id)
		{
		case 19:
			soundId = 66;
			break;
		case 20:
			soundId = 67;
			break;
		case 21:
			soundId = 68;
			break;
		}

		string effect = string.Empty;
		switch ((int)myStatus.id)
		{
		case 19:
			effect = "Prefabs/effects/Battle/Eff_Battle_Mine_Attack_01";
			break;
		case 20:
			effect = "Prefabs/effects/Battle/Eff_Battle_Mine_Attack_02";
			break;
		case 21:
			effect = "Prefabs/effects/Battle/Eff_Battle_Mine_Attack_01";
			break;
		}

		GameObject attack = SceneSystem.ASSET.Instantiate(effect);
		attack.transform.parent = SceneSystem.getEffectContainer().transform;
		attack.transform.localPosition = transform.localPosition;
		attack.transform.localScale = Vector3.one;
		attack.transform.localRotation = Quaternion.identity;
		SceneSystem.ASSET.Destroy(attack, 2.0f);

		WorldShakable WS = SceneSystem.WORLD.GetComponent<WorldShakable>();
		if(WS == null)
			WS = SceneSystem.WORLD.AddComponent<WorldShakable>();
		WS.setExplosionShake();

		SoundSystem.playSE(soundId);

		missile.hitRandomPosition = false;
        transform.LookAt(missile.target.transform);

		// Id 19 makes the missile start at rest and accelerate; ids 20 and 21 make it hit on its
		// first update without moving.
		if (myStatus.id == 19) {
			missile.slowStart = true;
		}

		if (myStatus.id == 20) {
			missile.nonMoving = true;
		}
		
		if (myStatus.id == 21) {
			missile.nonMoving = true;
		}

		// Set last, so Update returns at its first check from now on.
		lockedOn = true;
	}

}
