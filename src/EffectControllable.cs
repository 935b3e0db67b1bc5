/*
 * Does per-frame work for an effect object: it can turn the transform toward a target object or
 * point, and it keeps selected particle systems pinned to world height 0. playParticles and
 * stopParticles start or halt every configured particle system together.
 */
using System;
using UnityEngine;

public class EffectControllable : MonoBehaviour
{
	/// <summary>
	/// One configured emitter. forceGround pins its world y to 0 every Update, and clearOnStop
	/// removes its live particles when it is stopped.
	/// </summary>
	[Serializable]
	public class Particles
	{
		public ParticleSystem particleSystem;

		public bool forceGround;

		public bool clearOnStop = true;
	}

	public float lifeTime;

	public EffectControllable.Particles[] particles;

	public float bulletSpeed;

	[HideInInspector]
	public bool transformLookAtTargetEnable;

	/// <summary>
	/// When this object is set, its position replaces transformLookAtTargetPosition each frame. If
	/// it is null, the last stored position is kept as the target.
	/// </summary>
	[HideInInspector]
	public GameObject transformLookAtTargetObject;

	/// <summary>
	/// Stored in SceneSystem's local space and converted to world space before LookAt.
	/// </summary>
	[HideInInspector]
	public Vector3 transformLookAtTargetPosition = Vector3.zero;

	public void Update()
	{
		if (this.transformLookAtTargetEnable)
		{
			if (this.transformLookAtTargetObject != null)
			{
				this.transformLookAtTargetPosition = SceneSystem.worldToLocalPosition(this.transformLookAtTargetObject.transform.position);
			}
			base.transform.LookAt(SceneSystem.localToWorldPosition(this.transformLookAtTargetPosition));
		}
		if (this.particles != null)
		{
			for (int i = 0; i < this.particles.Length; i++)
			{
				EffectControllable.Particles particles = this.particles[i];
				if (particles.forceGround)
				{
					Vector3 position = particles.particleSystem.transform.position;
					position.y = 0f;
					particles.particleSystem.transform.position = position;
				}
			}
		}
	}

	public void playParticles()
	{
		if (this.particles != null)
		{
			for (int i = 0; i < this.particles.Length; i++)
			{
				EffectControllable.Particles particles = this.particles[i];
				// Only systems marked playOnAwake are restarted, and entries with no system are
				// skipped.
				if (particles.particleSystem && particles.particleSystem.playOnAwake)
				{
					particles.particleSystem.Play();
				}
			}
		}
	}

	public void stopParticles()
	{
		if (this.particles != null)
		{
			for (int i = 0; i < this.particles.Length; i++)
			{
				EffectControllable.Particles particles = this.particles[i];
				if (particles.particleSystem)
				{
					// Clearing before Stop removes particles at once. Without it, particles
					// already emitted would live out their lifetime after the stop.
					if (particles.clearOnStop)
					{
						particles.particleSystem.Clear();
					}
					particles.particleSystem.Stop();
				}
			}
		}
	}
}
