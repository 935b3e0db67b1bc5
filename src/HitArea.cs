using UnityEngine;

/// <summary>
/// The box around a target's centre that a hit effect is placed in at random.
/// </summary>
public class HitArea
{
	static readonly Vector3 SIZE = new Vector3(2f, 1f, 2f);

	Vector3 center;

	public void setDefault(Vector3 position)
	{
		center = position;
	}

	public Vector3 getRandomPosition()
	{
		return center + new Vector3(Random.Range(-0.5f, 0.5f) * SIZE.x, Random.Range(-0.5f, 0.5f) * SIZE.y, Random.Range(-0.5f, 0.5f) * SIZE.z);
	}
}
