/*
 * Drives MeshEditable.scale one axis at a time: offset plus the axis curve at the current time,
 * multiplied by scale. An axis whose curve is null or has no keys keeps whatever value it has. The
 * clock restarts from zero on the first Update after each enable.
 */
using UnityEngine;

public class MeshScaleAnimationable : MonoBehaviour
{
	private float time;

	public AnimationCurve xAnimationCurve;

	public AnimationCurve yAnimationCurve;

	public AnimationCurve zAnimationCurve;

	public Vector3 offset = Vector3.zero;

	public Vector3 scale = Vector3.one;

	private bool dirty;

	/// <summary>
	/// Looked up in Start. If it is missing, Update still advances the clock but changes nothing.
	/// </summary>
	private MeshEditable meshEditable;

	private void OnEnable()
	{
		this.dirty = true;
	}

	private void Start()
	{
		this.meshEditable = base.GetComponent<MeshEditable>();
		this.dirty = true;
	}

	public void Update()
	{
		// Set by OnEnable and Start, so the curves play from the beginning each time the object is
		// enabled.
		if (this.dirty)
		{
			this.dirty = false;
			this.time = 0f;
		}
		this.time += Time.deltaTime;
		if (this.meshEditable == null)
		{
			return;
		}
		if (this.xAnimationCurve != null && 0 < this.xAnimationCurve.length)
		{
			this.meshEditable.scale.x = this.offset.x + this.xAnimationCurve.Evaluate(this.time) * this.scale.x;
		}
		if (this.yAnimationCurve != null && 0 < this.yAnimationCurve.length)
		{
			this.meshEditable.scale.y = this.offset.y + this.yAnimationCurve.Evaluate(this.time) * this.scale.y;
		}
		if (this.zAnimationCurve != null && 0 < this.zAnimationCurve.length)
		{
			this.meshEditable.scale.z = this.offset.z + this.zAnimationCurve.Evaluate(this.time) * this.scale.z;
		}
	}
}
