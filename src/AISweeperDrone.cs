/*
 * Drives a sweeper drone through a phase state machine, ticked in LateUpdate every 0.2 s. The
 * drone picks the nearest enabled mine and follows a zigzag path to it, then claims the mine
 * (disabling it and switching it to the drone's alliance) and carries it. Next it flies at 60%
 * speed to the nearest valid target of another alliance, damages it and sets its own health to 0.
 * With no mines available, it flies at the nearest valid target and damages it on contact.
 * Decisions are made only outside PLAYER replay mode, and each one is recorded as an event;
 * acquireMine, lockedOnMine, acquireDropTarget and dropReached are public.
 */
using UnityEngine;
using System.Collections.Generic;


public class AISweeperDrone : MonoBehaviour {

    private const int PHASE_NO_MINES = 0;
    private const int PHASE_NO_MINES_ATTACK = 1;
    private const int PHASE_SEARCH_MINES = 2;
    private const int PHASE_MOVE_TO_MINE = 3;
    private const int PHASE_PICK_UP_MINE = 4;
    private const int PHASE_SEARCH_DROP = 5;
    private const int PHASE_MOVE_TO_DROP = 6;
    private const int PHASE_DROP_REACHED = 7;
    private const int PHASE_END = 8;
    public Movable movable;
    public GameObject mine;
    public GameObject dropTarget;
    /// <summary>
    /// Accumulates frame time for the 0.2 s phase tick.
    /// </summary>
    public float time;
    /// <summary>
    /// Extra attack added by dropReached for mine ids 20 and 21; setDebug sets both to 0.
    /// </summary>
    public float attackIncreaseMine2;
    public float attackIncreaseMine3;
    /// <summary>
    /// When true, OnDestroy destroys the held mine by dealing twice its maximum health as damage.
    /// </summary>
    public bool isLockedOnMine;
    /// <summary>
    /// When true while mine is set, LateUpdate pins the mine to the drone every frame, before the
    /// tick throttle.
    /// </summary>
    private bool isPickedMine;
    public List<GameObject> mineList = new List<GameObject>();

    /// <summary>
    /// Zigzag points toward the mine; the first entry is the current waypoint, and
    /// waypointReachedHandler removes entries as they are reached.
    /// </summary>
    public List<Vector3> waypointList = new List<Vector3>();
    /// <summary>
    /// stepCos is the sideways zigzag offset and stepSin the forward step length; setDebug can
    /// replace both.
    /// </summary>
    public float stepCos = 1;
    public float stepSin = 2;
    public int phase = PHASE_SEARCH_MINES;

    private Vector3 lastPoint = Vector3.zero;

