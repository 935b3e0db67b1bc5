/*
 * Sets the MeshEditable tint alpha to alphaAnimationCurve evaluated at time / alphaAnimationTime,
 * multiplied by alphaAnimationScale. The clock is reset in Awake and onObjectPooled but not on
 * enable.
 */
using UnityEngine;

public class MeshAlphaAnimationable : MonoBehaviour
{
	private MeshEditable meshEditable;

	private float time;

	public AnimationCurve alphaAnimationCurve;

	public float alphaAnimationTime = 1f;

	public float alphaAnimationScale = 1f;

	private void Awake()
	{
		if (this.meshEditable == null)
		{
			this.meshEditable = base.GetComponent<MeshEditable>();
		}
		this.time = 0f;
	}

	private void onObjectPooled()
	{
		this.time = 0f;
	}

	/// <summary>
	/// The alpha is applied as soon as the object is enabled, so it already has the curve value
	/// before the first Update runs.
	/// </summary>
	private void OnEnable()
	{
		this._updateMesh();
	}

	public void Update()
	{
		this.time += Time.deltaTime;
		this._updateMesh();
	}

	private void _updateMesh()
	{
		if (this.meshEditable != null)
		{
			this.meshEditable.color.a = this.alphaAnimationCurve.Evaluate(this.time / this.alphaAnimationTime) * this.alphaAnimationScale;
		}
	}
}
