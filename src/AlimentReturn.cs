using UnityEngine;

/// <summary>
/// A capital ship coming back from an aliment: it shows again FLIGHT_DISTANCE behind its dock and
/// slows into it over FLIGHT_TIME seconds. Removes itself on arrival, which AlimentTimable waits
/// for.
/// </summary>
public class AlimentReturn : MonoBehaviour {
	public const float FLIGHT_TIME = 2.0f;
	public const float FLIGHT_DISTANCE = 60.0f;

	private Vector3 dock;
	private Vector3 away;
	private float time;

	void Start() {
		dock = transform.localPosition;
		away = dock - transform.localRotation * Vector3.forward * FLIGHT_DISTANCE;
		transform.localPosition = away;
		StructureMeshControl meshControl = GetComponent<StructureMeshControl>();
		if (meshControl != null) {
			meshControl.setRendererEnabled(true);
		}
	}

	void Update() {
		time += Time.deltaTime;
		float t = Mathf.Clamp01(time / FLIGHT_TIME);
		// Fast at first, easing into the dock.
		transform.localPosition = Vector3.Lerp(away, dock, 1.0f - (1.0f - t) * (1.0f - t));
		if (t >= 1.0f) {
			Destroy(this);
		}
	}
}
