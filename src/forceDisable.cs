/*
 * Deactivates its game object whenever the object becomes enabled.
 */
using UnityEngine;

public class ForceDisable : MonoBehaviour {

	void OnEnable ()
	{
		gameObject.SetActive(false);
	}
}
