/*
 * Scrolls the named texture's offset on every material of this renderer at uvOffsetSpeed. It wraps
 * the running offset and adds a vertical shift taken from a curve read over normalised time.
 */
using UnityEngine;

public class MaterialUvScrollable : MonoBehaviour
{
	private Renderer meshRenderer;

	private float _time;

	public string textureName = "_MainTex";

	public float vOffsetAnimationTime = 1f;

	public Vector2 uvOffsetSpeed = Vector2.zero;

	public AnimationCurve vOffsetAnimationCurve;

	private Vector2 uvOffset = Vector2.zero;

	/// <summary>
	/// Write-only, so a caller can set the clock that drives the vertical curve.
	/// </summary>
	public float time
	{
		set
		{
			this._time = value;
		}
	}

	private void Awake()
	{
		this.meshRenderer = base.GetComponent<Renderer>();
	}

	private void onObjectPooled()
	{
		this._time = 0f;
	}

	private void Update()
	{
		this._time += Time.deltaTime;
		if (this.meshRenderer != null)
		{
			// Each component is wrapped back toward zero whenever it goes past ±1, for example
			// −1.03 becomes −0.03, so the running offset does not grow without limit.
			this.uvOffset -= this.uvOffsetSpeed * Time.deltaTime;
			if (this.uvOffset.x <= -1f)
			{
				this.uvOffset.x += 1f;
			}
			if (this.uvOffset.y <= -1f)
			{
				this.uvOffset.y += 1f;
			}
			if (1f < this.uvOffset.x)
			{
				this.uvOffset.x -= 1f;
			}
			if (1f < this.uvOffset.y)
			{
				this.uvOffset.y -= 1f;
			}
			Vector2 vector = this.uvOffset;
			if (this.vOffsetAnimationCurve != null)
			{
				// The curve is read at _time / vOffsetAnimationTime, so with 2 it reaches curve
				// time 1 after 2 s. This shift is added after wrapping, so it can take the offset
				// past ±1.
				vector.y += this.vOffsetAnimationCurve.Evaluate(this._time / this.vOffsetAnimationTime);
			}
			for (int i = 0; i < this.meshRenderer.materials.Length; i++)
			{
				this.meshRenderer.materials[i].SetTextureOffset(this.textureName, vector);
			}
		}
	}
}
