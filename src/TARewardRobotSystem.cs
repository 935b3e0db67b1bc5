/*
 * Runs a per-frame state machine that puts a reward robot into the world when TARewardSystem holds
 * a reward ID. It shows a UI panel that follows the robot, waits until the reward is cleared, then
 * plays the disappear animation and destroys the robot. Update first advances robotState, then
 * checks for a tap on the robot's collider, then calls updateUI. The claim flow runs from outside
 * through the static startClaim and finishClaim, which use the shared instance. isClaiming keeps
 * TOUCH_WAIT from dismissing the robot between those two calls.
 */
using UnityEngine;

public class TARewardRobotSystem : MonoBehaviour
{
	public enum RobotState
	{
		INIT,
		READY,
		APPEAR,
		TOUCH_WAIT,
		DISAPPEAR,
	}

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object, so
	/// destroying an older object does not clear a newer one.
	/// </summary>
	public static TARewardRobotSystem instance = null;
	public TARewardSystem taRewardSystem;
	public TARewardRobotSystem.RobotState prevRobotState;
	private TARewardRobotSystem.RobotState _robotState;
	/// <summary>
	/// prevRobotState is recorded only on a real change, so assigning the current state again keeps
	/// the earlier previous value.
	/// </summary>
	public TARewardRobotSystem.RobotState robotState {
		get {
			return this._robotState;
		}
		set {
			if (this._robotState != value) {
				this.prevRobotState = this._robotState;
				this._robotState = value;
			}
		}
	}
	public GameObject robot;
	public MonthlyRobotMovable robotMovable;
	/// <summary>
	/// Counts Update frames spent in INIT before the reward is checked: with 1, the first frame
	/// lowers it to 0 and the second frame checks rewardID.
	/// </summary>
	public int robotInitDelay = 1;
	/// <summary>
	/// True while the panel from createUI exists; it guards destroyUI and updateUI, and a tap on
	/// the robot only does something while it is set.
	/// </summary>
	public bool isExsitUI;
	/// <summary>
	/// Set by startClaim and cleared by finishClaim.
	/// </summary>
	public bool isClaiming;
	private GameObject ui;

	//==============================================================
	// MonoBehaviour
	//==============================================================
	private void Awake()
	{
		// インスタンス入れる
		TARewardRobotSystem.instance = this;

		// 他システムにアクセス
		this.taRewardSystem = SceneSystem.DATA.taRewardSystem;
	}

	private void OnDestroy()
	{
		if (TARewardRobotSystem.instance == this) {
			// インスタンス消す
			TARewardRobotSystem.instance = null;
		}
	}

