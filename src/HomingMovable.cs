/*
 * Moves an object in two phases. First an added Movable carries it toward initialDirection, used
 * as a waypoint. Reaching that waypoint removes the Movable and switches to homing. The homing
 * phase turns toward targetLocation at an ever-growing rate, advances at speed, and destroys the
 * object within 4 units.
 */
using UnityEngine;

public class HomingMovable : MonoBehaviour
{
    public const int PHASE_INITIAL = 0;
    public const int PHASE_HOME_IN = 1;

    public Movable movable;
    public int phase;
    public Vector3 targetLocation = Vector3.zero;
    public Vector3 initialDirection = Vector3.zero;
    public float rateOfTurn = 5.0f;
    public float speed = 80.0f;

    void Start ()
    {
        this.movable = this.gameObject.AddComponent<Movable>();
        this.movable.waypoint = this.initialDirection;
        // adjustCourse is the only path from PHASE_INITIAL to PHASE_HOME_IN.
        this.movable.WAYPOINT_REACHED_EVENT += this.adjustCourse;
        this.movable.speed = this.speed;
        this.movable.rateOfTurn = 0.2f;
        this.gameObject.AddComponent<BoxCollider>();
    }

    void Update ()
	{
        if (this.phase == PHASE_HOME_IN) {

            // The turn rate grows by 0.1 each frame and is used as the Slerp fraction times
            // deltaTime, so turning gets sharper the longer homing lasts.
            this.rateOfTurn += 0.1f;
            Vector3 pos = this.targetLocation - this.transform.localPosition;
            Quaternion rot = Quaternion.LookRotation(pos);
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, rot, this.rateOfTurn * Time.deltaTime);
            this.transform.Translate(new Vector3(0, 0, this.speed * Time.deltaTime));

            float targetDistance = Vector3.Distance(this.transform.localPosition, this.targetLocation);
            if (targetDistance < 4f) {
                Object.Destroy(this.gameObject);
            }
        }
    }

    void OnDestroy () {
        this.movable.WAYPOINT_REACHED_EVENT -= this.adjustCourse;
    }

    private void adjustCourse()
    {
        // The Movable is removed here so it no longer sets the position while Update steers.
        if (this.phase == PHASE_INITIAL) {
            Object.Destroy(this.gameObject.GetComponent<Movable>());
            this.phase = PHASE_HOME_IN;
        }
    }
}
