using UnityEngine;

/// <summary>
/// Drags its object along the allowed axes with the pointer. Vertically the object moves up from
/// where it started by at most maxScrollY.
/// </summary>
public class Scrollable : MonoBehaviour
{
	public bool allowX = true;
	public bool allowY = true;
	public float maxScrollY = 0f;

	private Vector3 origin;
	private Vector3 lastPointer;
	private bool dragging = false;

	void Start()
	{
		origin = transform.localPosition;
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0)) {
			dragging = true;
			lastPointer = Input.mousePosition;
		}
		if (Input.GetMouseButtonUp(0)) {
			dragging = false;
		}
		if (!dragging) {
			return;
		}
		Vector3 delta = Input.mousePosition - lastPointer;
		lastPointer = Input.mousePosition;
		Vector3 position = transform.localPosition;
		if (allowX) {
			position.x += delta.x;
		}
		if (allowY) {
			position.y = Mathf.Clamp(position.y + delta.y, origin.y, origin.y + maxScrollY);
		}
		transform.localPosition = position;
	}
}
