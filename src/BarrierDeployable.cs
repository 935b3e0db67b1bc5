/*
 * Spawns a Barrier and launches it toward the first target its Sensor finds, repeating while the
 * object lives. Mode 0 creates the barrier at this position and copies alliance, duration and
 * damage cut from Status. Mode 1 waits until time reaches waitTime. If not in replay-player mode
 * and a target is in range, it launches the barrier at 0.6 of the status range toward that target.
 * Mode 2 erases the barrier once its active time passes its duration, then resets to mode 0 with a
 * two-second wait. Any call to the public launchBarrier also moves mode 1 on, because the
 * didLaunch check sits outside the replay test.
 */
using UnityEngine;

public class BarrierDeployable : MonoBehaviour {
	public Sensor sensor;
	public Status status;

	public float time;
	public float waitTime = 4f;
	public GameObject barrierGameObject; // for auto erasure
	public Barrier barrier;
	public bool didLaunch = false;

	public int mode = 0;

	private void Awake() {
		status = gameObject.GetComponent<Status>();
		sensor = gameObject.GetComponent<Sensor>();
	}

	private void OnDestroy()
	{
		if (barrierGameObject != null) {
			// A launched barrier is erased so it can play its explosion and fade, then destroyed 4
			// seconds later; an unlaunched one is destroyed at once.
			if (didLaunch) {
				barrier.erasure();
				Destroy(barrierGameObject, 4.0f);
				barrierGameObject = null;
				barrier = null;
			}
			else {
				Destroy(barrierGameObject);
				barrierGameObject = null;
				barrier = null;
			}
		}
	}

	private void Update()
	{
		// Accumulates across all modes and is reset only when a barrier cycle ends in mode 2.
		time += Time.deltaTime;

		switch (mode) {
		case 0:
			{
				UnityEngine.Object barrierObj = SceneSystem.ASSET.preLoadAsset("Prefabs/structures/GameObject (barrier)", typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
				
				barrierGameObject = (GameObject)Instantiate(barrierObj);
				barrierGameObject.transform.parent = SceneSystem.WORLD.transform;
				barrierGameObject.transform.position = transform.position;
				
				barrier = barrierGameObject.AddComponent<Barrier>();
				// The barrier's duration comes from the status rate and its damage cut from the
				// status defence, while range is fixed at 10.
				barrier.duration = (float)status.rate;
				barrier.aliance = (int)status.alliance;
				barrier.range = 10f;
				barrier.damageCutPercent = (float)status.defence;
			}
			mode += 1;
			break;

		case 1:
			if (time < waitTime) return;
			
			if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER
			    && !didLaunch) {
				if (1 <= sensor.targetsInRange.Count) {
					Vector3 targetPosition = sensor.targetsInRange[0].transform.position;
					Vector3 direction = targetPosition - transform.position;
					direction.y = 0;
					direction = Vector3.Normalize(direction);
					
					// The barrier lands 0.6 of the status range from this unit, horizontally
					// toward the target. With range 20 it lands 12 units away.
					Vector3 offset = direction * ((float)status.range * 0.6f);
					Vector3 position = transform.position + offset;
					launchBarrier(position);
					
					if (ReplaySystem.isRecordingEvents())
						ReplaySystem.recordLaunchBarrierEvect((string)status.uniqueID, position.x, position.y, position.z);
				}
			}
			
			if (didLaunch) mode += 1;
			break;

		case 2:
			if (barrierGameObject != null) {
				// activeTimeCount only grows while the barrier is active, so the duration counts
				// from when the shield is up, not from launch.
				if (barrier.duration < barrier.activeTimeCount) {
					barrier.erasure();
					Destroy(barrierGameObject, 4.0f);
					barrierGameObject = null;
					barrier = null;
					time = 0;
					// Later cycles wait 2 seconds instead of the initial 4 before they can launch
					// again.
					waitTime = 2;
					didLaunch = false;
					mode = 0;
				}
			}
			break;

		default:
			break;
		}
	}

	public void launchBarrier(Vector3 pos)
	{
		barrier.launch(pos);
		didLaunch = true;
	}
}