	private void Update()
	{
		//=============================
		// robotState更新
		//=============================
		switch (this.robotState) {
			// ----------
			case TARewardRobotSystem.RobotState.INIT:
				// 待ち
				if (0 < this.robotInitDelay) {
					// 待機減らすだけ
					this.robotInitDelay--;
				}
				else {
					// 報酬が存在した場合
					if (this.taRewardSystem.rewardID != null) {
						// 生成
						this.createRobot();
						// A reward already present at start appears at once and skips APPEAR,
						// going straight to TOUCH_WAIT; later rewards arriving in READY animate
						// in.
						this.robotMovable = this.robot.AddComponent<MonthlyRobotMovable>();
						// 出現
						this.robotMovable.appearImmediate();
						// UI表示
						this.createUI();
						this.isExsitUI = true;
						// Status遷移
						this.robotState = TARewardRobotSystem.RobotState.TOUCH_WAIT;
					}
					else {
						// Status遷移
						this.robotState = TARewardRobotSystem.RobotState.READY;
					}
				}
				break;
			// ----------
			case TARewardRobotSystem.RobotState.READY:
				// 報酬が存在しない場合
				if (this.taRewardSystem.rewardID == null) {
					// READY polls every frame until a reward ID appears.
					break;	// これでReady帰る（待つ）
				}

				// 生成
				this.createRobot();
				this.robotMovable = this.robot.AddComponent<MonthlyRobotMovable>();
				// 出現
				this.robotMovable.appear();
				// Status遷移
				this.robotState = TARewardRobotSystem.RobotState.APPEAR;
				break;
			// ----------
			case TARewardRobotSystem.RobotState.APPEAR:
				// 出現中？（未達成）
				if (this.robotMovable.isAppeared() == false) {
					break;
				}

				// UI表示
				this.createUI();
				this.isExsitUI = true;
				// Status遷移
				this.robotState = TARewardRobotSystem.RobotState.TOUCH_WAIT;
				break;
			// ----------
			case TARewardRobotSystem.RobotState.TOUCH_WAIT:
				// The robot leaves only when the reward is gone and no claim is in progress;
				// startClaim may already have removed the UI, hence the flag check.
				if (this.taRewardSystem.rewardID != null) {
					break;	// 取得できないよ
				}
				if (this.isClaiming == true) {
					break;	// 取得できないよ
				}
				// 報酬が存在しない場合
				// UI消す
				if (this.isExsitUI == true) {
					this.destroyUI();
					this.isExsitUI = false;
				}
				// 消失
				this.robotMovable.disappear();
				// Status遷移
				this.robotState = TARewardRobotSystem.RobotState.DISAPPEAR;
				break;
			// ----------
			case TARewardRobotSystem.RobotState.DISAPPEAR:
				// 消失中？（未達成）
				if (this.robotMovable.isDisappeared() == false) {
					break;
				}

				// 破棄
				GameObject.Destroy(this.robot);
				this.robotMovable = null;
				this.robot = null;
				// Status遷移
				this.robotState = TARewardRobotSystem.RobotState.READY;
				break;
		}

		//=============================
		// タッチ
		//=============================
		if (Input.GetMouseButtonUp(0) == true) {
			// A tap counts only on release without a drag; the hit list is scanned for the robot's
			// collider, null colliders are skipped, and the scan stops at the first match. During
			// APPEAR, DISAPPEAR or a claim no UI exists, so the tap is ignored.
			if (Inputs.didMove == false) {
				if (Inputs.upHits != null) {
					int i;
					for (i = 0; i < Inputs.upHits.Length; ++i) {
						if (Inputs.upHits[i].collider == null) {
							continue;
						}

						if (Inputs.upHits[i].collider.gameObject == this.robot) {
							if (this.isExsitUI == true) {
								this.onTouchRobot();
							}
							break;
						}
					}
				}
			}
		}

		//=============================
		// UI更新
		//=============================
		if (this.isExsitUI == true) {
			this.updateUI();
		}
	}

	//==============================================================
	// privates
	//==============================================================
	private void createRobot()
	{
		GameObject prefab = (GameObject)SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/structures/GameObject (taRewardRobot)", AssetSystem.LoadAssetMode.RESOURCES);
		this.robot = (GameObject)GameObject.Instantiate(prefab);
		// Passing false keeps the prefab's local transform relative to the world root.
		this.robot.transform.SetParent(SceneSystem.WORLD.transform, false);
	}

	/// <summary>
	/// 種やオブジェクトの選択を解除
	/// </summary>
	private void resetForcus()
	{
		SceneSystem.WORLD.GetComponent<DragSystem>().deselect();
		UISystem.instance.GetComponent<UISubMenuSystem>().forceClose = true;
	}

	private void createUI()
	{
		GameObject ui_prefab = (GameObject)SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (taRewardRoboDisplay)", AssetSystem.LoadAssetMode.RESOURCES);
		this.ui = (GameObject)GameObject.Instantiate(ui_prefab);
		// Must run after createRobot, because the tracker reads this.robot.transform; the panel's
		// button calls onTouchRobot, the same handler a world tap uses.
		this.ui.transform.parent = UISystem.instance.statusDisplayContainer.transform;
		this.ui.transform.ResetLocalRTS();
		// オブジェクト追跡ようにする
		this.ui.GetComponent<WorldObjectTrackable>().target = this.robot.transform;
		// タッチ対応
		EventDelegate.Add(this.ui.GetComponentInChildren<UIButton>().onClick, this.onTouchRobot);
	}

	private void destroyUI()
	{
		GameObject.Destroy(this.ui);
	}

	private void updateUI()
	{
	}

