/*
 * Makes a sprite on the interface at a world transform's screen spot and moves it toward an
 * interface target, destroying the icon on arrival or when the target is gone.
 */
using UnityEngine;

/// <summary>
/// An icon that flies from a world object to a place on the interface (experience, TA points),
/// then removes itself.
/// </summary>
public class CollectEffectable : MonoBehaviour
{
	/// <summary>
	/// Interface units per second: at 2, an icon one unit from its target arrives after half a
	/// second.
	/// </summary>
	const float SPEED = 2.0f;

	public Transform target;

	public static CollectEffectable create(string spriteName, Transform from, Transform target)
	{
		GameObject ui = GameObject.Find("UI");
		GameObject icon = new GameObject("Sprite (collect)");
		icon.transform.parent = ui.transform;
		icon.layer = ui.layer;
		icon.AddComponent<UISprite>().spriteName = spriteName;
		icon.transform.position = toInterface(ui, from.position);
		CollectEffectable effect = icon.AddComponent<CollectEffectable>();
		effect.target = target;
		return effect;
	}

	static Vector3 toInterface(GameObject ui, Vector3 worldPosition)
	{
		Camera uiCamera = ui.GetComponentInChildren<Camera>();
		if (Camera.main == null || uiCamera == null) {
			// Without either camera, the icon starts at the UI root's own position.
			return ui.transform.position;
		}
		Vector3 screen = Camera.main.WorldToScreenPoint(worldPosition);
		// Depth zero puts the point on the UI camera's plane, not at the world object's distance.
		screen.z = 0;
		return uiCamera.ScreenToWorldPoint(screen);
	}

	void Update()
	{
		if (target == null) {
			Destroy(gameObject);
			return;
		}
		transform.position = Vector3.MoveTowards(transform.position, target.position, SPEED * Time.deltaTime);
		// MoveTowards never overshoots, so the icon reaches this threshold and ends its flight.
		if (Vector3.Distance(transform.position, target.position) < 0.01f) {
			Destroy(gameObject);
		}
	}
}
