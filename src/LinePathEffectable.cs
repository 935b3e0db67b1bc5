/*
 * Draws a two-point LineRenderer from this object to a trailing tail point. The tail stays where
 * it started until tailMoveDelayTime has passed, then chases the head at the fastest speed the
 * head has shown. The head end is opaque while the object moves and fades over fadeoutTimeInStop
 * once it stops, and the tail end is always fully transparent.
 */
using UnityEngine;

public class LinePathEffectable : MonoBehaviour
{
	public const float EPSILON = 0.01f;

	public Color color = Color.white;

	public float tailMoveDelayTime = 1f;

	public float fadeoutTimeInStop = 0.2f;

	private float time;

	private Vector3 prevPosition = Vector3.zero;

	private float tailSpeed;

	private float alpha = 1f;

	private Vector3 tailLocalPosition = Vector3.zero;

	/// <summary>
	/// Set on enable and start, so the next Update moves both the previous position and the tail to
	/// the current position. time is not reset here, so the tail delay applies only from the first
	/// start.
	/// </summary>
	private bool ditry;

	private void OnEnable()
	{
		this.ditry = true;
	}

	private void Start()
	{
		this.ditry = true;
	}

	private void Update()
	{
		if (this.ditry)
		{
			this.ditry = false;
			this.prevPosition = SceneSystem.worldToLocalPosition(base.transform.position);
			this.tailLocalPosition = SceneSystem.worldToLocalPosition(base.transform.position);
		}
		LineRenderer component = base.GetComponent<LineRenderer>();
		this.time += Time.deltaTime;
		float num = Vector3.Distance(SceneSystem.localToWorldPosition(this.prevPosition), base.transform.position);
		if (0.01f < num)
		{
			this.tailSpeed = Mathf.Max(this.tailSpeed, num / Time.deltaTime);
			this.alpha = 1f;
		}
		else
		{
			// Alpha drops by 1/fadeoutTimeInStop per second. With 0.2, the line is invisible after
			// 0.2 s of standing still.
			this.alpha -= 1f / this.fadeoutTimeInStop * Time.deltaTime;
		}
		this.alpha = Mathf.Clamp(this.alpha, 0f, 1f);
		if (this.tailMoveDelayTime <= this.time)
		{
			Vector3 vector = SceneSystem.localToWorldPosition(this.tailLocalPosition);
			Vector3 vector2 = base.transform.position - vector;
			// The tail moves only when a full step would not overshoot the head. Once it is within
			// one step, it stays where it is.
			if (this.tailSpeed * Time.deltaTime < vector2.magnitude)
			{
				vector += vector2.normalized * this.tailSpeed * Time.deltaTime;
				this.tailLocalPosition = SceneSystem.worldToLocalPosition(vector);
			}
		}
		Color startColor = this.color;
		Color endColor = this.color;
		startColor.a *= this.alpha;
		// The tail end alpha is always zero, so the line fades out toward the tail.
		endColor.a *= 0f;
		component.SetColors(startColor, endColor);
		component.SetVertexCount(2);
		component.SetPosition(0, base.transform.position);
		component.SetPosition(1, SceneSystem.localToWorldPosition(this.tailLocalPosition));
		this.prevPosition = SceneSystem.worldToLocalPosition(base.transform.position);
	}
}
