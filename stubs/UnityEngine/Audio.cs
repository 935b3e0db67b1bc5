// Part of the Unity engine stand-in: audio sources, clips and mixers hold their values and play nothing.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		float startTime;
		bool playing;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public float time;
		public AudioMixerGroup outputAudioMixerGroup;

		// A clip that does not loop stops being played once its length has passed.
		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length / pitch); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time - time / pitch;
		}

		public void Stop()
		{
			playing = false;
			time = 0f;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixer : Object
	{
		readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

		// Like a new mixer asset, it starts with its "Master" group.
		public AudioMixer()
		{
			AudioMixerGroup master = new AudioMixerGroup { audioMixer = this };
			master.name = "Master";
			groups.Add(master);
		}

		// The groups whose names start with subPath; an empty path gives them all.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			return groups.FindAll(g => g.name.StartsWith(subPath, System.StringComparison.Ordinal)).ToArray();
		}
	}
}
