/*
 * Pushes a blocking-UI entry on enable and pops it on disable.
 */
using UnityEngine;

public class UIBlocking : MonoBehaviour {
	void OnEnable() {
		UISystem.pushBlockingUI();
	}
	
	void OnDisable() {	
		UISystem.popBlockingUI();
	}	
}
