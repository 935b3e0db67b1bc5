// Replaces NGUI (the engine's UI library): UICamera, the UI's input system; the engine stand-in has no touches, so the UI's events are delivered only through Notify.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Sends the event message (OnClick, OnPress, OnHover, ...) to the object's components. A click on a world object (one
	// with a collider that no UICamera draws) is a tap that the engine's input sees as well.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (funcName == "OnClick" && go.GetComponent<Collider>() != null && go.GetComponentInParent<UICamera>() == null) Input.Tap(go.GetComponent<Collider>());
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