	//==============================================================
	// callbacks
	//==============================================================
	/// <summary>
	/// Taロボットのタッチ時コールバック
	/// 本体と自身の処理
	/// </summary>
	public void onTouchRobot()
	{
		// UI演出中はクリック不可にしておく
		if (UISystem.getUIPhase() == UIPhase.IN_ANIMATION) {
			// Taps during UI animations are dropped.
			return;
		}

		// 操作リセット
		this.resetForcus();

		// The claim dialog opens only if a reward is still pending.
		if (this.taRewardSystem.rewardID != null) {
			UIClaimTAReward.open();
		}
	}

	//==============================================================
	// statics
	//==============================================================
	public static void startClaim()
	{
		// Requires a live instance; it hides the UI and blocks dismissal until finishClaim.
		TARewardRobotSystem.instance.isClaiming = true;

		// UI消す
		if (TARewardRobotSystem.instance.isExsitUI == true) {
			TARewardRobotSystem.instance.destroyUI();
			TARewardRobotSystem.instance.isExsitUI = false;
		}
	}

	public static void finishClaim(int type, int amount)
	{
		TARewardRobotSystem.instance.isClaiming = false;
		// The position is read right after isClaiming is cleared; TOUCH_WAIT only reacts on a
		// later Update, so the robot still exists here.
		Vector3 pos = TARewardRobotSystem.instance.robot.transform.position;

		// type uses the reward type codes 0 to 4; any other value plays no effect.
		switch (type) {
			// ----------
			case 0:
				// Effect size is capped: an amount of 35 shows 20 diamonds, and a negative amount
				// shows none.
				amount = Mathf.Clamp(amount, 0, 20);
				// ----------
				DiamondCollectEffect diamondCollectEffect = SceneSystem.WORLD.AddComponent<DiamondCollectEffect>();
				diamondCollectEffect.setEffect3d(SceneSystem.WORLD.transform, pos, amount);
				break;
			// ----------
			case 1:
			{
				// Resource types 1 and 2 follow the same steps with different prefabs; a fixed 17
				// particles are emitted whatever the amount, and the object is destroyed after 2
				// seconds.
				int emitCount = 17;
				string tPath = "Prefabs/effects/GameObject (resource1Collect)";
				UnityEngine.Object particlePrefab = SceneSystem.ASSET.preLoadAsset<GameObject>(tPath, AssetSystem.LoadAssetMode.RESOURCES);
				GameObject particle = (GameObject)GameObject.Instantiate(particlePrefab);
				particle.transform.parent = SceneSystem.WORLD.transform;
				particle.transform.position = pos;
				ParticleSystem particleMain = particle.transform.FindChild<ParticleSystem>("Particle System null/Particle System Main");
				if (particleMain != null) {
					particleMain.Emit(emitCount);
				}
				GameObject.Destroy(particle, 2.0f);
				break;
			}
			// ----------
			case 2:
			{
				int emitCount = 17;
				string tPath = "Prefabs/effects/GameObject (resource2Collect)";
				UnityEngine.Object particlePrefab = SceneSystem.ASSET.preLoadAsset<GameObject>(tPath, AssetSystem.LoadAssetMode.RESOURCES);
				GameObject particle = (GameObject)GameObject.Instantiate(particlePrefab);
				particle.transform.parent = SceneSystem.WORLD.transform;
				particle.transform.position = pos;
				ParticleSystem particleMain = particle.transform.FindChild<ParticleSystem>("Particle System null/Particle System Main");
				if (particleMain != null) {
					particleMain.Emit(emitCount);
				}
				GameObject.Destroy(particle, 2.0f);
				break;
			}
			// ----------
			case 3:
			{
				AntiMatterCollectEffect antiMatterCollectEffect = SceneSystem.WORLD.AddComponent<AntiMatterCollectEffect>();
				antiMatterCollectEffect.startEffect(pos);
				break;
			}
			// ----------
			case 4:
			{
				// Quartz always shows one item, regardless of amount.
				int emitAmount = 1;
				QuartzCollectEffect quartzCollectEffect = SceneSystem.WORLD.AddComponent<QuartzCollectEffect>();
				quartzCollectEffect.setEffect3d(SceneSystem.WORLD.transform, pos, emitAmount);
				break;
			}
		}
	}
}
