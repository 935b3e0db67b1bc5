using UnityEngine;

/// <summary>
/// Moves a newly placed structure to the free spot nearest to a start point: whole grid positions
/// are tried ring by ring outward until one does not overlap (see Draggable.isOverlapping). If the
/// base has no room, the structure stays where it is. Removes itself when done.
/// </summary>
public class PlaceInEmptySpaceable : MonoBehaviour {

	public void startSearch(Vector3 start) {
		int x0 = Mathf.RoundToInt(start.x);
		int z0 = Mathf.RoundToInt(start.z);
		float y = transform.localPosition.y;
		int maxRing = SceneSystem.DATA.getBaseAreaSize(SceneSystem.isHome && !SceneSystem.isVisit ? 0 : 1);
		for (int ring = 0; ring <= maxRing; ring++) {
			Vector3 best = Vector3.zero;
			float bestDistance = float.MaxValue;
			for (int dx = -ring; dx <= ring; dx++) {
				for (int dz = -ring; dz <= ring; dz++) {
					// Only the square ring at this step; inner positions were tried before.
					if (Mathf.Abs(dx) != ring && Mathf.Abs(dz) != ring) {
						continue;
					}
					Vector3 candidate = new Vector3(x0 + dx, y, z0 + dz);
					float distance = new Vector2(dx, dz).sqrMagnitude;
					if (distance < bestDistance && !Draggable.isOverlapping(gameObject, candidate)) {
						best = candidate;
						bestDistance = distance;
					}
				}
			}
			if (bestDistance < float.MaxValue) {
				transform.localPosition = best;
				break;
			}
		}
		Destroy(this);
	}
}
