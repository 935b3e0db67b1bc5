using UnityEngine;

/// <summary>
/// A capital ship leaving its dock on an aliment: it speeds off ahead for FLIGHT_TIME seconds,
/// disappears, is put back on its dock unseen, and an AlimentTimable takes over to count down to
/// its return. Removes itself when done.
/// </summary>
public class AlimentSortie : MonoBehaviour {
	public const float FLIGHT_TIME = 2.0f;
	public const float FLIGHT_DISTANCE = 60.0f;

	private Vector3 dock;
	private Vector3 away;
	private float time;

	void Start() {
		dock = transform.localPosition;
		away = dock + transform.localRotation * Vector3.forward * FLIGHT_DISTANCE;
	}

	void Update() {
		time += Time.deltaTime;
		float t = Mathf.Clamp01(time / FLIGHT_TIME);
		// Starts slow and speeds up.
		transform.localPosition = Vector3.Lerp(dock, away, t * t);
		if (t < 1.0f) {
			return;
		}
		StructureMeshControl meshControl = GetComponent<StructureMeshControl>();
		if (meshControl != null) {
			meshControl.setRendererEnabled(false);
		}
		transform.localPosition = dock;
		if (GetComponent<AlimentTimable>() == null) {
			gameObject.AddComponent<AlimentTimable>();
		}
		Destroy(this);
	}
}
