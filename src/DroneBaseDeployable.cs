/*
 * Deploys drones once, the first frame the Sensor reports any target in range. It starts
 * droneAmount coroutines staggered 0.3 s apart. Each plays the structure animation and, outside
 * replay playback, spawns a drone by adding a Warpable to the world at this position. When
 * recording, it also logs the spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DroneBaseDeployable : MonoBehaviour {
  public Status status;
  public Sensor sensor;
  public int droneAmount = 1;
  public int droneID = 10;
  public bool dronesDeployed = false;

	void Start () {
    status = this.gameObject.GetComponent<Status>();
    // Replaces any inspector value with the Status maximum.
    droneAmount = (int) status.maxDrones;
    sensor = this.gameObject.GetComponent<Sensor>();
	}

	void Update () {
    if (dronesDeployed) {
      return;
    }

    if(sensor.targetsInRange.Count >= 1) {
      for(int i = 0; i < droneAmount; i++) {
        // Staggered delays: with 3 drones, the coroutines wait 0, 0.3 and 0.6 s.
        StartCoroutine("timeDrop", i * 0.3f);
      }

      dronesDeployed = true;
    }
	}

  IEnumerator timeDrop(float delay) {
    yield return new WaitForSeconds(delay);

    GetComponent<StructureMeshControl>().playAnimation();

    if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
      var warpable = SceneSystem.WORLD.AddComponent<Warpable>();
      // A replay ID is generated only when a replay mode is active.
      warpable.uniqueID = ReplaySystem.mode != ReplaySystem.Mode.NONE ? ReplaySystem.generateUniqueID() : string.Empty;
      warpable.shipIndex = -1;
      warpable.shipID = droneID;
      warpable.shipAlliance = (int)status.alliance;
      warpable.location = this.transform.position;

      if (ReplaySystem.isRecordingEvents()) {
        var vector = this.transform.localPosition;
        ReplaySystem.recordSetEnemyDroneEvect(droneID, vector.x, vector.y, vector.z, warpable.uniqueID);
      }
    }
  }
}
