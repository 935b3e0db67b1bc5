/*
 * Runs a one-shot, frame-driven sequence for a capital ship, stepping through an integer mode in
 * Update. After one second it sends the ship 20 units forward and asks AIEnemyCapitalBehaviour for
 * a drone id and drone count. It then drops that many drones from its DroneCarriable at 0.3 second
 * spacing, recording each drop when the replay system is recording. Finally it starts a warp-in on
 * WarpEffect that destroys the object. After that, mode reaches 3, which no case handles, so
 * Update does nothing more.
 */
using UnityEngine;


public class AIPlayerAlimentCapitalBehaviour : MonoBehaviour {

    /// <summary>
    /// mode selects the Update step (0 move and choose drones, 1 drop drones, 2 warp); dronAmount
    /// is the number of drops to make in step 1.
    /// </summary>
    private int droneID, dronAmount, mode;

    private float time;

    private int count;

    private void Update() {
        var status = GetComponent<Status>();

        switch (mode) {
            case 0:
                time += Time.deltaTime;
                if (time < 1.0f) return;

                var movable = GetComponent<Movable>();
                movable.setWaypoint(transform.position + transform.forward * 20.0f, null);
                
                droneID = AIEnemyCapitalBehaviour.choiceOffenceDroneID(status.id);
                dronAmount = AIEnemyCapitalBehaviour.calcDroneAmount(status.id, status.level, droneID, 0);
                
                time = 0.0f;
                mode++;
                break;

            case 1:
                time += Time.deltaTime;
                // time is not reset between drops, so drop number k waits until the accumulated
                // time reaches 0.3·k: the first drop is immediate, the second comes at 0.3 s and
                // the third at 0.6 s. Once count equals dronAmount, the next tick that passes this
                // check advances to the warp.
                if (time < 0.3f * count) return;
                
                if (count < dronAmount) {
                    // In PLAYER replay mode nothing is dropped here, but count still advances, so
                    // the timing and the move to the warp stay the same.
                    if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                        var droneCarriable = GetComponent<DroneCarriable>();
                        droneCarriable.droneID = droneID;
                        droneCarriable.uniqueID = ReplaySystem.mode == ReplaySystem.Mode.RECORDER ? ReplaySystem.generateUniqueID() : string.Empty;
                        droneCarriable.dropDrones();

                        if (ReplaySystem.isRecordingEvents()) {
                            ReplaySystem.recordDropDronesEvent(status.uniqueID, droneCarriable.droneID, droneCarriable.uniqueID);
                        }
                    }

                    count++;
                } else {
                    mode++;
                }
                break;

            case 2:
                var warp = GetComponent<WarpEffect>();
                warp.destroyGameObjectAfterWarpIn = true;
                warp.warpInCapital();
                mode++;
                break;
        }
    }
}
