using UnityEngine;

/// <summary>
/// The new player's first tutorial. It stays on the scene object across scene changes and saves each
/// new phase under "PHASE_RESUME", from which the tutorial home scene resumes while _PHASE is -2.
/// Each phase shows its text (TUTORIAL_PHASE_n) with the lesson parts of Prefabs/tutorial and waits
/// for what it asks: a talk (Panel (character)) for its tap (or its time, as CharacterActionable
/// runs), the arrow (Panel (bouncingArrow)) on the
/// shop button for its click, on the shop's first row for ShopList.tutorialAction, the hand
/// (Panel (hand)) on the build decision for a tap on its tick; the battle's phases are
/// TutorialBattleSystem's. Phases 0-13 play on the first base of Other/text/tutorialData, 14-22 on the
/// second and the rest on the third (SceneSystem.addSceneTutorialHome), so the tutorial home is loaded
/// again as the base changes. At the end the tutorial is saved as done on the server and the player
/// signs in again, which brings his own lists back, to his home.
/// </summary>
public class TutorialSystem : MonoBehaviour
{
	public const int PHASE_NOT_STARTED = -2;
	public const string DONE_KEY = "tutorial_first";

	const int TALK = 0;
	const int OPEN_SHOP = 1;
	const int BUY = 2;
	const int BUILD = 3;
	public const int LAUNCH = 4;
	public const int FIGHT = 5;

	// What each phase asks for, and what it points at.
	public static readonly int[] KIND = {
		TALK, TALK, TALK, TALK, TALK, OPEN_SHOP, BUY, BUILD, TALK, TALK, TALK, TALK, TALK, TALK,
		TALK, TALK, TALK, TALK, TALK, TALK, TALK, TALK, TALK,
		TALK, TALK, TALK, LAUNCH, FIGHT, TALK };
	public static readonly string[] TARGET = {
		null, "GameObject (0)[0]", "GameObject (0)[0]", "Panel (resourceUI)", null, "Button (shop)", "ShopItem_1", "Panel (buildDecision)", "GameObject (8)[0]", null, null, null, null, null,
		"GameObject (2)[0]", "GameObject (3)[0]", null, null, null, null, null, null, null,
		"GameObject (6)[0]", "GameObject (100)[0]", null, "GameObject (0)[1]", "GameObject (0)[1]", null };
	public static int PHASE_END { get { return KIND.Length; } }

	public static int _PHASE = PHASE_NOT_STARTED;
	public static int resumePhase = 0;

	private static bool replay_ = false;
	/// <summary>
	/// Set from settings to play the tutorial again from its first phase; it stays set while it plays.
	/// </summary>
	public static bool replay {
		get { return replay_; }
		set {
			replay_ = value;
			// A start that went home has no tutorial on the scene object to start it.
			if (value && SceneSystem.WORLD.GetComponent<TutorialSystem>() == null) {
				SceneSystem.WORLD.AddComponent<TutorialSystem>();
			}
		}
	}

	private LayoutSystem layout;
	private int loadedBase;
	private int shownPhase = -1;
	private GameObject character;
	private GameObject message;
	private GameObject pointer;
	private int saveSeq = -1;

	void Update()
	{
		if (!SceneSystem.isTutorial) {
			if (replay && SceneSystem.SCENE == SceneSystem.SCENE_HOME) {
				_PHASE = 0;
				SceneSystem.PHASE = SceneSystem.PHASE_TUTORIAL;
				SceneSystem.SCENE = SceneSystem.SCENE_TUTORIAL_HOME;
			}
			return;
		}
		// Waits till the scene is in and its base is laid out.
		if (GetComponent<SceneSystem>().currentScene != SceneSystem.SCENE || GetComponent<SceneTransition>().isPlaying
			|| LayoutSystem.instance == null || !LayoutSystem.instance.isCreatedLayout) {
			return;
		}
		if (_PHASE < 0) {
			_PHASE = 0;
		}
		if (layout != LayoutSystem.instance) {
			layout = LayoutSystem.instance;
			// A start in the middle of the turret's placing or of the battle begins it again.
			while (SceneSystem.SCENE == SceneSystem.SCENE_TUTORIAL_HOME && _PHASE < PHASE_END && (KIND[_PHASE] == BUY || KIND[_PHASE] == BUILD || KIND[_PHASE] == FIGHT)) {
				_PHASE--;
			}
			loadedBase = baseOf(_PHASE);
			shownPhase = -1;
		}
		if (_PHASE >= PHASE_END) {
			finish();
			return;
		}
		if (SceneSystem.SCENE == SceneSystem.SCENE_TUTORIAL_HOME) {
			if (KIND[_PHASE] == LAUNCH || KIND[_PHASE] == FIGHT) {
				clear();
				TutorialBattleSystem.BATTLE = 0;
				SceneSystem.SCENE = SceneSystem.SCENE_TUTORIAL_BATTLE;
				return;
			}
			if (baseOf(_PHASE) != loadedBase) {
				clear();
				loadedBase = baseOf(_PHASE);
				SceneSystem.FORCE_FLAG = true;
				return;
			}
		}
		if (shownPhase != _PHASE) {
			show();
		}
		if (KIND[_PHASE] == TALK && character == null) {
			incrementPhase();
		} else if (KIND[_PHASE] == BUILD && Input.GetMouseButtonUp(0) && !Inputs.didMove && Inputs.hits != null) {
			foreach (RaycastHit hit in Inputs.hits) {
				if (hit.collider != null && hit.collider.name == "Sprite (yes)") {
					build();
					break;
				}
			}
		}
	}

