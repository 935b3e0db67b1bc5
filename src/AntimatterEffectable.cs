using UnityEngine;

/// <summary>
/// Flies one antimatter pickup from a destroyed enemy structure's place on screen to the antimatter
/// gauge, then adds the destruction bonus to it and removes itself. Added to the interface root,
/// with worldPosition set before its Start.
/// </summary>
public class AntimatterEffectable : MonoBehaviour {
	public const float FLIGHT_TIME = 0.8f;

	public Vector3 worldPosition;

	private GameObject pickup;
	private Vector3 from;
	private float time;

	void Start() {
		// Without a gauge on screen there is nothing to fly to and no bonus to give.
		if (UIAntimatterGage.instance == null) {
			Destroy(this);
			return;
		}
		Camera uiCamera = GetComponent<Camera>();
		from = uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPosition));
		from.z = UIAntimatterGage.instance.transform.position.z;
		pickup = new GameObject("GameObject (antimatter)");
		pickup.transform.parent = transform;
		pickup.transform.position = from;
	}

	void Update() {
		if (pickup == null || UIAntimatterGage.instance == null) {
			Destroy(this);
			return;
		}
		time += Time.deltaTime;
		float t = Mathf.SmoothStep(0.0f, 1.0f, time / FLIGHT_TIME);
		pickup.transform.position = Vector3.Lerp(from, UIAntimatterGage.instance.transform.position, t);
		if (time >= FLIGHT_TIME) {
			UIAntimatterGage.addMatter(UIAntimatterGage.DESTRUCTION_BONUS);
			Destroy(this);
		}
	}

	void OnDestroy() {
		if (pickup != null) {
			Destroy(pickup);
		}
	}
}
