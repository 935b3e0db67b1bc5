// Part of the Unity engine stand-in: a particle system holds its settings and playing state and simulates nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public float startSize = 1f;

		public bool isPlaying { get; private set; }

		// Like the engine's, these act on the child systems too unless told otherwise.
		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren)) system.isPlaying = true;
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren)) system.isPlaying = false;
		}

		public void Clear(bool withChildren = true)
		{
		}

		public void Emit(int count)
		{
		}
	}
}
