using UnityEngine;

/// <summary>
/// Raises CLICK_EVENT with its object when the interface clicks it.
/// </summary>
public class Clickable : MonoBehaviour
{
	public delegate void EventHandler(GameObject e);
	public event EventHandler CLICK_EVENT;

	void OnClick()
	{
		if (CLICK_EVENT != null) {
			CLICK_EVENT(gameObject);
		}
	}
}
