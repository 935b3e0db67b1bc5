/*
 * Steers a drone toward the nearest sensed target and then attaches it to that target. LateUpdate
 * picks a target when it has none and sets a single randomised waypoint above it. Within 1.5
 * units, the drone parents itself to the target and makes the target's sensor ignore it.
 * releaseTarget undoes the attachment and returns the drone to the world.
 */
using UnityEngine;

public class BugDroneAI : MonoBehaviour
{
	public Movable movable;
	public Sensor sensor;
	public GameObject target;
	public bool didSetWaypoint = false;
	public bool didSetIgnoreList = false;
	public Sensor enemySensor;
	public Weapon enemyWeapon;
	public bool withinAttackDistance = false;

	void Start()
	{
		movable = this.gameObject.GetComponent<Movable>();
		sensor = this.gameObject.GetComponent<Sensor>();
		AIShipBehaviour behaviour = this.gameObject.GetComponent<AIShipBehaviour>();
		// The drone's own AI replaces the generic ship behaviour, which would otherwise also drive
		// the Movable.
		Destroy(behaviour);
	}

	void LateUpdate()
	{
		if(target == null){
			withinAttackDistance = true;
		}

		// didSetIgnoreList makes this attachment happen once per target; subtracting the target's
		// local position turns the waypoint into coordinates relative to the new parent.
		if(target != null && Vector3.Distance(this.transform.localPosition, target.transform.localPosition) <= 1.5f && !didSetIgnoreList){
			enemySensor = target.GetComponent<Sensor>();
			if(enemySensor != null){
				enemySensor.ignoreShip(this.gameObject);
			}
			didSetIgnoreList = true;
			withinAttackDistance = true;

			this.transform.parent = target.transform;
			movable.waypoint = movable.waypoint - target.transform.localPosition;
		}

		if(target == null) {
			didSetWaypoint = false;	
			assessTargets();
		} else if(target != null && !didSetWaypoint) {
			didSetWaypoint = true;
			moveToTarget();
		}
	}

	public void assessTargets()
	{
		if(sensor == null || movable == null) return;
		// Targets at 10000 units or more are never chosen; an empty or all-null sensor list leaves
		// target null.
		float closestDistance = 10000;
		float checkDistance = 0;
		GameObject possibleTarget = null;
		foreach (GameObject possibleTarg in sensor.targets) {
			if (possibleTarg == null) continue;
			checkDistance = Vector3.Distance(this.transform.localPosition,possibleTarg.transform.localPosition);
			if (closestDistance > checkDistance) {
				closestDistance = checkDistance;
				possibleTarget = possibleTarg;
			}
		}
		target = possibleTarget;
	}

	private void moveToTarget()
	{
		if(target == null) return;

		float xzOffsetRange = 0.8f;
		// Example: with the ±0.8 range, the waypoint lands up to 0.8 units off the target on x and
		// z and 0.2 to 1.0 units above it.
		movable.waypoint = target.transform.localPosition + new Vector3(Random.Range(-xzOffsetRange,xzOffsetRange), Random.Range(0.2f,1.0f), Random.Range(-xzOffsetRange,xzOffsetRange));
	}

	public void releaseTarget(GameObject destroyedTarget)
	{
		// A drone holding a target ignores releases for any other object; a drone with no target
		// always resets.
		if(target != null && destroyedTarget != target){
			return;
		}
		if(target != null){
			enemyWeapon = target.GetComponent<Weapon>();
			if(enemyWeapon != null){
				enemyWeapon.target = null;
			}
			target = null;
		}

		didSetIgnoreList = false;
		didSetWaypoint = false;
		this.transform.parent = SceneSystem.WORLD.transform;
		withinAttackDistance = false;
		// Setting the waypoint to the current position stops the drone where it is.
		movable.waypoint = this.gameObject.transform.localPosition;
	}
}
