using UnityEngine;

/// <summary>
/// Shakes the object it is added to by up to strength units, fading out over shakeTime, then puts
/// it back where it was and removes itself.
/// </summary>
public class Shakable : MonoBehaviour {
	public float strength = 0.1f;
	public float shakeTime = 0.5f;

	private float time;
	private Vector3 offset = Vector3.zero;

	void Update() {
		time += Time.deltaTime;
		transform.localPosition -= offset;
		if (time >= shakeTime) {
			offset = Vector3.zero;
			Destroy(this);
			return;
		}
		float power = strength * (1.0f - time / shakeTime);
		offset = new Vector3(Random.Range(-power, power), Random.Range(-power, power), Random.Range(-power, power));
		transform.localPosition += offset;
	}

	void OnDestroy() {
		transform.localPosition -= offset;
	}
}
