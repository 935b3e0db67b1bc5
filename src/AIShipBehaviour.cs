/*
 * Chooses and follows targets for a ship based on what its Sensor reports. Start picks a detection
 * mode from the ship's id, and searchClosestTarget can step that mode down (NON_THREAT to THREAT
 * to CLOSEST) when no matching target exists. Update calls assessTargets when the ship has no
 * target, or when it has reached its waypoint and its target has left sensor range. With
 * autoTargeting on, assessTargets moves the ship to a reserved TargetGrid firing cell. Update also
 * places a spinning marker over the nearest living hostile, throttled by markerFlag. Setting
 * retreating removes navigation, drone carrying and the drop UI. In PLAYER replay mode, targets
 * are not chosen and the ship is not moved here; otherwise those changes are recorded as replay
 * events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIShipBehaviour : MonoBehaviour {
    public Vector3 heading = Vector3.zero;
    public Vector3 sheading = Vector3.zero;
    public int id = -1, idType;
    public Sensor sensor;
    public GameObject _target;
    public GameObject previousMakerTarget;
    public Movable movable;
    public Status status;
    public bool _retreating;
    public GameObject world;

    public enum DetectMode {
        CLOSEST,
        THREAT,
        NON_THREAT
    }

    /// <summary>
    /// Set from the id in Start; searchClosestTarget only ever lowers it, from NON_THREAT to THREAT
    /// to CLOSEST, and nothing in this class raises it again.
    /// </summary>
    public DetectMode detectMode;
    public bool autoTargeting = false;
    public int alliance;
    public GameObject marker;
    /// <summary>
    /// True for 0.5 s after a marker is created (cleared by pauseMark); while true, Update skips
    /// the nearest-hostile scan, so the marker cannot jump between targets every frame.
    /// </summary>
    public bool markerFlag = false;
    public ShipNavigationSystem shipNavigationSystem;
    /// <summary>
    /// Time that id 59 has spent with its target farther from its waypoint than its weapon range;
    /// assessTargets resets it to 0.
    /// </summary>
    public float predatorAssessTargetsTime;
    /// <summary>
    /// Latches true once id 59 first has something in targetsInRange; from then on assessTargets
    /// points it at the player capital.
    /// </summary>
    private bool isBootPredator;

    /// <summary>
    /// Caches the components that Update and assessTargets depend on, then assesses immediately so
    /// the ship has a target from its first frame.
    /// </summary>
    private void Start() {
        world = SceneSystem.WORLD;
        status = gameObject.GetComponent<Status>();
        sensor = gameObject.GetComponent<Sensor>();
        movable = gameObject.GetComponent<Movable>();
        shipNavigationSystem = gameObject.GetComponent<ShipNavigationSystem>();
        id = status.id;
        idType = Status.getIDType(id);
        alliance = status.alliance;

        // The sensor flags limit what the Sensor reports, so they match the detection mode chosen
        // here for these ids.
        if (id == 22) {
            detectMode = DetectMode.THREAT;
        } else if (id == 12) {
            detectMode = DetectMode.THREAT;
            sensor.detectThreatsOnly = true;
        } else if (id == 61) {
            detectMode = DetectMode.NON_THREAT;
            sensor.detectNonThreatsOnly = true;
        } else {
            detectMode = DetectMode.CLOSEST;
        }

        assessTargets();
    }

    /// <summary>
    /// Ids 54, 52 and 23, and enemy-alliance capitals, never reassess targets here, but they still
    /// run the retreat and marker steps below. All other ships run the same reassessment in both
    /// branches.
    /// </summary>
    private void Update() {
        if (id == 54) {
        } else if (id == 52) {
        } else if (id == 23) {
        } else {
            if (idType == Status.ID_TYPE_CAPITAL) {
                if (alliance == Status.TYPE_ENEMY) {
                }
                else {
                    if (!retreating) {
                        if (id == 59) {
                            if (movable != null) {
                                if (target != null) {
                                    var weapon = GetComponent<Weapon>();
                                    // Example: with weapon range 10 and the target 15 units from
                                    // the waypoint, the timer grows each frame; after more than
                                    // 1.5 s assessTargets runs and sets the timer back to 0.
                                    // Whenever the range covers that distance, the timer is
                                    // cleared instead.
                                    if (weapon != null && weapon.range < Vector3.Distance(target.transform.position, movable.waypoint)) {
                                        predatorAssessTargetsTime += Time.deltaTime;
                                        if (1.5f < predatorAssessTargetsTime) {
                                            assessTargets();
                                        }
                                    } else {
                                        predatorAssessTargetsTime = 0;
                                    }
                                }
                            }
                        }

                        if (target == null) {
                            assessTargets();
                        } else {
                            if (movable != null) {
                                // The target is dropped only after the ship has arrived
                                // (distanceToPoint below 0.1) and the target is no longer in
                                // targetsInRange, so a ship still travelling keeps its current
                                // target.
                                if (movable.distanceToPoint < 0.1f) {
                                    if (sensor.targetsInRange.IndexOf(target) == -1) {
                                        assessTargets();
                                    }
                                }
                            }
                        }
                    }
                }
            } else {
                if (!retreating) {
                    if (id == 59) {
                        if (movable != null) {
                            if (target != null) {
                                var weapon = GetComponent<Weapon>();
                                if (weapon != null && weapon.range < Vector3.Distance(target.transform.position, movable.waypoint)) {
                                    predatorAssessTargetsTime += Time.deltaTime;
                                    if (1.5f < predatorAssessTargetsTime) {
                                        assessTargets();
                                    }
                                } else {
                                    predatorAssessTargetsTime = 0;
                                }
                            }
                        }
                    }

                    if (target == null) {
                        assessTargets();
                    } else {
                        if (movable != null) {
                            if (movable.distanceToPoint < 0.1f) {
                                if (sensor.targetsInRange.IndexOf(target) == -1) {
                                    assessTargets();
                                }
                            }
                        }
                    }
                }
            }
        }

        // Removing ShipNavigationSystem also stops the marker block below for the rest of the
        // ship's life, since that block needs it to be non-null.
        if (retreating) {
            if (shipNavigationSystem != null) {
                Destroy(shipNavigationSystem);
                shipNavigationSystem = null;
            }
        }

        // The nearest hostile is chosen by horizontal distance (y is zeroed). The scan skips
        // nulls, objects without Status, same-alliance objects, mines, and anything without
        // HealthSystem or with health of 0 or less. If nothing qualifies, null is passed and any
        // existing marker is removed.
        if (shipNavigationSystem != null) {
            if (!markerFlag) {
                GameObject targetObject = null;
                var shipSensor = GetComponent<Sensor>();
                var d = float.MaxValue;

                for (var i = 0; i < shipSensor.targets.Count; i++) {
                    if (shipSensor.targets[i] == null) continue;
                    var targetStatus = shipSensor.targets[i].GetComponent<Status>();
                    if (targetStatus == null) continue;
                    if (targetStatus.alliance == GetComponent<Status>().alliance) continue;
                    if (targetStatus.idType == Status.ID_TYPE_MINE) continue;
                    var healthSystem = targetStatus.GetComponent<HealthSystem>();
                    if (healthSystem == null) continue;
                    if (healthSystem.health <= 0) continue;

                    var vector3 = transform.position - shipSensor.targets[i].gameObject.transform.position;
                    vector3.y = 0;
                    var magnitude = vector3.magnitude;

                    if (magnitude < d) {
                        d = magnitude;
                        targetObject = targetStatus.gameObject;
                    }
                }

                setMarkerPosition(targetObject);
            }
        }
    }

    private void OnDestroy() {
        turnOffDropUI();
    }

    /// <summary>
    /// First checks that the current mode still has matching targets and steps it down if not; the
    /// NON_THREAT check falls through into the THREAT check, so both steps can happen in one call.
    /// It then returns the nearest allowed target by localPosition distance, or null when none is
    /// allowed.
    /// </summary>
    public GameObject searchClosestTarget(Vector3 localPosition) {
        GameObject closestObject = null;

        if (detectMode == DetectMode.NON_THREAT) {

            var existNonThreat = false;

            // NON_THREAT is kept only if some target other than ids 0, 500 and 501 has no Weapon
            // component.
            foreach (var target in sensor.targets) {
                if (target == null) continue;
                var targetStatus = target.GetComponent<Status>();

                if (targetStatus.id == 0 || targetStatus.id == 500 || targetStatus.id == 501) {
                    continue;
                } else {
                    if (target.GetComponent<Weapon>() == null) {
                        existNonThreat = true;
                        break;
                    }
                }
            }

            if (!existNonThreat) {
                detectMode = DetectMode.THREAT;
                sensor.detectNonThreatsOnly = false;
                sensor.detectThreatsOnly = true;
                sensor.refreshSensor();
            }
        }

        if (detectMode == DetectMode.THREAT) {

            var existThreat = false;

            foreach (var target in sensor.targets) {
                if (target == null) continue;

                if (target.GetComponent<Weapon>() != null) {
                    existThreat = true;
                    break;
                }
            }

            if (!existThreat) {
                detectMode = DetectMode.CLOSEST;
                sensor.detectThreatsOnly = false;
                sensor.refreshSensor();
            }
        }

        var d = float.MaxValue;
        var dd = 0.0f;

        foreach (var target in sensor.targets) {
            if (target == null) continue;

            if (detectMode == DetectMode.THREAT) {
                if (target.GetComponent<Weapon>() == null) {
                    continue;
                }
            }

            if (detectMode == DetectMode.NON_THREAT) {
                var status = target.GetComponent<Status>();

                if (status.id == 0 || status.id == 500 || status.id == 501) {
                    continue;
                } else {
                    if (target.GetComponent<Weapon>() != null) {
                        continue;
                    }
                }
            }

            dd = Vector3.Distance(localPosition, target.transform.localPosition);

            // Because the comparison is strict, a tie keeps the earlier target in sensor.targets.
            if (d > dd) {
                d = dd;
                closestObject = target;
            }
        }

        return closestObject;
    }

    /// <summary>
    /// In PLAYER replay mode both blocks are skipped, and only the timer reset at the end runs.
    /// </summary>
    public void assessTargets() {
        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
            var newTarget = searchClosestTarget(transform.localPosition);

            // Until id 59 first sees something in targetsInRange, its target stays null. After
            // that it targets the player capital whenever one exists, and otherwise keeps the
            // searched result.
            if (id == 59) {
                if (!isBootPredator) {
                    if (sensor.targetsInRange.Count == 0) {
                        newTarget = null;
                    } else {
                        isBootPredator = true;
                    }
                }

                if (isBootPredator) {
                    var playerCapital = BattleSystem.instance.playerCapital;
                    if (playerCapital != null) {
                        newTarget = playerCapital;
                    }
                }
            }

            // setTarget and the replay event happen only when the target actually changes;
            // clearing the target records an empty unique id.
            if (target != newTarget) {
                setTarget(newTarget);

                if (ReplaySystem.isRecordingEvents()) {
                    var targetUniqueID = target != null ? target.GetComponent<Status>().uniqueID.value : string.Empty;
                    ReplaySystem.recordSetTargetEvent(status.uniqueID, targetUniqueID);
                }
            }
        }

        if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
            if (target != null) {
                if (autoTargeting) {
                    if (movable != null) {
                        var targetGrid = SceneSystem.WORLD.GetComponent<TargetGrid>();
                        var targetIsInFiringRange = false;

                        Vector3 firingPenetrationPosition;

                        // The firing check is made from the grid cell the ship holds, or from its
                        // current position if it holds none. If the target's collider is inside a
                        // sphere of radius status.range, the ship stays put. Otherwise it reserves
                        // the closest firing cell from Movable and moves there; -1 means no cell
                        // is available and the ship does not move.
                        if (movable.currentTakenIndex != -1) {
                            firingPenetrationPosition = targetGrid.getPosition(movable.currentTakenIndex);
                        } else {
                            firingPenetrationPosition = transform.position;
                        }

                        var ccs = Physics.OverlapSphere(firingPenetrationPosition, status.range);

                        for (var i = 0; i < ccs.Length; i++) {
                            if (ccs[i].gameObject == target) {
                                targetIsInFiringRange = true;
                                break;
                            }
                        }

                        if (!targetIsInFiringRange) {
                            var newTargetGridIndex = movable.getClosestFiringPosition(target);

                            if (newTargetGridIndex != -1) {
                                movable.reservePosition(newTargetGridIndex);
                                var v = targetGrid.getPosition(newTargetGridIndex);
                                movable.setWaypoint(v, target);

                                if (ReplaySystem.isRecordingEvents()) {
                                    var targetUniqueID = target.GetComponent<Status>().uniqueID;
                                    ReplaySystem.recordSetWaypointEvent(status.uniqueID, v.x, v.z, targetUniqueID);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Every call restarts id 59's 1.5 s timer, whichever branch called it.
        predatorAssessTargetsTime = 0;
    }

    /// <summary>
    /// Does nothing when the target is unchanged. Otherwise it destroys the old marker and, for a
    /// non-null target, parents a new marker prefab to the target's origin, choosing the prefab by
    /// the target's id or type. Passing null only removes the marker.
    /// </summary>
    public void setMarkerPosition(GameObject targetObject) {
        if (previousMakerTarget == targetObject) return;

        if (marker != null) {
            Destroy(marker);
            marker = null;
        }

        if (targetObject != null) {
            string name = null;
            var targetStatus = targetObject.GetComponent<Status>();

            if (targetStatus.id == 0 || targetStatus.id == 500 || targetStatus.id == 501) {
                name = "Prefabs/effects/Battle/ParticleSystem (spinningMarker_SC)";
            } else if (targetStatus.idType == Status.ID_TYPE_DRONE) {
                name = "Prefabs/effects/Battle/ParticleSystem (spinningMarker_Drone)";
            } else {
                name = "Prefabs/effects/Battle/ParticleSystem (spinningMarker)";
            }

            var asset = SceneSystem.ASSET.preLoadAsset<GameObject>(name, AssetSystem.LoadAssetMode.RESOURCES) as GameObject;
            marker = Instantiate(asset) as GameObject;
            marker.name = "GameObject (spinningMarker)";
            marker.transform.parent = targetObject.transform;
            marker.transform.localScale = Vector3.one;
            marker.transform.localRotation = Quaternion.identity;
            marker.transform.localPosition = Vector3.zero;
            markerFlag = true;
            // The coroutine is started by its name, so renaming pauseMark stops markerFlag from
            // ever clearing.
            StartCoroutine("pauseMark");
        }

        previousMakerTarget = targetObject;
    }

    private IEnumerator pauseMark() {
        yield return new WaitForSeconds(0.5f);
        markerFlag = false;
    }

    /// <summary>
    /// Only player-alliance capitals close the drop-ship panel, found by its object name; called
    /// from OnDestroy and when the ship starts retreating.
    /// </summary>
    private void turnOffDropUI() {
        if (idType == Status.ID_TYPE_CAPITAL) {
            if (gameObject.GetComponent<Status>().alliance == Status.TYPE_PLAYER) {
                var panel_dropShipUI_AliL1_L2 = GameObject.Find("Panel (dropShipUI)");
                if (panel_dropShipUI_AliL1_L2 != null) {
                    panel_dropShipUI_AliL1_L2.GetComponent<UIDropShipSystem>().deactivate();
                }
                
            }
        }
    }

    /// <summary>
    /// Setting false only stores the value. Setting true marks the drop-ship UI as retreating,
    /// turns autoTargeting off for capitals, removes DroneCarriable and closes the drop UI.
    /// </summary>
    public bool retreating {
        get {
            return _retreating;
        }
        set {
            _retreating = value;

            if (retreating) {
                UISystem.instance.panelDropShipUI.GetComponent<UIDropShipSystem>().retreating = true;
                var status = gameObject.GetComponent<Status>();

                if (status.idType == Status.ID_TYPE_CAPITAL) {
                    autoTargeting = false;
                }

                Destroy(gameObject.GetComponent<DroneCarriable>());
                turnOffDropUI();
            }
        }
    }

    /// <summary>
    /// target is read-only, so this method is how code outside assessTargets changes it.
    /// </summary>
    public void setTarget(GameObject value) {
        _target = value;
    }

    public GameObject target {
        get {
            return _target;
        }
    }
}