	/// <summary>
	/// The tick of the tutorial turret's build decision: the turret stays where it is.
	/// </summary>
	public void build()
	{
		Destroy(GameObject.Find("Panel (buildDecision)"));
		incrementPhase();
	}

	void openShop()
	{
		EventDelegate.Remove(UISystem.instance.buttonShop.GetComponent<UIButton>().onClick, openShop);
		UISystem.instance.panelShopList.GetComponent<ShopList>().openShop(ShopList.CATEGORY_MILITARY, true);
		incrementPhase();
	}

	void show()
	{
		clear();
		shownPhase = _PHASE;
		int kind = KIND[_PHASE];
		if (kind == LAUNCH || kind == FIGHT) {
			return;
		}
		string text = Localizable.parse("TUTORIAL_PHASE_" + _PHASE);
		GameObject target = TARGET[_PHASE] == null ? null : GameObject.Find(TARGET[_PHASE]);
		if (kind == TALK) {
			character = CharacterActionable.addCharacterMessagesWithDelay(text).gameObject;
		} else {
			message = addMessage(text);
		}
		if (target != null) {
			pointer = point(kind == BUILD ? "Panel (hand)" : "Panel (bouncingArrow)", target);
		}
		if (kind == OPEN_SHOP) {
			EventDelegate.Add(UISystem.instance.buttonShop.GetComponent<UIButton>().onClick, openShop);
		}
	}

	void clear()
	{
		Destroy(character);
		Destroy(message);
		Destroy(pointer);
		if (UISystem.instance != null && UISystem.instance.buttonShop != null) {
			EventDelegate.Remove(UISystem.instance.buttonShop.GetComponent<UIButton>().onClick, openShop);
		}
	}

	/// <summary>
	/// Saved as done (a replay is already), then signed in again once the server has it.
	/// </summary>
	void finish()
	{
		if (saveSeq < 0) {
			clear();
			saveSeq = replay ? 0 : SceneSystem.DATA.saveTutorial(DONE_KEY);
		}
		if (WebSocketSystem.isSent(saveSeq)) {
			saveSeq = -1;
			replay = false;
			SceneSystem.PHASE = SceneSystem.PHASE_NONE;
			SceneSystem.SCENE = SceneSystem.SCENE_INITIAL;
		}
	}

	static int baseOf(int phase)
	{
		return phase > 22 ? 2 : phase > 13 ? 1 : 0;
	}

	/// <summary>
	/// The phase's text over the interface.
	/// </summary>
	public static GameObject addMessage(string text)
	{
		GameObject panel = (GameObject)Instantiate(Resources.Load("Prefabs/tutorial/Panel (message)"));
		panel.transform.parent = SceneSystem.UI.transform;
		panel.transform.localPosition = Vector3.zero;
		panel.transform.localScale = Vector3.one;
		panel.name = "Panel (message)";
		panel.GetComponentInChildren<UILabel>().text = text;
		return panel;
	}

	/// <summary>
	/// The arrow or the hand (prefab) over a part of the interface, or over an object of the base,
	/// followed on screen.
	/// </summary>
	public static GameObject point(string prefab, GameObject target)
	{
		GameObject panel = (GameObject)Instantiate(Resources.Load("Prefabs/tutorial/" + prefab));
		if (target.transform.root == SceneSystem.UI.transform) {
			panel.transform.parent = target.transform;
			panel.transform.localPosition = new Vector3(0, 80, 0);
		} else {
			panel.transform.parent = UISystem.instance.transform;
			WorldObjectTrackable track = panel.AddComponent<WorldObjectTrackable>();
			track.target = target.transform;
			track.offset = new Vector3(0, 5, 0);
		}
		panel.transform.localScale = Vector3.one;
		panel.name = prefab;
		panel.transform.GetChild(0).gameObject.AddComponent<Bouncable>();
		return panel;
	}

	public static void incrementPhase()
	{
		_PHASE++;
		EncryptedPlayerPrefs.SetInt("PHASE_RESUME", _PHASE);
		EncryptedPlayerPrefs.Save();
	}

	/// <summary>
	/// At sign-in: a player who left the tutorial after one of its phases and has not finished it; one
	/// who left before any goes home.
	/// </summary>
	public static bool isUnfinished()
	{
		return EncryptedPlayerPrefs.GetInt("PHASE_RESUME", PHASE_NOT_STARTED) > PHASE_NOT_STARTED
			&& SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["tutorial"][DONE_KEY] == null;
	}

	public static void reset()
	{
		_PHASE = PHASE_NOT_STARTED;
		resumePhase = 0;
		replay = false;
	}
}
