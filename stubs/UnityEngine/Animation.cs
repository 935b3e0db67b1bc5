// Part of the Unity engine stand-in: animation components hold their state and move nothing; AnimationCurve evaluates its keys for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
	}

	public class Animation : Behaviour
	{
		// The stand-in loads no animation clips, so there is no state by any name.
		public AnimationState this[string name] { get { return null; } }

		public bool Play()
		{
			return false;
		}

		public void CrossFade(string animation, float fadeLength)
		{
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;

		public float normalizedTime { get; internal set; }

		public bool IsName(string name)
		{
			return this.name == name;
		}
	}

	public class Animator : Behaviour
	{
		// Replaced, never changed in place, since a copy made by Instantiate shares it.
		Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

		public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
		{
			states = new Dictionary<int, AnimatorStateInfo>(states);
			states[Math.Max(layer, 0)] = new AnimatorStateInfo { name = stateName, normalizedTime = normalizedTime };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info;
			states.TryGetValue(layerIndex, out info);
			return info;
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve() { }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set { _keys = new List<Keyframe>(value); _keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}

		public int length { get { return _keys.Count; } }

		// Keys stay in time order; a key at a time already taken is refused with -1.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < _keys.Count && _keys[i].time < key.time) i++;
			if (i < _keys.Count && _keys[i].time == key.time) return -1;
			_keys.Insert(i, key);
			return i;
		}

		// Hermite interpolation between the two keys around time, held at the end keys' values outside them.
		public float Evaluate(float time)
		{
			if (_keys.Count == 0) return 0f;
			if (time <= _keys[0].time) return _keys[0].value;
			Keyframe last = _keys[_keys.Count - 1];
			if (time >= last.time) return last.value;
			int i = 1;
			while (_keys[i].time < time) i++;
			Keyframe k0 = _keys[i - 1], k1 = _keys[i];
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float dt = k1.time - k0.time;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt
				+ (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
		}
	}
}
