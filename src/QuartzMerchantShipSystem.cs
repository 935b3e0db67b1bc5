/*
 * Runs a per-frame state machine that spawns a merchant ship in the world while the element
 * system's buy flag is set and animates it in and out with an added MonthlyRobotMovable. While the
 * ship is waiting for touches, a panel tracks it, and the panel's button or a tap on the ship
 * opens the merchant window. Awake registers the static instance and, unless the player type is
 * "npc" or "titanArea", asks the data system to evaluate the flag. States run INIT to READY or
 * TOUCH_WAIT, then READY, APPEAR, TOUCH_WAIT, DISAPPEAR and back to READY.
 */
using UnityEngine;

public class QuartzMerchantShipSystem : MonoBehaviour {
	public enum RobotState{
		INIT,
		READY,
		APPEAR,
		TOUCH_WAIT,
		DISAPPEAR,
	}
	/// <summary>
	/// Records the state before the last real change, because assigning the current value again
	/// leaves both fields untouched.
	/// </summary>
	public RobotState prevRobotState;
	private RobotState _robotState;
	public RobotState robotState{
		set{
			if(_robotState != value){
				prevRobotState = _robotState;
				_robotState = value;
			}
		}
		get{
			return _robotState;
		}
	}

	public GameObject robot;
	public MonthlyRobotMovable robotMovable;
	/// <summary>
	/// Frames INIT waits before the first flag check; with 1, the first Update decrements it to 0
	/// and the second decides.
	/// </summary>
	public int robotInitDelay = 1;

	public bool isExsitUI;
	private GameObject ui;
	public static QuartzMerchantShipSystem instance = null;
	void Awake(){
		instance = this;
		var type = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["type"].ToString();
		if(type == "npc" || type == "titanArea") return;
		SceneSystem.DATA.canBuyQuartz();
	}
	void OnDestroy(){
		if (instance == this) {
			instance = null;
		}
	}

    private bool canBuyQuartzFlag
    {
        get { return SceneSystem.DATA.elementSystem.canBuyQuartzFlag; }
    }

	void Update(){ 
		// The whole update, touch handling included, is skipped while any parent scales this
		// object away from one.
		if (transform.lossyScale != Vector3.one) return;
		switch (robotState) {
		case RobotState.INIT:
			if (0 < robotInitDelay) {
				--robotInitDelay;
				break;
			}
			 // If the flag is already set at start, the ship appears without animation and goes
			 // straight to TOUCH_WAIT.
			 if (canBuyQuartzFlag) {
				createRobot ();
				robotMovable = robot.AddComponent<MonthlyRobotMovable> ();
				robotMovable.appearImmediate ();
				createUI ();
				isExsitUI = true;
				robotState = RobotState.TOUCH_WAIT;
			} else {
				robotState = RobotState.READY;
			}
				break;
		case RobotState.READY:
			if (canBuyQuartzFlag) {
				createRobot ();
				robotMovable = robot.AddComponent<MonthlyRobotMovable> ();
				robotMovable.appear ();
				robotState = RobotState.APPEAR;
			}
				break;
		case RobotState.APPEAR:
			if (robotMovable.isAppeared ()) {
				createUI ();
				isExsitUI = true;
				robotState = RobotState.TOUCH_WAIT;
			}
				break;
		case RobotState.TOUCH_WAIT:
			if (!canBuyQuartzFlag) {
				// The ship stays while the merchant window is open and is removed only after it
				// closes.
				if(UIQuartzMerchant.instance == null){	// 生成と崩壊のタイミングをずらす対策
					if(isExsitUI){
						destroyUI();
						isExsitUI = false;
					}
					robotMovable.disappear ();
					robotState = RobotState.DISAPPEAR;
				}
			}
				break;
		case RobotState.DISAPPEAR:
			if (robotMovable.isDisappeared ()) {
				Destroy(robot);
				robotMovable = null;
				robot = null;
				// Returning to READY lets the ship come back the next time the flag turns on.
				robotState = RobotState.READY;
			}
				break;
		}

		// A release without dragging that hits the ship counts as a touch only while the panel
		// exists; the loop stops at the first hit on the ship.
		if (Input.GetMouseButtonUp (0) && !Inputs.didMove) {
			if (Inputs.upHits != null) {
				for (int i = 0; i < Inputs.upHits.Length; ++i) {
					if (Inputs.upHits [i].collider == null) {
						continue;
					}
					if (Inputs.upHits [i].collider.gameObject == robot) {
						if(isExsitUI){
							onTouchRobot ();
						}
						break;
					}
				}
			}
		}

		if (isExsitUI) {
			updateUI ();
		}
	}


	private void createRobot(){
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject> ("Prefabs/structures/GameObject (quartzMerchantShip)", AssetSystem.LoadAssetMode.RESOURCES);
		robot = Instantiate (prefab) as GameObject;
		robot.transform.SetParent (SceneSystem.WORLD.transform, false);
	}

	private void resetForcus(){
		// focusしている惑星があればforcus解除
		SceneSystem.WORLD.GetComponent<DragSystem> ().deselect();
		UISystem.instance.GetComponent<UISubMenuSystem> ().forceClose = true;
	}

	private void createUI(){
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject> ("Prefabs/ui/Panel (quartzMerchantShipDisplay)", AssetSystem.LoadAssetMode.RESOURCES);
		this.ui = Instantiate (prefab) as GameObject;
		// The panel sits in the status display container with its local transform reset and
		// follows the ship through WorldObjectTrackable.
		this.ui.transform.parent = UISystem.instance.statusDisplayContainer.transform;
		this.ui.transform.ResetLocalRTS ();
		this.ui.GetComponent<WorldObjectTrackable> ().target = robot.transform;
		EventDelegate.Add (this.ui.GetComponentInChildren<UIButton> ().onClick, onTouchRobot);
	}

	private void destroyUI(){
		Destroy (this.ui);
	}

	private void updateUI(){

	}

	// -------------------------------------------------------------------
	// callback functions

	public void onTouchRobot(){
        // Taps are ignored during UI animation, and focus is cleared even when the flag is off,
        // since the flag is checked only afterwards.
        if (UISystem.getUIPhase() == UIPhase.IN_ANIMATION) return;
		resetForcus ();
        if (SceneSystem.DATA.elementSystem.canBuyQuartzFlag)
        {
			UIQuartzMerchant.open ();
        }
	}

}
