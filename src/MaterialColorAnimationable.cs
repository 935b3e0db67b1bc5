/*
 * Animates one colour property on this renderer's material by linear interpolation between timed
 * keys. The colour holds at the first and last keys outside their range, and resetTime restarts
 * the clock.
 */
using System;
using UnityEngine;

public class MaterialColorAnimationable : MonoBehaviour
{
	[Serializable]
	public class Key
	{
		public float time;

		public Color color = Color.white;
	}

	public string propertyName;

	/// <summary>
	/// Keys must be in ascending time order, because the search below stops at the first key whose
	/// time is not earlier than the clock.
	/// </summary>
	public MaterialColorAnimationable.Key[] keys;

	private Material material;

	private float time;

	public void resetTime()
	{
		this.time = 0f;
	}

	private void Awake()
	{
		Renderer component = base.GetComponent<Renderer>();
		if (component != null)
		{
			// Renderer.material gives this object its own material instance, so other objects that
			// share the material are not changed.
			this.material = component.material;
		}
	}

	public void Update()
	{
		this.time += Time.deltaTime;
		Color color = Color.white;
		// With no keys the material is not touched, but the clock still advances.
		if (this.keys.Length == 0)
		{
			return;
		}
		if (this.time <= this.keys[0].time)
		{
			color = this.keys[0].color;
		}
		else if (this.keys[this.keys.Length - 1].time <= this.time)
		{
			color = this.keys[this.keys.Length - 1].color;
		}
		else
		{
			// Here the clock lies strictly between the first and last key times, so the search
			// ends with num ≥ 1. With keys at 0, 1 and 3 s and a clock of 2 s, num is 2 and t =
			// (2−1)/(3−1) = 0.5.
			int num = 0;
			for (int i = 1; i < this.keys.Length; i++)
			{
				if (this.time <= this.keys[i].time)
				{
					num = i;
					break;
				}
			}
			float time = this.keys[num - 1].time;
			float t = (this.time - time) / (this.keys[num].time - time);
			color = Color.Lerp(this.keys[num - 1].color, this.keys[num].color, t);
		}
		this.material.SetColor(this.propertyName, color);
	}
}
