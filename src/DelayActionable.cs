using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action a given number of times, one every interval seconds, on this object's clock;
/// several runs may overlap.
/// </summary>
public class DelayActionable : MonoBehaviour {

	public void excuteAction(Action action, float interval, int count) {
		StartCoroutine(repeat(action, interval, count));
	}

	private IEnumerator repeat(Action action, float interval, int count) {
		for (int i = 0; i < count; i++) {
			yield return new WaitForSeconds(interval);
			action();
		}
	}
}
