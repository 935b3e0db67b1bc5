using System;
using UnityEngine;

/// <summary>
/// Counts down to an end time and shows what is left. The end time is built when set, otherwise
/// the built date of the Status on the same object. seconds counts up to zero (minus the whole
/// seconds left), timeSpan is the time left and diamondsRequired what finishing it now costs.
/// The time left goes to timeLabel when one is given; a Status-driven timer with no label shows
/// a timer bar over its object unless nonDisplayable. At the end the component removes itself
/// (taking its bar with it) unless destroyOnComplete is cleared, and has the Buildable on its
/// object refresh.
/// </summary>
public class Timable : MonoBehaviour {
	public string built = string.Empty;
	public UILabel timeLabel;
	public bool destroyOnComplete = true;
	public bool nonDisplayable = false;

	public int seconds;
	public TimeSpan timeSpan = TimeSpan.Zero;
	public int diamondsRequired;

	private int duration;
	private UISprite bar;
	private GameObject timerBar;
	private Status status;

	void Update() {
		if (status == null) {
			status = GetComponent<Status>();
		}
		string end = built;
		if (string.IsNullOrEmpty(end)) {
			end = status != null ? status.built : null;
		}
		if (string.IsNullOrEmpty(end)) {
			return;
		}

		TimeSpan left = TimeSystem.parseDateTime(end) - TimeSystem.UtcNow;
		if (left < TimeSpan.Zero) {
			left = TimeSpan.Zero;
		}
		timeSpan = left;
		seconds = -(int)Math.Ceiling(left.TotalSeconds);
		diamondsRequired = DataSystem.calcDiamondCostOfTime((float)left.TotalSeconds);

		if (timeLabel == null && bar == null && !nonDisplayable && status != null && left > TimeSpan.Zero) {
			createTimerBar();
		}
		if (timeLabel != null) {
			timeLabel.text = TimeSystem.timeSpanToTime(left, false);
		}
		if (bar != null && duration > 0) {
			bar.fillAmount = Mathf.Clamp01(1.0f - (float)left.TotalSeconds / duration);
		}

		if (left == TimeSpan.Zero && destroyOnComplete) {
			Destroy(this);
			// A structure's build is over: its Buildable looks for the completion.
			Buildable buildable = GetComponent<Buildable>();
			if (buildable != null) {
				buildable.refresh();
			}
		}
	}

	void OnDestroy() {
		if (timerBar != null) {
			Destroy(timerBar);
		}
	}

	/// <summary>
	/// Times something that has no Status of its own: built is the end time and duration the full
	/// length in seconds, for the bar. Such a timer stays after it ends; its owner removes it.
	/// </summary>
	public void setNonDependant(string built, int duration, UILabel timeLabel, UISprite bar) {
		this.built = built;
		this.duration = duration;
		this.timeLabel = timeLabel;
		this.bar = bar;
		destroyOnComplete = false;
	}

	/// <summary>
	/// The timer bar over a structure being built: its icon shows what is built or that it is upgrading, and its bar fills
	/// over the build time of the level.
	/// </summary>
	private void createTimerBar() {
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (timerBar)", AssetSystem.LoadAssetMode.RESOURCES);
		timerBar = Instantiate(prefab) as GameObject;
		timerBar.transform.parent = UISystem.instance.statusDisplayContainer.transform;
		timerBar.transform.localPosition = Vector3.zero;
		timerBar.transform.localScale = Vector3.one;
		timerBar.GetComponent<WorldObjectTrackable>().target = transform;
		timerBar.GetComponent<WorldObjectTrackable>().offset = new Vector3(0, 3, 0);

		timerBar.transform.FindChild("Sprite (icon)").gameObject.AddComponent<BuildIconChangable>().timableObject = gameObject;
		timeLabel = timerBar.transform.FindChild("Label (time)").GetComponent<UILabel>();
		bar = timerBar.transform.FindChild("Foreground").GetComponent<UISprite>();
		StructureLevel level = StructureMap.getLevel(status.id, status.level);
		duration = level != null ? (int)level.buildTime : 0;
	}
}
