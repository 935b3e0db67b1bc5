using UnityEngine;

/// <summary>
/// Bounces its object up and down over where it started, as the guide arrows do.
/// </summary>
public class Bouncable : MonoBehaviour
{
	private const float HEIGHT = 20f;
	private const float SPEED = 6f;

	private Vector3 origin;
	private float time = 0f;

	void Start()
	{
		origin = transform.localPosition;
	}

	void Update()
	{
		time += Time.deltaTime;
		transform.localPosition = origin + Vector3.up * (HEIGHT * Mathf.Abs(Mathf.Sin(time * SPEED)));
	}
}