    /// <summary>
    /// Registers the waypoint handler and collects only the mines that exist at this moment, making
    /// each mine's Sensor ignore this drone; the IndexOf check prevents duplicates.
    /// </summary>
    private void Start () {
        setDebug(gameObject.GetComponent<Status>());
        movable = gameObject.GetComponent<Movable>();
        movable.WAYPOINT_REACHED_EVENT += waypointReachedHandler;

        //init mine
        var statuss = FindObjectsOfType(typeof(Status)) as Status[];
        for (var i = 0; i < statuss.Length; i++) {
            if (Status.getIDType((int)statuss[i].id) == Status.ID_TYPE_MINE) {
                if (mineList.IndexOf(statuss[i].gameObject) == -1) {
                    mineList.Add(statuss[i].gameObject);
                    statuss[i].gameObject.GetComponent<Sensor>().ignoreShip(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Removes destroyed entries in place, and advances i only when nothing was removed, so
    /// adjacent destroyed entries are not skipped.
    /// </summary>
    private void updateMineList() {
        for (var i = 0; i < mineList.Count; ) {
            if (mineList[i] == null) {
                mineList.RemoveAt(i);
            } else {
                i++;
            }
        }
    }

    private void LateUpdate() {
        if (phase == PHASE_END) {
            return;
        }

        if (mine != null && isPickedMine) {
            mine.transform.localPosition = gameObject.transform.localPosition;
        }

        // Any overshoot past 0.2 s is discarded when time is reset; at 60 fps the phase logic runs
        // about every 12th frame.
        time += Time.deltaTime;
        if (time < 0.2f) return;
        time = 0.0f;
        switch (phase) {
            case PHASE_NO_MINES:
                if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                    var target = closestDropTarget();
                    if (target != null) {
                        acquireDropTarget(target, false);
                        if (ReplaySystem.isRecordingEvents()) {
                            var dropTargetUniqueID = (string)dropTarget.GetComponent<Status>().uniqueID;
                            ReplaySystem.recordAcquireDropTargetEvent(GetComponent<Status>().uniqueID, dropTargetUniqueID, false);
                        }
                    }
                }
                break;
            case PHASE_NO_MINES_ATTACK:
                // The waypoint is re-aimed each tick because the target can move. Within 0.2 units
                // the drone deals attack·(1+power), for example 10·(1+0.5)=15, then sets its own
                // health to 0 and ends.
                if (dropTarget == null) {
                    phase = PHASE_NO_MINES;
                    return;
                }
                movable.waypoint = dropTarget.transform.localPosition;
                if (Vector3.Distance(dropTarget.transform.position, transform.position) <= 0.2f) {
                    var healthSystem = dropTarget.GetComponent<HealthSystem>();
                    if (healthSystem != null) {

                        var status = gameObject.GetComponent<Status>();
                        var elementBoard = BattleSystem.instance.getElementBoard(status.alliance, status.isAliment);
                        var droneAttackPower = elementBoard.getElementPower(ElementType.DroneAttackUp);
                        var d = (float)status.attack + ((float)status.attack * droneAttackPower);

                        healthSystem.takeDamage(d);
                    }
                    GetComponent<HealthSystem>().health = 0;
                    phase = PHASE_END;
                }
                break;
            case PHASE_SEARCH_MINES:
                // An empty list and a list of only disabled mines both lead to the no-mines
                // attack.
                if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                    updateMineList();
                    if (mineList.Count <= 0) {
                        phase = PHASE_NO_MINES;
                    } else {
                        var m = closestMine();
                        if (m == null) {
                            phase = PHASE_NO_MINES;
                        } else {
                            acquireMine(m);
                            if (ReplaySystem.isRecordingEvents()) {
                                var mineUniqueID = (string)mine.GetComponent<Status>().uniqueID;
                                ReplaySystem.recordAcquireMineEvent(GetComponent<Status>().uniqueID, mineUniqueID);
                            }
                        }
                    }
                }
                break;
            case PHASE_MOVE_TO_MINE:
                // A destroyed mine sends the drone back to searching, or to no-mines if none are
                // left. A mine whose Mine component is disabled, as lockedOnMine does to a claimed
                // mine, clears the path and restarts the search. Within 2 units the drone locks
                // on.
                if (mine == null) {
                    updateMineList();
                    if (mineList.Count <= 0) {
                        phase = PHASE_NO_MINES;
                    } else {
                        phase = PHASE_SEARCH_MINES;
                    }
                    return;
                } else if (mine != null && !mine.GetComponent<Mine>().enabled) {
                    waypointList.Clear();
                    mine = null;
                    phase = PHASE_SEARCH_MINES;
                    return;
                }
                if (Vector3.Distance(mine.transform.position,transform.position) < 2) {
                    if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                        lockedOnMine();
                        if (ReplaySystem.isRecordingEvents()) {
                            ReplaySystem.recordLockOnMineEvent(GetComponent<Status>().uniqueID);
                        }
                    }
                }
                break;
            case PHASE_PICK_UP_MINE:
                // The mine can be destroyed while it is being picked up, so look for another one.
                if (mine == null) {
                    phase = PHASE_SEARCH_MINES;
                    return;
                }
                // isPickedMine is still false here, so the mine does not follow yet; the drone
                // flies onto it until the two are within 0.1 units.
                if (Vector3.Distance(mine.transform.position,transform.position) < 0.1f) {
                    phase = PHASE_SEARCH_DROP;
                }
                break;
            case PHASE_SEARCH_DROP:
                if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                    var target = closestDropTarget();
                    if (target != null) {
                        acquireDropTarget(target, true);
                        if (ReplaySystem.isRecordingEvents()) {
                            var dropTargetUniqueID = (string)dropTarget.GetComponent<Status>().uniqueID;
                            ReplaySystem.recordAcquireDropTargetEvent(GetComponent<Status>().uniqueID, dropTargetUniqueID, true);
                        }
                    }
                }
                break;
            case PHASE_MOVE_TO_DROP:
                if (dropTarget == null) {
                    phase = PHASE_SEARCH_DROP;
                    return;
                }
                movable.waypoint = dropTarget.transform.localPosition;
                // Reaching within 0.1 units of the target hands over to dropReached on the next
                // tick.
                if (Vector3.Distance(dropTarget.transform.position, transform.position) < 0.1f) {
                    phase = PHASE_DROP_REACHED;
                }
                break;
            case PHASE_DROP_REACHED:
                if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
                    dropReached();
                    if (ReplaySystem.isRecordingEvents()) {
                        ReplaySystem.recordDropReachedEvent(GetComponent<Status>().uniqueID);
                    }
                }
                break;
            case PHASE_END:
                break;
        }
    }

