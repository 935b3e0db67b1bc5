using UnityEngine;

/// <summary>
/// The first tutorial's progress. It stays on the scene object across scene changes and saves each
/// new phase under "PHASE_RESUME", from which the tutorial home scene resumes while _PHASE is -2.
/// </summary>
public class TutorialSystem : MonoBehaviour
{
	public const int PHASE_NOT_STARTED = -2;

	public static int _PHASE = PHASE_NOT_STARTED;
	public static int resumePhase = 0;
	/// <summary>
	/// Set from settings to play the tutorial again from its first phase.
	/// </summary>
	public static bool replay = false;

	void Start()
	{
		if (replay || _PHASE < 0) {
			_PHASE = 0;
			replay = false;
		}
	}

	public static void incrementPhase()
	{
		_PHASE++;
		EncryptedPlayerPrefs.SetInt("PHASE_RESUME", _PHASE);
		EncryptedPlayerPrefs.Save();
	}

	public static void reset()
	{
		_PHASE = PHASE_NOT_STARTED;
		resumePhase = 0;
		replay = false;
	}
}
