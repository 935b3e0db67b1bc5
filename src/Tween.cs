using UnityEngine;
using System;

//-----------------------------------------------------------------
// Moves one value of its object from a start to an end over a number of frames.
// tween(frames, from, to, ease, property[, destroyOnEnd]): property 9 is the uniform local scale;
// the Easing.Type form turns the local Y angle. Ease 0 is linear, any other eases out.
//-----------------------------------------------------------------
public class Tween : MonoBehaviour {
	public const int PROPERTY_ROTATION_Y = 0;
	public const int PROPERTY_SCALE = 9;

	public event Action COMPLETE_EVENT;
	public bool destroyOnEnd = true;

	private float frames;
	private float frame;
	private float from;
	private float to;
	private int ease;
	private int property;
	private bool running;

	public void tween(float frames, float from, float to, int ease, int property, bool destroyOnEnd)
	{
		this.destroyOnEnd = destroyOnEnd;
		tween(frames, from, to, ease, property);
	}

	public void tween(float frames, float from, float to, Easing.Type type)
	{
		tween(frames, from, to, 0, PROPERTY_ROTATION_Y);
	}

	public void tween(float frames, float from, float to, int ease, int property)
	{
		this.frames = Mathf.Max(1.0f, frames);
		this.from = from;
		this.to = to;
		this.ease = ease;
		this.property = property;
		frame = 0;
		running = true;
		apply(from);
	}

	void Update()
	{
		if (!running) {
			return;
		}
		frame++;
		float t = Mathf.Clamp01(frame / frames);
		if (ease != 0) {
			t = 1.0f - (1.0f - t) * (1.0f - t);
		}
		apply(Mathf.LerpUnclamped(from, to, t));
		if (frame >= frames) {
			running = false;
			if (COMPLETE_EVENT != null) {
				COMPLETE_EVENT();
			}
			if (destroyOnEnd && !running) {
				Destroy(this);
			}
		}
	}

	private void apply(float value)
	{
		if (property == PROPERTY_SCALE) {
			transform.localScale = new Vector3(value, value, value);
		} else {
			Vector3 angles = transform.localEulerAngles;
			transform.localEulerAngles = new Vector3(angles.x, value, angles.z);
		}
	}
}