    /// <summary>
    /// Claims the mine: it sets the owner, disables the Mine component (which closestMine then
    /// skips for every drone), copies the drone's alliance, refreshes the mine's sensor and turns
    /// off its collider, then heads onto it at full speed.
    /// </summary>
    public void lockedOnMine() {
        waypointList.Clear();
        if (mine == null) {
            Debug.Log("mine disappearance.");
            return;
        }
        Debug.Log("lockedOnMine " + (string)mine.GetComponent<Status>().uniqueID);

        mine.GetComponent<Mine>().owner = this;
        mine.GetComponent<Mine>().enabled = false;
        mine.GetComponent<Status>().alliance = gameObject.GetComponent<Status>().alliance;
        mine.GetComponent<Sensor>().refreshSensor();
        mine.GetComponent<BoxCollider>().enabled = false;
        isLockedOnMine = true;
        isPickedMine = false;
        movable.currentSpeed = movable.speed;
        movable.waypoint = mine.transform.localPosition;
        phase = PHASE_PICK_UP_MINE;
    }

    /// <summary>
    /// Stops the drone by aiming at its own position. Damage is the base for mine id 20 or 21 (0
    /// for any other id), scaled by the element power; for example attack 10, increase 5, power 0.2
    /// gives 15·1.2=18. The mine is then released enabled, and the drone sets its own health to 0.
    /// </summary>
    public void dropReached() {
        movable.currentSpeed = movable.speed;
        movable.waypoint = transform.localPosition;
        if (mine != null && dropTarget != null) {
            var status = gameObject.GetComponent<Status>();
            var elementBoard = BattleSystem.instance.getElementBoard(status.alliance, status.isAliment);
            var droneAttackPower = elementBoard.getElementPower(ElementType.DroneAttackUp);
            var d = 0.0f;

            switch ((int)mine.GetComponent<Status>().id) {
                case 20:
                    d = (float)status.attack + attackIncreaseMine2;
                    break;
                case 21:
                    d = (float)status.attack + attackIncreaseMine3;
                    break;
            }

            d = d + (d * droneAttackPower);
            dropTarget.GetComponent<HealthSystem>().takeDamage(d);
        }

        if (mine != null) {
            mine.GetComponent<Mine>().owner = null;
            mine.GetComponent<Mine>().enabled = true;
            mine.GetComponent<BoxCollider>().enabled = true;
            mine = null;
            isLockedOnMine = true;
            isPickedMine = true;
        }

        gameObject.GetComponent<HealthSystem>().health = 0.0f;
        phase = PHASE_END;
    }

    /// <summary>
    /// Unsubscribes from Movable, and if a claimed mine is still held, destroys it by dealing twice
    /// its maximum health as damage.
    /// </summary>
    private void OnDestroy() {
        if (movable != null) {
            movable.WAYPOINT_REACHED_EVENT -= waypointReachedHandler;
        }
        if (mine != null && isLockedOnMine) {
            var hs = mine.GetComponent<HealthSystem>();
            hs.takeDamage(hs.maxHealth * 2);
        }
    }

    /// <summary>
    /// Returns the nearest enabled mine by world distance, or null if there is none.
    /// </summary>
    private GameObject closestMine() {

        GameObject closestObject = null;
        var d = float.MaxValue;
        var dd = 0.0f;

        updateMineList();
        for (var i = 0; i < mineList.Count; i++) {
            if (!mineList[i].GetComponent<Mine>().enabled) {
                continue;
            }

            dd = Vector3.Distance(mineList[i].transform.position, transform.position);

            if (dd < d) {
                d = dd;
                closestObject = mineList[i];
            }
        }

        return closestObject;
    }

    /// <summary>
    /// Clears both mine flags and builds the path before switching phase, so the path is in place
    /// when MOVE_TO_MINE first runs.
    /// </summary>
    public void acquireMine(GameObject closestObject) {
        mine = closestObject;
        isLockedOnMine = false;
        isPickedMine = false;
        createPath();
        phase = PHASE_MOVE_TO_MINE;
    }

