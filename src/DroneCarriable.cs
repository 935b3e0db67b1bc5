/*
 * Spawns one drone per dropDrones call by adding a Warpable to the world. The drone is placed on a
 * circle around the carrier, and deployPlacementIndex cycles through deployPlacementTotal evenly
 * spaced slots.
 */
using UnityEngine;

public class DroneCarriable : MonoBehaviour {
  private Status status;
  public bool dronesDropped = false;
  public int droneID = 10;

  public string uniqueID = string.Empty;

  public int deployPlacementIndex = 0;
  public int deployPlacementTotal = 3;
  public float deployPlacementRadius = 1.5f;
  
  void Start () {
    status = this.GetComponent<Status>();
	}
	
  public void dropDrones() {
    dronesDropped = true;

		// Adds 30° to the carrier's y rotation, wraps the result into [0,360), then negates it and
		// converts it to radians.
		float eulerY = this.transform.localEulerAngles.y + 30;

		// 0 <= eulerY < 360
    while (360 <= eulerY)
    {
      eulerY -= 360;
    }
    while (eulerY < 0)
    {
      eulerY += 360;
    }

		// degree変換
		eulerY = -eulerY * Mathf.Deg2Rad;

    // Slot angle = base + (total−1−index)/total · 2π. Example total 3: index 0 adds 4π/3, index 1
    // adds 2π/3, and index 2 adds 0, so slots step 120° apart.
    float xOffset = this.transform.position.x + (0 + deployPlacementRadius * Mathf.Cos(eulerY + ((deployPlacementTotal - 1 - deployPlacementIndex) / (float)deployPlacementTotal) * Mathf.PI * 2));
    float zOffset = this.transform.position.z + (0 + deployPlacementRadius * Mathf.Sin(eulerY + ((deployPlacementTotal - 1 - deployPlacementIndex) / (float)deployPlacementTotal) * Mathf.PI * 2));

		float floorOffset = droneID == 56 ? -1 : 2;
    Vector3 warpLoc = new Vector3(xOffset, floorOffset, zOffset);

    var warpable = SceneSystem.WORLD.AddComponent<Warpable>();
    warpable.isAliment = status.isAliment;
    warpable.uniqueID = uniqueID;
    warpable.shipIndex = -1;
    warpable.shipID = droneID;
    warpable.shipAlliance = (int)status.alliance;
    warpable.location = warpLoc;
    warpable.deployer_ = this.gameObject;

    deployPlacementIndex++;

    // Wraps back to the first slot after the last one.
    if (deployPlacementIndex > deployPlacementTotal - 1) {
        deployPlacementIndex = 0;
    }
  }
}
