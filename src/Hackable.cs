using UnityEngine;

/// <summary>
/// Puts a hacked enemy unit on the hacker's side for as long as the Hacking skill lasts: its
/// alliance is switched to the player's and every sensor is refreshed, both on the switch and on
/// the way back.
/// </summary>
public class Hackable : MonoBehaviour {
	public float duration;

	private Status status;
	private int originalAlliance;

	void Start() {
		Hacking hacking = FindObjectOfType<Hacking>();
		duration = hacking != null ? hacking.duration : 0;
		// A second hack on the same unit only renews the one already running.
		foreach (Hackable other in GetComponents<Hackable>()) {
			if (other != this && other.status != null) {
				other.duration = Mathf.Max(other.duration, duration);
				Destroy(this);
				return;
			}
		}
		status = GetComponent<Status>();
		originalAlliance = (int)status.alliance;
		status.alliance = (SafeInt)0;
		refreshSensors();
	}

	void Update() {
		duration -= Time.deltaTime;
		if (duration <= 0) {
			Destroy(this);
		}
	}

	void OnDestroy() {
		if (status == null) {
			return;
		}
		status.alliance = (SafeInt)originalAlliance;
		refreshSensors();
	}

	private void refreshSensors() {
		foreach (Sensor sensor in Sensor.getAllSensor()) {
			sensor.refreshSensor();
		}
	}
}
