using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Walks a worker bot from one drop point to the next over the base grid: one-unit cells inside
/// the base circle, with the cells under structures closed except for the ones the leg starts or
/// ends at. Each leg is found by A* (eight directions, no cutting past closed corners) when the bot
/// sets off; a point off the grid is reached from the nearest open cell. A leg ends with move
/// false; after the last drop point the next leg goes back to the first. onGoal is true while the
/// bot stands at the last drop point. speed is the current speed, which builds up to MAX_SPEED.
/// </summary>
public class PathFinder : MonoBehaviour {
	public const float MAX_SPEED = 3.0f;
	public const float ACCELERATION = 3.0f;

	/// <summary>
	/// How far past the base edge a fleeing bot heads.
	/// </summary>
	public const float RUN_AWAY_MARGIN = 20.0f;

	public List<GameObject> dropPoints = new List<GameObject>();
	public bool move = false;
	public bool onGoal = false;
	public float speed = 0.0f;

	private int targetIndex = 0;
	private List<Vector3> path = null;
	private int pathIndex = 0;
	private GameObject runAwayPoint;

	void OnDestroy() {
		if (runAwayPoint != null) {
			Destroy(runAwayPoint);
		}
	}

	void Update() {
		if (!move || dropPoints == null || dropPoints.Count == 0) {
			return;
		}
		if (path == null) {
			path = findPath(transform.localPosition, dropPoints[targetIndex]);
			pathIndex = 0;
			onGoal = false;
		}

		speed = Mathf.MoveTowards(speed, MAX_SPEED, ACCELERATION * Time.deltaTime);
		float step = speed * Time.deltaTime;
		while (pathIndex < path.Count) {
			Vector3 next = path[pathIndex];
			next.y = transform.localPosition.y;
			Vector3 d = next - transform.localPosition;
			if (d.magnitude > step) {
				transform.localPosition += d.normalized * step;
				transform.localRotation = Quaternion.LookRotation(d);
				return;
			}
			transform.localPosition = next;
			step -= d.magnitude;
			pathIndex++;
		}

		// Leg done: stop here and aim at the next drop point.
		move = false;
		onGoal = targetIndex == dropPoints.Count - 1;
		targetIndex = (targetIndex + 1) % dropPoints.Count;
		path = null;
	}

	/// <summary>
	/// Starts the route over. With reset the bot is put on the first drop point and heads for the
	/// second; otherwise it heads for the first. The path itself is found when the bot sets off.
	/// </summary>
	public void searchPath(bool reset) {
		path = null;
		onGoal = false;
		targetIndex = 0;
		if (reset && dropPoints != null && dropPoints.Count > 0) {
			Vector3 start = dropPoints[0].transform.localPosition;
			transform.localPosition = new Vector3(start.x, transform.localPosition.y, start.z);
			targetIndex = 1 % dropPoints.Count;
		}
	}

	/// <summary>
	/// Leaves the base: the only drop point left is one straight out from the centre past the base
	/// edge, and the bot sets off for it at once.
	/// </summary>
	public void runAway() {
		Vector3 direction = transform.localPosition;
		direction.y = 0;
		if (direction.sqrMagnitude < 0.0001f) {
			direction = Vector3.back;
		}
		if (runAwayPoint == null) {
			runAwayPoint = new GameObject("GameObject (runAway)");
			runAwayPoint.transform.parent = transform.parent;
		}
		runAwayPoint.transform.localPosition = direction.normalized * (getGridSize() / 2.0f + RUN_AWAY_MARGIN);
		dropPoints = new List<GameObject>();
		dropPoints.Add(runAwayPoint);
		targetIndex = 0;
		path = null;
		move = true;
	}

	private int getGridSize() {
		// The enemy's base in a battle or a visit; the own base elsewhere, also in the frames after home that a scene
		// with no enemy (the titan assault map) starts in.
		return SceneSystem.DATA.getBaseAreaSize(SceneSystem.isBattle || SceneSystem.isVisit ? 1 : 0);
	}

