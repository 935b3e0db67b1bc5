/*
 * Drives the battle countdown label. Update finds the time widgets on the UI panel and shows them
 * once addTimer has been called. After that it writes the negated BattleSystem time left into the
 * label each frame. When that negated value reaches zero or more, didEnd is set, which tells
 * BattleSystem to end its count, and BattleResultSystem.timeUp is called once.
 */
using UnityEngine;

public class UIBattleTimable : MonoBehaviour {

	public bool _didEnd;
	public bool didEnd {
		get {
			return _didEnd;
		}
		// Every assignment of true calls endTimeCount, even if didEnd was already true.
		set {
			_didEnd = value;
			if (didEnd) {
				SceneSystem.WORLD.GetComponent<BattleSystem> ().endTimeCount();
			}
		}
	}
	public bool didAdd;
	public float time = 0;

	public UILabel titleLabel;
	public UILabel timeLabel;
	public UISprite baseSprite;

	private UISystem uiSystem;
	private bool display;
	public bool isActive = true;

	void Update(){
		// Widgets are looked up again each frame while waiting for them in the battle phase, or
		// once the timer is shown and not ended. In every other case the first second only
		// accumulates time.
		if ( ((SceneSystem.PHASE == (int)BasicDefine.Phase.BATTLE && timeLabel == null) || didAdd) && !didEnd ) {
			findAndSetDefaultDisplay ();
		} else {
			if (time < 1) {
				time += Time.deltaTime;
				return;
			}
		}

		if ( !isActive ) {
			return;
		}

		if (display && !didAdd) {
			beginTimer();
		}

		if ( !didAdd ) {
			return;
		}

		// Negated value: a time left of 90 gives timeleft -90, which truncating division splits
		// into -1 minute and -30 seconds. The end check fires once it reaches 0.
		int timeleft = (-SceneSystem.WORLD.GetComponent<BattleSystem>().getTimeLeftInt());
		int minutes = timeleft / 60;
		int seconds = timeleft - minutes * 60;

		System.TimeSpan tm = new System.TimeSpan(0,minutes,seconds);
		timeLabel.text = TimeSystem.timeSpanToTime(tm);

		if ( timeleft >= 0 && !didEnd ) {
			didEnd = true;

            BattleResultSystem br = GameObject.Find("Panel (uiElements)").GetComponent<BattleResultSystem>();

			br.timeUp();             
		}	
	}

	public void addTimer() {
		display = true;
	}

	private void beginTimer() {
		findAndSetDefaultDisplay ();
		
		if ( timeLabel != null ) {

			timeLabel.gameObject.SetActive(true);
			titleLabel.gameObject.SetActive(true);
			baseSprite.gameObject.SetActive (true);
			didAdd = true;
		}
	}

	private void findAndSetDefaultDisplay() {
		if ( uiSystem == null ) {
			uiSystem = GameObject.Find("Panel (uiElements)").GetComponent<UISystem>();
		}
		
		timeLabel = uiSystem.panelBattleTime.transform.FindChild("Label (time)").gameObject.GetComponent<UILabel>();
		titleLabel = uiSystem.panelBattleTime.transform.FindChild("Label (title)").gameObject.GetComponent<UILabel>();
		baseSprite = uiSystem.panelBattleTime.transform.FindChild<UISprite> ("Sprite (base)");

		// Outside the skirmish phase the widgets start hidden until beginTimer activates them.
		if ( SceneSystem.PHASE != (int)BasicDefine.Phase.SKIRMISH ) {
			timeLabel.gameObject.SetActive(false);
			titleLabel.gameObject.SetActive(false);
			baseSprite.gameObject.SetActive(false);
		}
	}
}
