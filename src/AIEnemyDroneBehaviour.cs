/*
 * Steers an enemy drone toward one target picked from its Sensor and parks it once the target is
 * within sensor range. Whenever the target is missing, Update picks the nearest sensed object and
 * gives its position to Movable as the waypoint.
 */
using UnityEngine;

public class AIEnemyDroneBehaviour : MonoBehaviour {
    public Sensor sensor;
    public GameObject target;
    public Movable movable;
    public Vector3 heading = Vector3.zero;
    public Vector3 sheading = Vector3.zero;

    void Start() {
        sensor = gameObject.GetComponent<Sensor>();
        movable = gameObject.AddComponent<Movable>();
    }

    void Update() {
        if(sensor == null) {
            sensor = gameObject.GetComponent<Sensor>();
        }

        if(target == null) {
            targetPlayerShip();
        }

        if(target != null) {
            heading = target.transform.localPosition;
            float distance = Vector3.Distance(target.transform.localPosition, transform.localPosition);
            // Inside range, the waypoint becomes the drone's own position and Movable is set
            // offline.
            if(distance < sensor.radius) {
                heading = transform.localPosition;
                movable.offline = true;
            }
            movable.waypoint = heading;
        }
    }

    void targetPlayerShip() {
        // -1 marks that there is no candidate yet; the first non-null entry is taken, and nearer
        // ones replace it.
        float closestLen = -1.0f;

        if (sensor == null) {
            return;
        }

        foreach (GameObject target in sensor.targets) {
            if (target == null) {
                continue;
            }
            float len = Vector3.Distance(gameObject.transform.localPosition, target.transform.localPosition);
            if (len < closestLen) {
                closestLen = len;
                this.target = target;
            }
            if (closestLen == -1.0f) {
                closestLen = len;
                this.target = target;
                heading = this.target.transform.position;
            }
        }
    }
}
