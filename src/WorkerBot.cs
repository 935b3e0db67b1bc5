/*
 * Drives a bot that alternates between random idle waits and travel along points handed to an
 * added PathFinder, with the point list chosen by mode in Start. In a battle the bot flees once
 * the BattleResultSystem reports player ships. After fleeing, merchant and mining bots are
 * destroyed the next time they are idle, and other modes do a short hop (phaseBikkuri 1, 2, 3)
 * before reaching that state. Worker-mode bots can be switched by setBuildStructure into a
 * building state, where they hover around a target instead of wandering.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorkerBot : MonoBehaviour {
	public const int MODE_WORKER = 0;
	public const int MODE_SENIOR_WORKER = 1;
	public const int MODE_MERCHANT = 2;
	public const int MODE_MINING = 3;

	public const int TYPE_POINT_STRUCTURE = 0;
	public const int TYPE_POINT_PAUL = 1;
	public const int TYPE_POINT_STAR = 2;
	public const int TYPE_POINT_BASE_EDGE_1 = 3;
	public const int TYPE_POINT_BASE_EDGE_2 = 4;
	public const int TYPE_POINT_BEAM = 5;
	public const int TYPE_POINT_EARTH = 6;

	public GameObject workStation;
	public bool idle;
	public float time;
	public bool runAway;
	public bool isBuilding;
	public int mode;
	public GameObject buildigTarget;
	public GameObject body;
	public PathFinder pathFinder;
	private BattleResultSystem battleResultSystem;

	private int phaseBikkuri;
	private float timerBikkuri;
	/// <summary>
	/// Idle wait in seconds before moving again; it is redrawn as an integer from different ranges
	/// depending on the state.
	/// </summary>
	private float wait = 1;
	/// <summary>
	/// Vector3.zero means no working point is chosen yet; setBuildStructure resets it to that
	/// value.
	/// </summary>
	private Vector3 workPotsition = Vector3.zero;

	void Awake () {
		// The int overload of Random.Range excludes the upper bound, so this gives 1, 2 or 3
		// seconds.
		wait = Random.Range(1, 4);
		idle = true;
		body = transform.FindChild("body").gameObject;
	}

	void Start () {
		pathFinder = gameObject.AddComponent<PathFinder>();
		pathFinder.dropPoints = getDropPoints(mode);
		pathFinder.searchPath(true);
		if (SceneSystem.isBattle && !SceneSystem.isTutorial) {
			battleResultSystem = GameObject.Find("Panel (uiElements)").GetComponent<BattleResultSystem>();
		}
	}

	void Update () {
		if (SceneSystem.isBattle && !SceneSystem.isTutorial) {

			if (!runAway){
				// Fallback lookup for when the named panel was not found in Start.
				if (battleResultSystem == null && UISystem.instance != null) {
					battleResultSystem = UISystem.instance.gameObject.GetComponent<BattleResultSystem>();
				}
				if (battleResultSystem != null && battleResultSystem.playerShips.Count > 0) {
					runAway = true;
					pathFinder.runAway();
					// Merchant and mining bots flee at once; other modes stop and start the hop at
					// phase 1.
					if (mode != MODE_MERCHANT && mode != MODE_MINING) {
						pathFinder.speed = 0;
						pathFinder.move = false;
						phaseBikkuri = 1;
					}
				}
			}

		} else if (SceneSystem.isBattle && SceneSystem.isTutorial) {
			runAway = true;
			pathFinder.runAway();
			if (mode != MODE_MERCHANT && mode != MODE_MINING) {
				phaseBikkuri = 3;
			}
		}
		if (!pathFinder.move) {
			idle = true;
		}
		if (idle) {
			time += Time.deltaTime;
			// While building and at the goal, this branch returns early, which skips the move
			// restart, the destroy check and the body animation.
			if (isBuilding && pathFinder.onGoal) {
				// Every 3 to 9 seconds the bot picks a new spot around the target. Between picks
				// it eases toward the current spot and faces 2 units above the target.
				if (time >= wait) {
					time = 0;
					wait = Random.Range(3, 10);
					getWorkingPoint();
				} else {
					if (workPotsition == Vector3.zero) {
						getWorkingPoint();
					}
					transform.localPosition = Vector3.Lerp(transform.localPosition, workPotsition, 3 * Time.deltaTime);
					transform.LookAt(buildigTarget.transform.position + new Vector3 (0, 2, 0));
				}
				return;
			}
			if (time >= wait) {
				pathFinder.move = true;
				idle = false;
				time = 0;
				wait = Random.Range(2, 5);
			}
			// Fleeing bots are destroyed on the first idle frame, either when they are merchants
			// or miners or once the hop has finished (phase 3).
			if (mode == MODE_MERCHANT || mode == MODE_MINING || phaseBikkuri == 3) {
				if(runAway){
					Destroy(gameObject);
				}
			}
		}

		// Merchant and mining bodies sink toward local y 0 at 2 units/s while idle and rise to y 1
		// while moving.
		if (mode == MODE_MERCHANT || mode == MODE_MINING) {
			if (idle) {
				float y = body.transform.localPosition.y - 2 * Time.deltaTime;
				if (y < 0) {
					y = 0;
				}
				body.transform.localPosition = new Vector3(body.transform.localPosition.x, y, body.transform.localPosition.z);
			} else {
				float y = body.transform.localPosition.y + 2 * Time.deltaTime;
				if (y > 1) {
					y = 1;
				}
				body.transform.localPosition = new Vector3(body.transform.localPosition.x, y, body.transform.localPosition.z);
			}
		} else {
			// For other modes the body stays at y 1 and pitches between 0 and 30 degrees at 30
			// degrees/s.
			body.transform.localPosition = new Vector3(body.transform.localPosition.x, 1, body.transform.localPosition.z);
			if (idle) {
				float x = body.transform.localEulerAngles.x - 30 * Time.deltaTime;
				if (x < 0) {
					x = 0;
				}
				body.transform.localEulerAngles = new Vector3(x, body.transform.localEulerAngles.y, body.transform.localEulerAngles.z);
			} else {
				float x = body.transform.localEulerAngles.x + 30 * Time.deltaTime;
				if (x > 30) {
					x = 30;
				}
				body.transform.localEulerAngles = new Vector3(x, body.transform.localEulerAngles.y, body.transform.localEulerAngles.z);
			}
			// The hop rises at 10 units/s for just over 0.2 s, which is about 2 units. It then
			// falls until the timer passes 0.4 s in total, and after that movement resumes at
			// phase 3.
			if (phaseBikkuri == 1) {
				transform.position += new Vector3(0, 10 * Time.deltaTime, 0);
				timerBikkuri += Time.deltaTime;
				if (timerBikkuri > 0.2f) {
					phaseBikkuri = 2;
				}
			}
			else if (phaseBikkuri == 2) {
				transform.position -= new Vector3(0, 10 * Time.deltaTime, 0);
				timerBikkuri += Time.deltaTime;
				if (timerBikkuri > 0.4f) {
					pathFinder.move = true;
					idle = false;
					phaseBikkuri = 3;
				}
			}
		}

	}

	private void getWorkingPoint () {
		// The bearing is measured in the XZ plane from the bot to the target.
		float x = buildigTarget.transform.localPosition.x - gameObject.transform.localPosition.x;
		float z = buildigTarget.transform.localPosition.z - gameObject.transform.localPosition.z;
		float angle = Mathf.Atan2(z, x) * Mathf.Rad2Deg;
		// The jitter is an integer from -30 to 29 degrees, converted to radians.
		float angleR = (angle + Random.Range(-30, 30)) * 3.1415926f / 180;
		// The point stands 0.5 beyond half the collider width, on the bot's side of the target.
		// Example: target at (10,0,0), bot at the origin, size.x 4 and zero jitter give (7.5, y,
		// 0).
		float distance = buildigTarget.GetComponent<BoxCollider>().size.x / 2 + 0.5f;
		// The height is a random integer 1, 2 or 3 in local space.
		workPotsition = new Vector3(buildigTarget.transform.localPosition.x - Mathf.Cos(angleR) * distance, Random.Range(1, 4), buildigTarget.transform.localPosition.z - Mathf.Sin(angleR) * distance);
	}

	/// <summary>
	/// Returns three points for the worker, senior and merchant modes, five for mining, and null
	/// for an unknown mode; Start passes that null on to the PathFinder.
	/// </summary>
	private List<GameObject> getDropPoints(int mode) {
		List<GameObject> dropPoints = new List<GameObject>();
		switch (mode) {
		case MODE_WORKER:
			dropPoints.Add(createTravelPoint(TYPE_POINT_STRUCTURE));
			dropPoints.Add(createTravelPoint(TYPE_POINT_STRUCTURE));
			dropPoints.Add(createTravelPoint(TYPE_POINT_STRUCTURE));
			break;
		case MODE_SENIOR_WORKER:
			dropPoints.Add(createTravelPoint(TYPE_POINT_PAUL));
			dropPoints.Add(createTravelPoint(TYPE_POINT_STRUCTURE));
			dropPoints.Add(createTravelPoint(TYPE_POINT_PAUL));
			break;
		case MODE_MERCHANT:
			dropPoints.Add(createTravelPoint(TYPE_POINT_PAUL));
			dropPoints.Add(createTravelPoint(TYPE_POINT_PAUL));
			dropPoints.Add(createTravelPoint(TYPE_POINT_STAR));
			break;
		case MODE_MINING:
			int baseType = 0;
			// Outside a non-tutorial battle the base area size comes from type 0.
			if (SceneSystem.isBattle && !SceneSystem.isTutorial) {
				baseType = 1;
			}
			// Both gate points share one random bearing, so together they form a vertical pair 2
			// units apart.
			float angle = Random.Range(-180, 180) * 3.1415926f / 180;
			float distance = SceneSystem.DATA.getBaseAreaSize(baseType) / 2 + 3;

			dropPoints.Add(createTravelPoint(TYPE_POINT_PAUL));
			dropPoints.Add(createTravelPoint(TYPE_POINT_BASE_EDGE_1, angle, distance));
			dropPoints.Add(createTravelPoint(TYPE_POINT_BASE_EDGE_2, angle, distance));
			dropPoints.Add(createTravelPoint(TYPE_POINT_BEAM));
			dropPoints.Add(createTravelPoint(TYPE_POINT_EARTH));
			break;
		default:
			Debug.LogWarning("Invalid worker bot mode");
			return null;
		}
		return dropPoints;
	}

	private GameObject createTravelPoint(int type, float angle = 0, float distance = 0) {
		GameObject travelPoint = null;
		switch (type) {
		case TYPE_POINT_STRUCTURE:
			// Reuses an existing structure object rather than creating one. An empty list makes
			// Random.Range(0, 0) return 0, and the lookup throws.
			List<GameObject> structures = workStation.GetComponent<WorkerBotSystem>().structures;
			travelPoint = structures[Random.Range(0, structures.Count)];
			break;
		case TYPE_POINT_PAUL:
			List<GameObject> energyPauls = workStation.GetComponent<WorkerBotSystem>().energyPauls;
			GameObject paul = energyPauls[Random.Range(0, energyPauls.Count)];
			// Every other type creates a new GameObject under the bot's parent.
			travelPoint = new GameObject();
			travelPoint.transform.parent = gameObject.transform.parent;
			travelPoint.transform.localPosition = new Vector3(paul.transform.localPosition.x, 0, paul.transform.localPosition.z);
			travelPoint.name = "GameObject (paul)";
			break;
		case TYPE_POINT_STAR:
			travelPoint = new GameObject();
			travelPoint.transform.parent = gameObject.transform.parent;
			// Cos and sin take separately drawn angles, so x and z each fall independently within
			// ±200.
			travelPoint.transform.localPosition = new Vector3(Mathf.Cos(Random.Range(-180, 180) * 3.1415926f / 180) * 200, 0, Mathf.Sin(Random.Range(-180, 180) * 3.1415926f / 180) * 200);
			travelPoint.name = "GameObject (star)";
			break;
		case TYPE_POINT_BASE_EDGE_1:
			travelPoint = new GameObject();
			travelPoint.transform.parent = gameObject.transform.parent;
			travelPoint.transform.localPosition = new Vector3(Mathf.Cos(angle) * (distance + 10), 1, Mathf.Sin(angle) * (distance + 10));
			travelPoint.name = "GameObject (gate)";
			break;
		case TYPE_POINT_BASE_EDGE_2:
			travelPoint = new GameObject();
			travelPoint.transform.parent = gameObject.transform.parent;
			travelPoint.transform.localPosition = new Vector3(Mathf.Cos(angle) * (distance + 10), -1, Mathf.Sin(angle) * (distance + 10));
			travelPoint.name = "GameObject (gate)";
			break;
		case TYPE_POINT_BEAM:
			travelPoint = new GameObject();
			travelPoint.transform.parent = gameObject.transform.parent;
			travelPoint.transform.localPosition = new Vector3(0, -20, 0);
			travelPoint.name = "GameObject (beam)";
			break;
		case TYPE_POINT_EARTH:
			travelPoint = new GameObject();
			travelPoint.transform.parent = gameObject.transform.parent;
			// The x and z offsets are integers from -5 to 5.
			travelPoint.transform.localPosition = new Vector3(0 + Random.Range(-5, 6), -200, 0 + Random.Range(-5, 6));
			travelPoint.name = "GameObject (earth)";
			break;
		default:
			Debug.LogWarning("Invalid travel point type");
			return null;
		}
		return travelPoint;
	}

	/// <summary>
	/// Has an effect only in worker mode. Starting a build routes the bot between workStation and
	/// the target; stopping rebuilds random points, and setting wait to 0 makes it move on the next
	/// idle frame.
	/// </summary>
	public void setBuildStructure (bool isStart, GameObject target) {
		if (mode == MODE_WORKER) {
			Vector3 position = gameObject.transform.localPosition;
			if (isStart) {
				isBuilding = true;
				buildigTarget = target;
				pathFinder.dropPoints.Clear();
				pathFinder.dropPoints.Add(workStation);
				pathFinder.dropPoints.Add(buildigTarget);
				workPotsition = Vector3.zero;
			} else {
				isBuilding = false;
				buildigTarget = null;
				pathFinder.dropPoints.Clear();
				pathFinder.dropPoints = getDropPoints(mode);
				wait = 0;
			}
			pathFinder.searchPath(true);
			// Keeps the bot where it stood before searchPath(true) ran.
			gameObject.transform.localPosition = position;
		}
	}

}
