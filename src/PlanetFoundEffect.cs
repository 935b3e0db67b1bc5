using UnityEngine;

/// <summary>
/// Pops a newly found planet in: it grows from nothing to its own scale in half a second.
/// </summary>
public class PlanetFoundEffect : MonoBehaviour
{
	private const float DURATION = 0.5f;

	private Vector3 scale;
	private float time = 0f;

	void Start()
	{
		scale = transform.localScale;
		transform.localScale = Vector3.zero;
	}

	void Update()
	{
		time += Time.deltaTime;
		transform.localScale = scale * Mathf.Clamp01(time / DURATION);
		if (time >= DURATION) {
			Destroy(this);
		}
	}
}
