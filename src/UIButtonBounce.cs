/*
 * Gives a button a press-and-click bounce. Start adds a Tween and a UIEventTrigger and wires
 * press, click and release to handlers. Press doubles the collider and starts a tween with 0.8.
 * Click runs a two-step sequence tracked by phase. Release restores the collider and, unless a
 * click happened within the last second, tweens with 1.0.
 */
using UnityEngine;
using System.Collections;

public class UIButtonBounce : MonoBehaviour {

	private const int PHASE_NONE = 0;
	private const int PHASE_CLICK_IN = 1;
	private const int PHASE_CLICK_OUT = 2;

	public bool _isEnabled = true;
	/// <summary>
	/// Disabling snaps the scale back to one.
	/// </summary>
	public bool isEnabled {
		set {
			_isEnabled = value;
			if (!isEnabled) {
				transform.localScale = Vector3.one;
			}
		}
		get {
			return _isEnabled;
		}
	}
	private Vector3 colliderSize = Vector3.zero;
	private bool didClick;
	private Tween scaleTween;
	private int phase = 0;
	private BoxCollider collider;

	void Start () {
		scaleTween = gameObject.AddComponent<Tween>();
		scaleTween.destroyOnEnd = false;
		UIEventTrigger eventTrigger = gameObject.AddComponent<UIEventTrigger>();
		scaleTween.COMPLETE_EVENT += tweenCompleteHandler;
		EventDelegate.Set(eventTrigger.onPress, onPressHandler);
		EventDelegate.Set(eventTrigger.onClick, onClickHandler);
		EventDelegate.Set(eventTrigger.onRelease, onReleaseHandler);
		collider = gameObject.GetComponent<BoxCollider>();
		this.colliderSize = collider.size;
	}

	void OnDestroy() {
		if(scaleTween == null) {
			return;
		}
		scaleTween.COMPLETE_EVENT -= tweenCompleteHandler;
	}

	void onPressHandler() {
		if (isEnabled) {
			collider.size = colliderSize * 2;
			scaleTween.tween(2, transform.localScale.x, 0.8f, 0, 9);
		}
	}

	void onClickHandler() {
		if (isEnabled) {
			didClick = true;
			phase = PHASE_CLICK_IN;
			scaleTween.tween(4, transform.localScale.x, 1.2f, 6, 9);
			StartCoroutine("resetDidClick");
		}
	}

	void onReleaseHandler() {
		if (isEnabled) {
			collider.size = colliderSize;
			// didClick, cleared one second after a click, stops release from starting a tween over
			// the click sequence.
			if (!didClick) {
				scaleTween.tween(2, transform.localScale.x, 1.0f, 0, 9);
			}
		}
	}

	private IEnumerator resetDidClick() {
		yield return new WaitForSeconds(1.0f);
		didClick = false;
	}

	/// <summary>
	/// Chains the click sequence: after the first tween it starts one with 1.0 and moves to
	/// PHASE_CLICK_OUT, and on the next completion it returns to PHASE_NONE.
	/// </summary>
	void tweenCompleteHandler() {
		if (phase == PHASE_CLICK_IN) {
			phase = PHASE_CLICK_OUT;
			scaleTween.tween(5, transform.localScale.x, 1.0f, 0, 9);
		} else if (phase == PHASE_CLICK_OUT) {
			phase = PHASE_NONE;
		}
	}
}