    /// <summary>
    /// Scans every Status in the scene on each call, measuring by localPosition distance. It
    /// excludes same-alliance objects, itself, mines, capitals, drones and id 59, and returns null
    /// if nothing is left.
    /// </summary>
    private GameObject closestDropTarget() {
        GameObject closestObject = null;
        var d = float.MaxValue;
        var dd = 0.0f;
        var statuss = FindObjectsOfType(typeof(Status)) as Status[];
        var allianceNumber = gameObject.GetComponent<Status>().alliance;

        for (var i = 0; i < statuss.Length; i++) {
            if (statuss[i] == null) continue;
            if (statuss[i].alliance == allianceNumber) continue;
            if (statuss[i].gameObject == gameObject) continue;
            if (statuss[i].idType == Status.ID_TYPE_MINE) continue;
            if (statuss[i].idType == Status.ID_TYPE_CAPITAL) continue;
            if (statuss[i].idType == Status.ID_TYPE_DRONE) continue;
            if (statuss[i].id == 59) continue;

            dd = Vector3.Distance(statuss[i].gameObject.transform.localPosition,transform.localPosition);

            if (dd < d) {
                d = dd;
                closestObject = statuss[i].gameObject;
            }
        }

        return closestObject;
    }

    /// <summary>
    /// isPickedMine_ chooses the branch: without a mine the drone goes at full speed to ram;
    /// carrying one it flies at 60% speed, so a speed of 5 becomes 3.
    /// </summary>
    public void acquireDropTarget(GameObject closestObject, bool isPickedMine_) {
        dropTarget = closestObject;

        if (!isPickedMine_) {
            isLockedOnMine = false;
            isPickedMine = false;
            movable.currentSpeed = movable.speed;
            movable.waypoint = dropTarget.transform.localPosition;
            phase = PHASE_NO_MINES_ATTACK;
        } else {
            isLockedOnMine = true;
            isPickedMine = true;
            movable.currentSpeed = movable.speed * 0.6f;
            movable.waypoint = dropTarget.transform.localPosition;
            phase = PHASE_MOVE_TO_DROP;
        }
    }

    /// <summary>
    /// The step count is Mathf.Round(distance/stepSin), which rounds halves to even: a distance of
    /// 9 with stepSin 2 gives 4 steps. A seed point at the drone's position is added only when the
    /// list is empty; otherwise new points continue from lastPoint.
    /// </summary>
    private void createPath() {
        if (mine == null) {
            return;
        }

        var magnitude = Vector3.Distance(mine.transform.position,gameObject.transform.position);
        var num = (int)Mathf.Round(magnitude / stepSin);
        var deltaX = mine.transform.position.x - gameObject.transform.position.x;
        var deltaZ = mine.transform.position.z - gameObject.transform.position.z;
        var angle = Mathf.Atan2(deltaZ,deltaX);

        if (waypointList.Count == 0) {
            lastPoint = new Vector3(
                transform.localPosition.x,
                0,
                transform.localPosition.z
            );
            waypointList.Add(lastPoint);
        }

        // Randomly chooses which side the first sideways offset goes to; each later step
        // alternates sides.
        var lr = (int)Mathf.Round(Random.value);

        for (var i = 0; i < num; i++) {

            lastPoint = lastPoint + new Vector3(Mathf.Cos(angle) * stepSin, 0, Mathf.Sin(angle) * stepSin);

            if (lr == 0) {
                lastPoint = lastPoint + new Vector3(Mathf.Cos(angle - 90.0f) * stepCos, 0, Mathf.Sin(angle - 90.0f) * stepCos);
                lr = 1;
            } else {
                lr = 0;
                lastPoint = lastPoint - new Vector3(Mathf.Cos(angle - 90.0f) * stepCos, 0, Mathf.Sin(angle - 90.0f) * stepCos);
            }

            waypointList.Add(lastPoint);
        }

        // The first entry becomes the waypoint, and waypointReachedHandler advances through the
        // rest.
        if (waypointList.Count > 0) {
            movable.waypoint = waypointList[0];
        }
    }

    /// <summary>
    /// Drops the reached point and aims at the next one; once the list is empty, the waypoint stays
    /// at the last point.
    /// </summary>
    private void waypointReachedHandler() {
        if (waypointList.Count <= 0) return;

        waypointList.RemoveAt(0);

        if (waypointList.Count <= 0) {
            return;
        }

        movable.waypoint = waypointList[0];
    }

    /// <summary>
    /// Returns early when the debug value is empty or null. Otherwise it reads "stepCos,stepSin" as
    /// two comma-separated floats, parsed with the current culture, and clears the extra mine
    /// attack.
    /// </summary>
    public void setDebug(Status status){
        if((string)status.debug == string.Empty || status.debug.value == null) return;

        var temp = status.debug.value.Split(new char[]{','});
        stepCos = float.Parse(temp[0]);
        stepSin = float.Parse(temp[1]);
        attackIncreaseMine2 = 0f;
        attackIncreaseMine3 = 0f;
    }
}
