// Replaces NGUI (the engine's UI library): UICamera, the UI's input system; the engine stand-in has no touches, so the UI's events are delivered only through Notify.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Sends the event message (OnClick, OnPress, OnHover, ...) to the object's components.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
