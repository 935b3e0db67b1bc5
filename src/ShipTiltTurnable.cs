/*
 * Turns a ship's yaw toward its aim point and tilts it for effect. Update snapshots the world
 * angles and picks the aim point; for rotating ships it eases the yaw toward that point at a
 * varying turn rate. LateUpdate then banks the body child during turns or levels it. Capital ships
 * never rotate here and instead lean their whole transform toward their drift.
 */
using UnityEngine;

public class ShipTiltTurnable : MonoBehaviour {
	private const float MIN_ROT_SPEED = 0.2f;
	private const float MAX_ROT_SPEED = 1f;
	private const float DECELERATION_DISTANCE = 45f;
	private const float DECELERATION_SPEED = 1f;
	private const float MAX_HOVER_TILT = 20f;

	private GameObject bodyMesh;
	private AIShipBehaviour shipBehaviour;

	private float lastY;
	private float currentY;
	private float diff;

	private Vector3 lastEuler = Vector3.zero;
	private Vector3 currentEuler = Vector3.zero;
	private Vector3 target = Vector3.zero;

	private float maxTilt = MAX_HOVER_TILT;
	private float turnRate;

	private Vector3 currentPosition = Vector3.one;
	private Vector3 lastPosition = Vector3.one;

	public bool shouldRotate = true;


    void Start() {
		bodyMesh = transform.FindChild("body").gameObject;
		lastY = currentY = transform.localEulerAngles.y;
		var status = gameObject.GetComponent<Status>();
		// Capitals face the world object once, except player-side ones with isAliment set, and are
		// then kept from rotating.
		if (Status.getIDType(status.id) == Status.ID_TYPE_CAPITAL) {
			if (!(status.alliance == Status.TYPE_PLAYER && status.isAliment)) {
				transform.LookAt(SceneSystem.WORLD.transform);
			}
		}
		if (Status.getIDType(status.id) == Status.ID_TYPE_CAPITAL) {
			this.shouldRotate = false;
		}
		shipBehaviour = gameObject.GetComponent<AIShipBehaviour>();
    }

    void Update() {
		currentEuler = transform.eulerAngles;
		if (shipBehaviour == null) {
			return;
		}

		confirmTarget();

		if (shouldRotate) {
			rotateShip();
		}
    }

    void LateUpdate() {
		tiltShip();
    }

    void confirmTarget() {
		// Capitals aim at their target only while autoTargeting is on, other ships whenever they
		// have one; otherwise the waypoint is used.
		if (shipBehaviour.idType == Status.ID_TYPE_CAPITAL) {
			if (shipBehaviour.autoTargeting && shipBehaviour.target != null) {
				target = shipBehaviour.target.transform.localPosition;
			}
			else {
				target = shipBehaviour.movable.waypoint;
			}
		}
		else {
			if (shipBehaviour.target != null) {
				target = shipBehaviour.target.transform.localPosition;
			}
			else {
				target = shipBehaviour.movable.waypoint;
			}
		}
    }

    void rotateShip() {
		// Turning happens while auto-targeting, or until the ship is within 0.1 units of its
		// waypoint.
		if (shipBehaviour.autoTargeting || Vector3.Distance(shipBehaviour.movable.waypoint, gameObject.transform.localPosition) > 0.1f) {
		
		    var direction = target - transform.localPosition;
		    if (direction.sqrMagnitude > 0.0000001f) {
		        var rot = Quaternion.LookRotation(direction);
		
		        float rotationDifference = transform.rotation.eulerAngles.y - rot.eulerAngles.y;
		        // The yaw gap is wrapped into -180..180: a ship at 350° aiming at 10° gives 340,
		        // then -20.
		        if (180 < rotationDifference) {
		            rotationDifference -= 360;
		        } else if(rotationDifference < -180) {
		            rotationDifference += 360;
		        }
		
		        // Within 45° of the aim, the turn rate drops by 1 per second down to 0.2; farther
		        // away, it eases up toward 1.
		        if (Mathf.Abs(rotationDifference) < DECELERATION_DISTANCE) {
		            turnRate -= DECELERATION_SPEED * Time.deltaTime;
		            if (turnRate < MIN_ROT_SPEED) {
		                turnRate = MIN_ROT_SPEED;
		            }
		        } else {
		            if (turnRate < MAX_ROT_SPEED) {
		                turnRate = Mathf.Lerp(turnRate, MAX_ROT_SPEED, Time.deltaTime);
		            }
		        }
		
		        // Lerp with turnRate × deltaTime covers that fraction of the remaining turn each
		        // frame, so turning slows near the aim.
		        transform.rotation = Quaternion.Lerp(transform.rotation, rot, turnRate * Time.deltaTime);
		    }
		}
    }

