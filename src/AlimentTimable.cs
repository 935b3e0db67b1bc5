/*
 * Shows a countdown above a ship until the Status component's alimentDateTime passes, then hands
 * the ship over to AlimentReturn. Update steps through modes: build the timer UI, wait for the
 * time to pass, then wait for AlimentReturn to be removed. After that it adds the usual ship
 * components, sets isFinish and removes itself. The Status is read in Awake, so it must already be
 * on the object.
 */
using UnityEngine;

/// <summary>
/// 終了時間を最大時間として自動整備する
/// </summary>
[DisallowMultipleComponent]
public class AlimentTimable : MonoBehaviour
{
	Status status;
	/// <summary>
	/// Stage counter for Update: 0 means the UI is not built yet, 1 means counting down, and 2
	/// means waiting for AlimentReturn to finish.
	/// </summary>
	int mode;
	bool isExistUI;
	public bool isFinish;
	GameObject ui;
	UILabel timeLabel;
	UISprite barSprite;

	#region MonoBehaviour event

	void Awake()
	{
		status = GetComponent<Status>();
	}

	void OnDestroy()
	{
		if (isExistUI) {
			destroyUI();
			isExistUI = false;
		}
	}

	void Update()
	{
		switch (mode) {
		case 0:
			createUI();
			isExistUI = true;
			++mode;
			break;
		case 1:
			var now = TimeSystem.UtcNow;
			// The comparison is strict, so the countdown ends on the first frame where now equals
			// or passes alimentDateTime.
			if (now < status.alimentDateTime) {
				break;
			}
			destroyUI();
			isExistUI = false;
			gameObject.AddComponent<AlimentReturn>();
			++mode;
			break;
		case 2:
			// AlimentReturn is polled every frame, and the next steps run only once it has been
			// removed from the object.
			if (GetComponent<AlimentReturn>() != null) {
				break;
			}
			// Each component is added only if it is absent, so none are doubled.
			if (GetComponent<Draggable>() == null) {
				gameObject.AddComponent<Draggable>();
			}
			if (GetComponent<CapitalRepairsSystem>() == null) {
				gameObject.AddComponent<CapitalRepairsSystem>();
			}
			if (GetComponent<StatusDisplayable>() == null) {
				gameObject.AddComponent<StatusDisplayable>();
			}
			if (GetComponent<HealthRecoveryEffect>() == null) {
				gameObject.AddComponent<HealthRecoveryEffect>();
			}
			isFinish = true;
			if (ShipSelectable.instance != null) {
				ShipSelectable.instance.refresh();
			}
			// isExistUI is already false here, so OnDestroy does not try to destroy the UI a
			// second time.
			Destroy(this);
			break;
		}
		// This also runs in the same frame as createUI, so the label is filled in at once.
		if (isExistUI) {
			updateUI();
		}
	}

	#endregion

	void createUI()
	{
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (timerBar)", AssetSystem.LoadAssetMode.RESOURCES);
		ui = Instantiate(prefab) as GameObject;
		ui.transform.parent = UISystem.instance.statusDisplayContainer.transform;
		ui.transform.ResetLocalRTS();
		var trackable = ui.GetComponent<WorldObjectTrackable>();
		trackable.target = transform;
		// The timer floats 3 units above the tracked ship.
		trackable.offset = new Vector3(0, 3, 0);

		var iconSprite = ui.transform.FindChild<UISprite>("Sprite (icon)");
		iconSprite.spriteName = UISystem.iconFromStatusID((int)status.id);

		timeLabel = ui.transform.FindChild<UILabel>("Label (time)");
		barSprite = ui.transform.FindChild<UISprite>("Foreground");
		barSprite.fillAmount = 0;
	}

	void updateUI()
	{
		// タイマー文字列
		var diff = status.alimentDateTime - TimeSystem.UtcNow;
		// The label is recomputed each frame from the current UTC time rather than counted down
		// locally.
		timeLabel.text = TimeSystem.timeSpanToTime(diff, false);
	}

	void destroyUI()
	{
		Destroy(ui);
	}
}
