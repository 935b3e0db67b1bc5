/*
 * Turns the child "body" about y toward the AI target, or toward the retreat waypoint while
 * retreating. Update caches the target and waypoint. LateUpdate then eases the body's y angle
 * toward the shortest turn at a rate of lerpSpeed chosen from the Status id.
 */
using UnityEngine;

public class DroneTargetFacable : MonoBehaviour {
  private GameObject target;
  private GameObject body;
  private AIShipBehaviour shipBehaviour;
  private Vector3 waypoint = Vector3.zero;
  private float lerpSpeed = 1f;
  private bool initialWaypointSet = false;

	void Start () {
    body = this.transform.FindChild("body").gameObject;

    // Ids not listed keep lerpSpeed at 1.
    switch ((int)this.gameObject.GetComponent<Status>().id) {
      case 10:
        lerpSpeed = 10f;
        break;

      case 11:
        lerpSpeed = 1f;
        break;

      case 12:
        lerpSpeed = 1f;
        break;

      case 22:
      case 23:
        lerpSpeed = 1f;
        break;
    }

		shipBehaviour = this.gameObject.GetComponent<AIShipBehaviour>();
	}

	void Update () {
    if (shipBehaviour == null) {
      return;
    }

    if (shipBehaviour.retreating) {
      Retreatable retreatable = this.gameObject.GetComponent<Retreatable>();
      waypoint = retreatable.waypoint;
      return;
    }

    target = shipBehaviour.target;

    if (target == null) {
      return;
    }

    if (!initialWaypointSet && waypoint != target.transform.localPosition) {
      waypoint = target.transform.localPosition;
      initialWaypointSet = true;
    }
  }

	void LateUpdate () {
    // マルチプレイ時に数フレームTargetが設定されていない場合がある。
    if (shipBehaviour != null && shipBehaviour.retreating) {
      // Adds the world root's local position so the local waypoint can be compared with the body's
      // world position.
      body.transform.localEulerAngles = this.rotateToAngle(waypoint + SceneSystem.WORLD.transform.localPosition);
    }
    else if (target != null) {
      body.transform.localEulerAngles = this.rotateToAngle(target.transform.localPosition + SceneSystem.WORLD.transform.localPosition);
    }
  }

  Vector3 rotateToAngle(Vector3 targetPosition){
    var relX = body.transform.position.x - targetPosition.x;
    var relZ = body.transform.position.z - targetPosition.z;

    // Converts the body-to-target direction into a y rotation. Example: target straight at +z
    // gives atan2(−d,0) = −90°, +90 = 0°; target at +x gives 180°, then −270, wrapped to 90°.
    var angle = (-1 * (Mathf.Atan2(relZ, relX) * Mathf.Rad2Deg + 90)) % 360;

    float speed = 1;

    while (angle >= 360) {
      angle -= 360;
    }
    while (angle < 0) {
      angle += 360;
    }

    float nowAngle = body.transform.localEulerAngles.y;
    float diffAngle = getShortAngle(body.transform.localEulerAngles.y, angle);
    // Turns the negative way when the forward difference from the current to the target angle
    // exceeds 180°; diffAngle is at most 180.
    float posNeg = (angle - nowAngle + 360) % 360 > 180 ? -1 : 1;

    if ( posNeg == 1 ){
      nowAngle += diffAngle / speed;
    } else {
      nowAngle -= diffAngle / speed;
    }

  
    // nowAngle can fall outside [0,360) so the lerp takes the short way. Example: current 350°,
    // target 10° gives nowAngle 370°, and the lerp runs 350→370.
    return new Vector3(0, Mathf.Lerp(body.transform.localEulerAngles.y, nowAngle, lerpSpeed * Time.deltaTime), 0);
  }

  public float getShortAngle(float a1, float a2) 
  {  
    // Result lies in [0,180]; for example, 350° and 10° give 20°.
    var diff = Mathf.Abs(a1 - a2) % 360;
    if(diff > 180)
    {
      diff = 360 - diff;
    }

    return diff;
 }
}
