/*
 * Returns the ground-plane point (y is 0) at an angle in radians and a distance from a center.
 */
using UnityEngine;

public class ObstaclePlaceSystem : MonoBehaviour
{
	
	private Vector3 getPositionWithAngleAndDistance(Vector3 center, float angle, float distance)
	{
		return new Vector3(center.x + Mathf.Cos(angle) * distance, 0.0f, center.z + Mathf.Sin(angle) * distance);
	}

}
