/*
 * Swings the child "body" of certain structures to random angles while idle. Start reads the
 * Status id to choose the turret mode, and Update then periodically adds a Tween to the body. In
 * the capital mode, Update instead gives the Movable a new waypoint on a circle each time it
 * reaches the current one.
 */
using UnityEngine;

public class IdleBehaviour : MonoBehaviour {
	public float time;
	public float delay;

	private GameObject turretBody;

	private float waypointAngle;
	private Vector3 waypoint = Vector3.zero;
	private float offset = 60.0f;

	public const int TYPE_NONE = -1;
	public const int TYPE_TURRET = 0;
	public const int TYPE_CAPITAL = 1;

	private int type = TYPE_NONE;


	public bool isAddBuilding;

	//----------------------------------------------------------------------

	void Start()
	{
		// Only the listed ids get turret behaviour; every other id leaves type at TYPE_NONE, so
		// Update does nothing.
		int id = (int)gameObject.GetComponent<Status>().id;

		switch(id) {
		case 7:
		case 8:
		case 9:
		case 24:
		case 25:
		case 26:
			turretBody = gameObject.transform.FindChild("body").gameObject;
			type = TYPE_TURRET;
			break;
		}
	}

	//----------------------------------------------------------------------

	void Update()
	{
		switch(type) {
		case TYPE_TURRET:
			time += Time.deltaTime;
			// The wait is 6 seconds plus delay, and each swing re-rolls delay to 1, 2 or 3, so
			// later swings come every 7 to 9 seconds.
			if (6.0f + delay < time) {
				time = 0.0f;
				updateStructureState();
			}
			break;
		case TYPE_CAPITAL:
			if (GetComponent<Movable>().distanceToPoint <= 0.0f) {
				createNewCapitalWaypoint();
			}
			break;
		}
	}

	//----------------------------------------------------------------------

	void createNewCapitalWaypoint()
	{
		// Steps 12 degrees per reached waypoint on a circle of radius offset; 348 becomes 360 and
		// is kept, and the next step gives 372, which wraps to 12.
		waypointAngle += 12.0f;
		if (360.0f < waypointAngle) {
			waypointAngle = 12.0f;
		}
		float radians = waypointAngle * Mathf.Deg2Rad;
		waypoint = new Vector3(Mathf.Cos(radians) * offset, 0.0f, Mathf.Sin(radians) * offset);
		gameObject.GetComponent<Movable>().waypoint = waypoint;
	}

	//----------------------------------------------------------------------

	void updateStructureState()
	{
		if (type == TYPE_TURRET) {
			// A new swing starts only while the body has no Tween.
			if (turretBody.GetComponent<Tween>() == null) {
				delay = Random.Range (1, 4);
				// Maps the angle into -180..180 (300 becomes -60); the tween gets this signed
				// angle, a random integer in -60..59 and a random integer in 50..99.
				float rotationY = turretBody.transform.localEulerAngles.y % 360.0f;
				if (180.0f < rotationY) {
					rotationY -= 360.0f;
				}
				Tween t = turretBody.AddComponent<Tween>();
				t.tween(Random.Range(50, 100),
				        rotationY, Random.Range(-60, 60),
				        Easing.Type.LINEAR);
			}
		}
	}
}