	/// <summary>
	/// Cell centres from the bot to the goal, ending on the goal's own position.
	/// </summary>
	private List<Vector3> findPath(Vector3 from, GameObject goal) {
		int size = getGridSize();
		float r = size / 2.0f;
		Vector3 to = goal.transform.localPosition;
		List<Vector3> result = new List<Vector3>();
		if (size < 1) {
			result.Add(to);
			return result;
		}

		bool[] open = new bool[size * size];
		for (int i = 0; i < size; i++) {
			for (int j = 0; j < size; j++) {
				open[i * size + j] = new Vector2(-r + i + 0.5f, -r + j + 0.5f).magnitude <= r;
			}
		}
		foreach (GameObject structure in GameObject.FindGameObjectsWithTag("Structures")) {
			Vector3 p = structure.transform.localPosition;
			// The structures the leg starts or ends at stay open, so the bot can reach them.
			if (structure == goal || (new Vector2(p.x - from.x, p.z - from.z)).magnitude < 0.5f) {
				continue;
			}
			float reach = Draggable.getGridSize(structure) / 2.0f;
			for (int i = 0; i < size; i++) {
				for (int j = 0; j < size; j++) {
					if (Mathf.Abs(-r + i + 0.5f - p.x) < reach && Mathf.Abs(-r + j + 0.5f - p.z) < reach) {
						open[i * size + j] = false;
					}
				}
			}
		}

		int start = nearestOpenCell(from, open, size);
		int end = nearestOpenCell(to, open, size);
		if (start >= 0 && end >= 0) {
			List<int> cells = aStar(start, end, open, size);
			for (int k = 0; k < cells.Count; k++) {
				result.Add(new Vector3(-r + cells[k] / size + 0.5f, 0.0f, -r + cells[k] % size + 0.5f));
			}
		}
		result.Add(to);
		return result;
	}

	private int nearestOpenCell(Vector3 point, bool[] open, int size) {
		float r = size / 2.0f;
		int best = -1;
		float bestDistance = float.MaxValue;
		for (int c = 0; c < open.Length; c++) {
			if (!open[c]) {
				continue;
			}
			float distance = new Vector2(-r + c / size + 0.5f - point.x, -r + c % size + 0.5f - point.z).sqrMagnitude;
			if (distance < bestDistance) {
				bestDistance = distance;
				best = c;
			}
		}
		return best;
	}

	/// <summary>
	/// Cells from start to end inclusive; only the start when the end cannot be reached.
	/// </summary>
	private List<int> aStar(int start, int end, bool[] open, int size) {
		float[] cost = new float[open.Length];
		int[] previous = new int[open.Length];
		bool[] closed = new bool[open.Length];
		for (int c = 0; c < cost.Length; c++) {
			cost[c] = float.MaxValue;
			previous[c] = -1;
		}
		cost[start] = 0;
		List<int> frontier = new List<int>();
		frontier.Add(start);
		while (frontier.Count > 0) {
			int bestIndex = 0;
			for (int k = 1; k < frontier.Count; k++) {
				if (cost[frontier[k]] + estimate(frontier[k], end, size) < cost[frontier[bestIndex]] + estimate(frontier[bestIndex], end, size)) {
					bestIndex = k;
				}
			}
			int current = frontier[bestIndex];
			frontier.RemoveAt(bestIndex);
			if (current == end) {
				break;
			}
			closed[current] = true;
			int ci = current / size;
			int cj = current % size;
			for (int di = -1; di <= 1; di++) {
				for (int dj = -1; dj <= 1; dj++) {
					int ni = ci + di;
					int nj = cj + dj;
					if ((di == 0 && dj == 0) || ni < 0 || nj < 0 || ni >= size || nj >= size) {
						continue;
					}
					int next = ni * size + nj;
					// A diagonal step needs both side cells open.
					if (!open[next] || closed[next] || (di != 0 && dj != 0 && (!open[ci * size + nj] || !open[ni * size + cj]))) {
						continue;
					}
					float nextCost = cost[current] + (di != 0 && dj != 0 ? 1.4142135f : 1.0f);
					if (nextCost < cost[next]) {
						if (cost[next] == float.MaxValue) {
							frontier.Add(next);
						}
						cost[next] = nextCost;
						previous[next] = current;
					}
				}
			}
		}

		List<int> cells = new List<int>();
		if (previous[end] == -1 && end != start) {
			cells.Add(start);
			return cells;
		}
		for (int c = end; c != -1; c = previous[c]) {
			cells.Insert(0, c);
		}
		return cells;
	}

	private float estimate(int cell, int end, int size) {
		return new Vector2(cell / size - end / size, cell % size - end % size).magnitude;
	}
}
