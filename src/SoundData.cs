using UnityEngine;

/// <summary>
/// The sound asset of the asset bundles: the music (SoundList.BGM_*) and effect (SoundList.SE_*)
/// clips by index.
/// </summary>
public class SoundData : ScriptableObject
{
	public AudioClip[] bgm = new AudioClip[0];
	public AudioClip[] se = new AudioClip[0];
}
