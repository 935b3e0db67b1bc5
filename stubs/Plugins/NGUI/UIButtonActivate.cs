// Replaces NGUI (the engine's UI library): UIButtonActivate, with which a prefab's button shows or hides another object of the prefab when clicked.
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
	public GameObject target;
	public bool state = true;

	void OnClick()
	{
		if (target != null) target.SetActive(state);
	}
}
