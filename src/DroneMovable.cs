/*
 * Moves a drone in an orbit around its AI target. Each frame it steps toward a waypoint at the
 * Status speed. When the drone gets within 4 units, update_movable advances the orbit angle by
 * MIN_ANGLE–MAX_ANGLE degrees and places the next waypoint on an ellipse around the target. While
 * retreating, the drone follows the Retreatable waypoint instead.
 */
using UnityEngine;

public class DroneMovable : MonoBehaviour {
  public GameObject target;
  private AIShipBehaviour shipBehaviour;
  private Vector3 waypoint = Vector3.zero;
  private float speed = 5f;
  public float MIN_DISTANCE = 5;
  public float MAX_DISTANCE = 5.5f;
  private float randomAngle;
  public float MIN_ANGLE = 10f;
  public float MAX_ANGLE = 15f;
  private bool initialWaypointSet = false;
  public bool switchTarget = false;

  void Start(){
    Status status = this.gameObject.GetComponent<Status>();
    speed = (float)status.speed;

    // IMPORTANT! Currently ROBOTs has a Movable comp that would make us "warp"
    // so it needs to be destroyed after instantiating
    Movable movable = this.gameObject.GetComponent<Movable>();

    if(movable != null){
        Destroy(movable);
    }

    // Integer overload: yields 180–359, which is then used as radians.
    randomAngle = Random.Range(180, 360);
    update_movable();

    shipBehaviour = this.gameObject.GetComponent<AIShipBehaviour>();
  }

	// FixedUpdate takes too much time to backup/have a delay
  void Update () {
    if (shipBehaviour == null) {
      return;
    }

    if (shipBehaviour.retreating) {
      Retreatable retreatable = this.gameObject.GetComponent<Retreatable>();
      waypoint = retreatable.waypoint;
      update_move();
      return;
    }

    target = shipBehaviour.target;

    if (target == null) {
      return;
    }

    // Only the first target position becomes the waypoint directly; later waypoints come from
    // update_movable.
    if (!initialWaypointSet && waypoint != target.transform.localPosition) {
      waypoint = target.transform.localPosition;
      initialWaypointSet = true;
    }

    update_move();

    var distance = Vector3.Distance(this.transform.localPosition, waypoint);

    // Arrival check that triggers the next orbit point.
    if(distance < 4f){
      update_movable();
    }
  }

  private void update_move() {
    // MoveTowards never overshoots; the step is speed units per second.
    this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, waypoint, speed * Time.deltaTime);
  }

  private void update_movable() {
    if (shipBehaviour == null) {
      return;
    }

    target = shipBehaviour.target;

    if (target == null) {
      return;
    }

    randomAngle += Random.Range(MIN_ANGLE, MAX_ANGLE)  * Mathf.Deg2Rad;

    // Random.Range with equal bounds returns that bound, so the offset is (cos·MIN_DISTANCE, 0,
    // sin·MAX_DISTANCE). With the defaults, that is an ellipse of 5 by 5.5 units.
    waypoint = target.transform.localPosition + new Vector3(Mathf.Cos(randomAngle)  * Random.Range(MIN_DISTANCE, MIN_DISTANCE), 0f, Mathf.Sin(randomAngle) * Random.Range(MAX_DISTANCE, MAX_DISTANCE));
  }

  /// <summary>
  /// Expects "minDist,maxDist,minAngle,maxAngle". Fewer than four fields or a non-numeric field
  /// makes float.Parse or the indexing throw.
  /// </summary>
  public void setDebug(Status status) {
    if (status.debug == string.Empty || status.debug.value == null) {
      return;
    }

    var args = status.debug.value.Split(',');
    MIN_DISTANCE = float.Parse(args[0]);
    MAX_DISTANCE = float.Parse(args[1]);
    MIN_ANGLE = float.Parse(args[2]);
    MAX_ANGLE = float.Parse(args[3]);
  }
}
