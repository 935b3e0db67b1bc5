/*
 * Draws a two-point beam each frame from this object to its Weapon's current target. The
 * LineRenderer is created on demand, and the beam collapses to zero vertices when there is no
 * weapon or target, or on destroy.
 */
using UnityEngine;

public class LazerEffect : MonoBehaviour {

	private LineRenderer line;
	private Weapon weapon;

	public Color startColor = Color.clear;
	public Color endColor = new Color32 (255, 121, 94, 136);

	public float startWidth = 0.2f;
	public float endWidth = 4.0f;
	public Vector3 offset = Vector3.zero;

	//-------------------------------------------------

	void Start()
	{
		weapon = gameObject.GetComponent<Weapon>();
		line = gameObject.GetComponent<LineRenderer>();
	}

	//-------------------------------------------------

	void Update()
	{
		// Without a target the line is hidden by setting zero vertices rather than by removing the
		// renderer.
		if (weapon == null || weapon.target == null) {
			if (line != null) clear();
			return;
		}

		// Material, colours and widths are set only on a renderer added here; an existing
		// LineRenderer keeps its own settings.
		if (gameObject.GetComponent<LineRenderer> () == null) {
			line = gameObject.AddComponent<LineRenderer> ();
			line.material = new Material(Shader.Find("Particles/Additive"));
			line.SetColors(startColor, endColor);
			line.SetWidth(startWidth, endWidth);
			line.useWorldSpace = true;
		}

		if (line != null) {
			line.SetVertexCount(2);
			line.SetPosition(0, gameObject.transform.position);
			// The end point is the target's world position plus offset.
			line.SetPosition(1, weapon.target.transform.position + offset);
		}
	}

	void OnDestroy()
	{
		if (line != null) clear();
	}

	void clear()
	{
		line.SetVertexCount(0);
	}
}
