using System;
using UnityEngine;

/// <summary>
/// Moves the local position's y along a curve sampled in seconds since enabling; the owner scales
/// the curve through positionY.animationScale.
/// </summary>
public class TransformAnimationable : MonoBehaviour
{
	[Serializable]
	public class Channel
	{
		public AnimationCurve animationCurve;

		public float offset;

		public float animationScale = 1f;
	}

	public TransformAnimationable.Channel positionY = new TransformAnimationable.Channel();

	private float time;

	private void OnEnable()
	{
		this.time = 0f;
	}

	public void Update()
	{
		this.time += Time.deltaTime;
		// A null or empty curve leaves the position to other writers.
		if (this.positionY.animationCurve == null || this.positionY.animationCurve.length == 0)
		{
			return;
		}
		Vector3 position = base.transform.localPosition;
		position.y = this.positionY.offset + this.positionY.animationCurve.Evaluate(this.time) * this.positionY.animationScale;
		base.transform.localPosition = position;
	}
}