    void tiltShip() {
		if (shouldRotate) {

		    currentY = transform.localEulerAngles.y;
		
		    float speed = 1f;
		    diff = Mathf.Abs(currentY - lastY);
		    Vector3 bodyMeshEuler = bodyMesh.transform.localEulerAngles;
		    // A yaw change of over 1° in a frame counts as a turn; the body rolls toward ±20° only
		    // while it is already inside that band.
		    if (diff > 1f) {
		        if (bodyMeshEuler.z < maxTilt || bodyMeshEuler.z > 360f - maxTilt) {
		            // This compares the yaw at the start of this Update with the yaw at the start
		            // of the previous Update.
		            if (currentEuler.y < lastEuler.y) {
		                bodyMesh.transform.localEulerAngles = Vector3.Lerp(bodyMeshEuler, bodyMeshEuler + new Vector3(0f, 0f, maxTilt), Time.deltaTime * speed);
		            } else if (currentEuler.y > lastEuler.y) {
		                bodyMesh.transform.localEulerAngles = Vector3.Lerp(bodyMeshEuler, bodyMeshEuler - new Vector3(0f, 0f, maxTilt), Time.deltaTime * speed);
		            }
		        }
		    } else {
		        normalizeBodyEuler();
		    }
		    lastY = currentY;
		    lastEuler = currentEuler;
		
		    if (transform.eulerAngles.x != 0f || transform.eulerAngles.z != 0) {
		        var euler = new Vector3(0f, transform.localEulerAngles.y, 0f);
		
		        calculateNonRotationalTilt(euler, 10f);
		
		    }
		} else {
			currentPosition = transform.localPosition;
			float distance = Vector3.Distance(lastPosition, currentPosition);
			Vector3 targetEuler = Vector3.zero;
			if (distance >= 0.02f) {
				float x = lastPosition.x - currentPosition.x;
				float z = lastPosition.z - currentPosition.z;
				// The displacement angle, combined with the ship's yaw and wrapped into 0..360,
				// splits the 20° lean between pitch and roll: 90 gives a pure pitch of 20, and 0
				// gives a roll of -20.
				float arctan = Mathf.Atan2(z, x ) *Mathf.Rad2Deg;
				arctan -= 180 - transform.eulerAngles.y;
				while (arctan >= 360f) {
					arctan -= 360f;
				}
				while (arctan < 0f) {
					arctan += 360f;
				}
				float tiltX =  Mathf.Sin(arctan * Mathf.Deg2Rad) * MAX_HOVER_TILT;
				float tiltZ =  Mathf.Cos(arctan * Mathf.Deg2Rad) * MAX_HOVER_TILT;
				targetEuler = new Vector3(tiltX, transform.localEulerAngles.y,-tiltZ);
				
				calculateNonRotationalTilt(targetEuler, 10f);
			}
			else {
				targetEuler = new Vector3(0f, transform.localEulerAngles.y, 0f);
				
				calculateNonRotationalTilt(targetEuler, 10f);
			}
			lastPosition = currentPosition;
			normalizeBodyEuler();
		}

	}

	private void normalizeBodyEuler() {
		if (Mathf.Abs(bodyMesh.transform.localEulerAngles.z) > 180f) {
			// Rolls above 180° ease toward 360 rather than 0, so the interpolation does not swing
			// the long way through 180.
			bodyMesh.transform.localEulerAngles = Vector3.Lerp(bodyMesh.transform.localEulerAngles, new Vector3(0f, 0f, 360f), Time.deltaTime );
		}
		else {		
			bodyMesh.transform.localEulerAngles = Vector3.Lerp(bodyMesh.transform.localEulerAngles, Vector3.zero, Time.deltaTime * 2);
		}
	}

	private void calculateNonRotationalTilt(Vector3 targetEuler, float speed) {
		var currentRotation = transform.rotation;
		// The transform is set to the target angles only to read back that rotation; it is then
		// turned from the saved rotation by at most speed degrees per second.
		transform.localEulerAngles = targetEuler;
		var targetRotation = transform.rotation;
		transform.rotation = Quaternion.RotateTowards (currentRotation, targetRotation, speed * Time.deltaTime);
	}

}
