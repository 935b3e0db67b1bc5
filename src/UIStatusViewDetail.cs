/*
 * Shows a popup with a status row's detail text. The prefab is loaded, parented to anchor at zero
 * offset and filled with text, and its Closer trigger is wired to destroy it. Only one popup
 * exists at a time for each component.
 */
using UnityEngine;

public class UIStatusViewDetail : MonoBehaviour
{
	private const string PREFAB_PATH = "Prefabs/ui/subParts/Panel (statusViewDetail)";
	
	public Transform anchor;

	private GameObject instance;
	public string text = string.Empty;

	public void onClick()
	{
		// Each tap replaces any open popup with a new one.
		createInstance ();
	}

	private void createInstance()
	{
		if (instance != null)
		{
			destroyInstance ();
		}
		instance = GameObject.Instantiate( Resources.Load<GameObject> (PREFAB_PATH)) as GameObject;
		instance.transform.parent = anchor;
		instance.transform.localScale = Vector3.one;
		instance.transform.localPosition = Vector3.zero;
		
		UIEventTrigger close = instance.transform.FindChild<UIEventTrigger>("Closer");
		
		UILabel label = instance.transform.FindChild<UILabel>("Label (text)");
		
		label.text = text;
		
		EventDelegate.Add (close.onClick, destroyInstance);
	}

	private void destroyInstance()
	{
		GameObject.Destroy (instance);
		// Clearing the reference lets the next tap skip the destroy step.
		instance = null;
	}
}
