using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class SoundSystem : MonoBehaviour
{
	/// <summary>
	/// Tracks one PlayOneShot call so the per-clip playing count can be lowered once the clip's
	/// length has elapsed.
	/// </summary>
	private class SEPlayingData
	{
		public float length;
		public float currentRateTime;
		public bool isFinished;
		/// <summary>
		/// Keys into playingSECounts; -1 only until playSEInternal sets it.
		/// </summary>
		public int seID = -1;

	}

	//1つの音声の同時発生数の上限
	private const int MAX_SE_PLAYING_COUNT = 5;

	SoundData data;

	int _phase;
	int _scene;
	int currentPath = -1; // [BGM] currently requested track
	float currentVolume; // [BGM] current volume
	float targetVolume; // [BGM] volume being faded to

	float storedVolume; // [BGM] target state
	int storedPath = -1; // [BGM] target state
	bool storedLoop = true; // [BGM] if sound will loop
	float storedTime = 0.0f; // [BGM] target state

	bool readyNext = false; // [BGM] if next sound is ready
	bool didPlayBattleStart; // [BGM] If the BGM state already played the start sound of battle

	private bool playingBGM = true; // [BGM] whether music is currently playing
	bool allowSE = false; // [SE] If SE sound will play
	/// <summary>
	/// Counts seconds since the last scene or phase change; SE stays blocked until it reaches 1.
	/// </summary>
	float seBuffer = 0; // [SE] SE play once seBuffer >= 1

	bool seSetting = false; // [Settings] If the user enabled SE in the settings
	AudioSource bgmAudioSource;  //[BGM] Music Audio Source
	AudioSource seAudioSource;   //[SE] Audio Source

	/// <summary>
	/// Holds one entry per index in se, created in setSoundData or Awake; playSEInternal reads it
	/// by index, so an index outside the se array throws.
	/// </summary>
	Dictionary<int, int> playingSECounts = new Dictionary<int, int>();
	HashSet<SEPlayingData> playingSETimes = new HashSet<SEPlayingData>();

	[SerializeField] private AudioMixer seMixer; //SE
	private AudioClip[] bgm { get { return data.bgm; } }
	private AudioClip[] se { get { return data.se; } }

	private void createAudioSource()
	{
		AudioMixerGroup bgmOutput = null;
		// Passing an empty path returns every group; the loop keeps only the last one, and both
		// sources are routed to it.
		AudioMixerGroup[] groups = seMixer.FindMatchingGroups(string.Empty);
		foreach(AudioMixerGroup group in groups)
		{
			Debug.Log("group:" + group.name);
			bgmOutput = group;
		}

		//Resets NGUI Sound to make sure doesnt require audio listener
		NGUITools.PlaySound((AudioClip) null);

		//Creates BGM audio source
		if(bgmAudioSource == null)
		{
			bgmAudioSource = this.gameObject.AddComponent<AudioSource> ();
			bgmAudioSource.outputAudioMixerGroup = bgmOutput;
		}

		//Creates SE audio source
		if(seAudioSource == null)
		{
			seAudioSource = this.gameObject.AddComponent<AudioSource> ();
			seAudioSource.outputAudioMixerGroup = bgmOutput;
		}
	}

	//--------------------------------------------------
	// Sets the data of the sound in the system
	//--------------------------------------------------
	public void setSoundData (SoundData data_)
	{
		this.data = data_;

		playingSECounts.Clear();
		for (int i = 0;i < se.Length;i++)
		{
			playingSECounts.Add(i, 0);
		}
	
		createAudioSource ();
	}
		
	// Use this for initialization
	void Awake ()
	{
		// Runs only when data was assigned before Awake; otherwise setSoundData must be called to
		// create the audio sources.
		if (this.data != null)
		{
			playingSECounts.Clear();
			for (int i = 0;i < se.Length;i++)
			{
				playingSECounts.Add(i, 0);
			}

			createAudioSource ();
		}

		// Last instance awakened wins; the static playSE calls do nothing until this is set.
		instance = this;
	}

	void OnDestroy () {
		instance = null;
	}

	private void updateBGM ()
	{
		// Scene 4 starts track 4 and re-arms the battle-start SE; the listed battle scenes stop
		// music and play SE 3 once until scene 4 is entered again.
		if (scene == 4) {//
			playBGM (4, 1.0f, true, 0.0f);
			didPlayBattleStart = false;
		}
		else if (scene == 5 || scene == 7 || scene == 10 || scene == 11)
		{
			stopBGM ();

			if (!didPlayBattleStart)
			{
				// The scene setter sets seBuffer to 0 right before this call, so allowSE is
				// usually false and playSEInternal drops this sound.
				playSE(3, 1);
				didPlayBattleStart = true;
			}
		}
	}

	//--------------------------------------------------
	//Update - Check for prelim events each Frame for Fade
	// Keeps track of sound state while it transitions from one play to the next
	//--------------------------------------------------
	void Update ()
	{
		// Setup [Setting] : SE or BGM are On
		seSetting = LocalSaveData.settingsSE != "Off";
		string music = LocalSaveData.settingsMusic;

		// Setup SE delay time - Do not play SE in any trigger states for one second
		// This is used to prevent playing SE in build states where the player could
		// be left with unexpcted sounds at the start of the app
		float dt = Time.deltaTime;
		if (seBuffer < 1f)
		{
			allowSE = false;
			seBuffer += dt;
			if (seBuffer >= 1f)
			{
				allowSE = true;
			}
		}

		// BGM Sound if prelim state is ready (for BGM)
		if (this.readyNext == true)
		{
			// The new clip is swapped in only after the fade-out reaches 0, which in turn only
			// runs while music is "On".
			if (currentVolume <= 0)
			{
				this.readyNext = false;
				targetVolume = this.storedVolume;
				AudioClip clip = bgm [storedPath];
				bgmAudioSource.volume = currentVolume;
				bgmAudioSource.clip = clip;
				bgmAudioSource.loop = this.storedLoop;
				bgmAudioSource.time = this.storedTime;
				bgmAudioSource.Play ();
			}

		}
		// When setting of BGM is On, fade the BGM in or out
		if (currentVolume != targetVolume && music == "On")
		{
			//Linear interpolate on BGM volume
			if (currentVolume < targetVolume)
			{
				// The step is per frame, not per second: from 0 to 1.0 takes 40 frames, about 0.67
				// s at 60 fps.
				currentVolume += 1f * 0.025f;
				if (currentVolume > targetVolume)
					currentVolume = targetVolume;

			}
			else
			{
				currentVolume -= 1f * 0.025f;
				if (currentVolume < targetVolume)
					currentVolume = targetVolume;
			}
			bgmAudioSource.volume = currentVolume;
		}

		// When BGM setting is current Off but the Audio hadn't process yet, stop the BGM 
		if (music == "On" && !playingBGM)
		{
			playingBGM = true;

			continueBGM ();
		}
		else if (music == "Off" && playingBGM)
		{
			playingBGM = false;
			stopBGM ();
		}


		//Decrease the playing count when the SE played time reached the length
		foreach(SEPlayingData pData in playingSETimes)
		{
			pData.currentRateTime += dt;
			if(pData.length < pData.currentRateTime)
			{
				pData.isFinished = true;

				playingSECounts[pData.seID] -= 1;
			}
		}

		playingSETimes.RemoveWhere((SEPlayingData a) => { return a.isFinished; });
	}

	//--------------------------------------------------
	//Play BGM - fades the current music out and the new one in
	//--------------------------------------------------
	public void playBGM (int path, float volume = 1.0f, bool loop = true, float time = 0.0f)
	{
		// Requesting the track already current does nothing, even if it was stopped by the battle
		// scenes or the music setting.
		if (path == this.currentPath)
		{
			Debug.Log ("Return");
			return;
		}

		this.currentPath = path;

		this.storedVolume = volume;
		// Fades to zero first; Update then starts the stored clip and raises volume toward
		// storedVolume.
		this.targetVolume = 0f;
		this.readyNext = true;
		this.storedPath = path;
		this.storedLoop = loop;
		this.storedTime = time;
	}

	public void playBGMWithoutFade(int path)
	{
		
		AudioClip clip = bgm [path];

		if(LocalSaveData.settingsMusic == "On"){
			bgmAudioSource.volume = 1;
		}else{
			bgmAudioSource.volume = 0;
		}

		bgmAudioSource.clip = clip;
		// Uses the loop flag and start time from the last playBGM request, not defaults.
		bgmAudioSource.loop = this.storedLoop;
		bgmAudioSource.time = this.storedTime;
		bgmAudioSource.Play ();
	}

	/// <summary>
	/// Stops music.
	/// </summary>
	public void stopBGM ()
	{
		if (bgmAudioSource != null)
		{
			bgmAudioSource.Stop ();
		}
	}

	/// <summary>
	/// Continue play the music.
	/// </summary>
	public void continueBGM ()
	{
		bgmAudioSource.Play ();
	}

	/// <summary>
	/// Plays the SE audio.
	/// </summary>
	/// <param name="index">Index.</param>
	private void playSEInternal (int index)
	{
		playSE (index, 1);
	}

	private void playSEInternal (int index, float volume)
	{
		if(!seSetting)
		{
			return;
		}

		if(!allowSE)
		{
			return;
		}

		// Drops the request once five copies of this clip are counted as playing.
		if(MAX_SE_PLAYING_COUNT <= playingSECounts[index])
		{
			return;
		}

		AudioClip clip = se [index];
		seAudioSource.PlayOneShot (clip, volume);

		//Add playing sound
		SEPlayingData pData = new SEPlayingData();
		pData.seID = index;
		pData.length = clip.length;
		pData.isFinished = false;

		playingSETimes.Add(pData);
		playingSECounts[pData.seID] += 1;
	}

	/// <summary>
	/// Plays a clip loop - used for multiple upgrade sounds.
	/// </summary>
	/// <returns>The clip loop.</returns>
	/// <param name="index">Index.</param>
	public AudioSource playLoopClip (int index)
	{
		if(!seSetting)
		{
			return null;
		}

		if(!allowSE)
		{
			return null;
		}

		AudioClip clip = se [index];
		// Each call adds a new AudioSource component; the caller must pass it to stopLoopClip to
		// remove it. Returns null while SE are disabled or still blocked.
		AudioSource source = gameObject.AddComponent<AudioSource> ();
		source.clip = clip;
		source.loop = true;
		source.Play ();
		return source;
	}

	/// <summary>
	/// Stops a clip loop - used for multiple upgrade sounds.
	/// </summary>
	/// <param name="aSource">The looping audio source.</param>
	public void stopLoopClip (AudioSource aSource)
	{
		Destroy (aSource);
	}

	/// <summary>
	/// Play se with the specified index.
	/// </summary>
	/// <param name="index">Index.</param>
	public static void playSE (int index)
	{
		if(instance == null)
		{
			return;
		}
		instance.playSEInternal (index, 1);
	}

	public static void playSE (int index, float volume)
	{
		if(instance == null)
		{
			return;
		}
		instance.playSEInternal (index, volume);
	}

	private static SoundSystem instance;


	public int phase 
	{
		get {
			return this._phase;
		}
		set {
			// Any phase change re-blocks SE for one second.
			seBuffer = 0;
			this._phase = value;
			updateBGM ();
		}
	}

	public int scene 
	{
		get {
			return this._scene;
		}
		set {
			seBuffer = 0;
			this._scene = value;
			updateBGM ();
		}
	}
	}
