/*
 * Drives a monthly-pass robot in the game world as a per-frame state machine. Update polls
 * MonthlyPassSystem to spawn the robot, animate it in and out through MonthlyRobotMovable, and
 * attach or remove a panel bound to it. A tap on the robot or a click on the panel button goes to
 * onTouchRobot, which opens either the claim window or the shop. The claim flow calls the static
 * startClaim and finishClaim through the singleton instance, so an instance must exist by then.
 */
using UnityEngine;

public class MonthlyRobotSystem : MonoBehaviour
{
    /// <summary>
    /// INIT waits out a delay and picks the starting state, READY has no robot, APPEAR and
    /// DISAPPEAR wait on animations, TOUCH_WAIT means a reward is claimable, and STAY_WAIT keeps
    /// the robot without one.
    /// </summary>
    public enum RobotState
    {
        INIT,
        READY,

        APPEAR,
        TOUCH_WAIT,
        STAY_WAIT,

        DISAPPEAR
    }
    public static MonthlyRobotSystem instance = null;

    void Awake()
    {
        // OnDestroy clears this only if it still points here, so a newer instance that replaced it
        // keeps its reference.
        instance = this;
        monthlyPassSystem = SceneSystem.DATA.monthlyPassSystem;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public MonthlyPassSystem monthlyPassSystem;

    /// <summary>
    /// Changes only when the value actually changes, so assigning the same state leaves it alone;
    /// updateUI compares it with the current state.
    /// </summary>
    public MonthlyRobotSystem.RobotState prevRobotState;
    private MonthlyRobotSystem.RobotState _robotState;
    public MonthlyRobotSystem.RobotState robotState
    {
        get
        {
            return this._robotState;
        }
        set
        {
            if (this._robotState != value)
            {
                this.prevRobotState = this._robotState;
                this._robotState = value;
            }
        }
    }

    /// <summary>
    /// Counted in frames: with 1, the first Update decrements it to 0 and the second makes the
    /// decision.
    /// </summary>
    public int robotInitDelay = 1;

    public GameObject robot;
    public MonthlyRobotMovable robotMovable;

    public bool isExsitUI;

    /// <summary>
    /// True between startClaim and finishClaim; while set, TOUCH_WAIT will not dismiss the robot.
    /// </summary>
    public bool isClaiming;

    private GameObject ui;

    void Update()
    {
        switch (robotState)
        {
            case RobotState.INIT:
                if (0 < robotInitDelay)
                {
                    robotInitDelay--;
                }
                else
                {
                    // At startup the robot is placed at once without the appear animation, and the
                    // panel is created right away.
                    if (monthlyPassSystem.canClaimReward())
                    {
                        this.createRobot();
                        this.robotMovable = this.robot.AddComponent<MonthlyRobotMovable>();
                        this.robotMovable.appearImmediate();
                        this.createUI();
                        this.isExsitUI = true;
                        this.robotState = RobotState.TOUCH_WAIT;
                    }
                    else if (this.isRobotStay())
                    {
                        this.createRobot();
                        this.robotMovable = this.robot.AddComponent<MonthlyRobotMovable>();
                        this.robotMovable.appearImmediate();
                        this.createUI();
                        this.isExsitUI = true;
                        this.robotState = RobotState.STAY_WAIT;
                    }
                    else
                    {
                        this.robotState = RobotState.READY;
                    }
                }
                break;

            case RobotState.READY:
                if (!monthlyPassSystem.canClaimReward())
                {
                } else
                {
                    this.createRobot();
                    this.robotMovable = this.robot.AddComponent<MonthlyRobotMovable>();
                    this.robotMovable.appear();
                    this.robotState = RobotState.APPEAR;
                }
                break;

            // The panel is created only after isAppeared reports true.
            case RobotState.APPEAR:
                if (!this.robotMovable.isAppeared())
                {
                }
                else
                {
                    this.createUI();
                    this.isExsitUI = true;
                    this.robotState = RobotState.TOUCH_WAIT;
                }
                break;

            // Leaves only when nothing is claimable and no claim is running; the robot then either
            // stays or has its panel removed before disappearing.
            case RobotState.TOUCH_WAIT:
                if (monthlyPassSystem.canClaimReward())
                {
                }
                else if (this.isClaiming)
                {
                }
                else
                {
                    if (isRobotStay())
                    {
                        this.robotState = RobotState.STAY_WAIT;
                    }
                    else
                    {
                        if (this.isExsitUI)
                        {
                            this.destroyUI();
                            this.isExsitUI = false;
                        }
                        this.robotMovable.disappear();
                        this.robotState = RobotState.DISAPPEAR;
                    }
                }
                break;

            case RobotState.STAY_WAIT:
                if (!monthlyPassSystem.canClaimReward())
                {
                }
                else
                {
                    // The panel can be missing here because startClaim destroys it during a claim.
                    if (!this.isExsitUI)
                    {
                        this.createUI();
                        this.isExsitUI = true;
                    }
                    this.robotState = RobotState.TOUCH_WAIT;
                }
                break;

            case RobotState.DISAPPEAR:
                if (!this.robotMovable.isDisappeared())
                {
                }
                else
                {
                    // The robot object is destroyed only after the disappear animation ends;
                    // returning to READY lets a new robot spawn once a reward is claimable again.
                    GameObject.Destroy(this.robot);
                    this.robotMovable = null;
                    this.robot = null;
                    this.robotState = RobotState.READY;
                }
                break;
        }

        // A tap is a left-button release with no drag; the loop stops at the robot's collider, and
        // the tap is ignored while no panel exists, such as during a claim.
        if (Input.GetMouseButtonUp(0) && !Inputs.didMove && Inputs.upHits != null)
        {
            for (int i = 0; i < Inputs.upHits.Length; ++i)
            {
                if (Inputs.upHits[i].collider == null) continue;
                if(Inputs.upHits[i].collider.gameObject == this.robot)
                {
                    if (this.isExsitUI)
                    {
                        this.onTouchRobot();
                    }
                    break;
                }
            }
        }

        if (this.isExsitUI)
        {
            this.updateUI();
        }
    }

    private void createRobot()
    {
        GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/structures/GameObject (MonthlyRobot)", AssetSystem.LoadAssetMode.RESOURCES);
        this.robot = GameObject.Instantiate(prefab);
        // Passing false keeps the prefab's local transform values under the world object.
        this.robot.transform.SetParent(SceneSystem.WORLD.transform, false);
    }

    private bool isRobotStay()
    {
        int starCommandLevel = SceneSystem.DATA.getStarCommandLevel(0);
        int amariDay = monthlyPassSystem.getRemainingDays();
        // && binds tighter than ||. Example: star command level 3 with 0 remaining days gives
        // true; level 2 with 0 days gives false, since the first clause needs days above 0.
        return monthlyPassSystem.canRepurchasePass() && 0 < amariDay
            || 3 <= starCommandLevel && !(0 < monthlyPassSystem.getRemainingDays())
        ;
    }

    private void resetForcus()
    {
        // Clears any drag selection and force-closes the submenu before a window opens.
        SceneSystem.WORLD.GetComponent<DragSystem>().deselect();

        UISystem.instance.GetComponent<UISubMenuSystem>().forceClose = true;
    }

    private void createUI()
    {
        GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (monthlyRoboDisplay)", AssetSystem.LoadAssetMode.RESOURCES);
        this.ui = GameObject.Instantiate(prefab);
        this.ui.transform.parent = UISystem.instance.statusDisplayContainer.transform;
        this.ui.transform.ResetLocalRTS();
        // The panel takes the robot's transform as its target, so the robot must exist before
        // createUI runs.
        this.ui.GetComponent<WorldObjectTrackable>().target = this.robot.transform;

        // A click on the panel button goes to the same handler as tapping the robot.
        EventDelegate.Add(this.ui.GetComponentInChildren<UIButton>().onClick, this.onTouchRobot);
    }

    private void destroyUI()
    {
        GameObject.Destroy(this.ui);
    }

    private void updateUI()
    {
        // prevRobotState only differs from robotState after a first change, so this returns early
        // only until the state has changed once.
        if (this.prevRobotState == this.robotState) return;
        UIMonthlyRoboDisplay roboDisplayUI = this.ui.GetComponent<UIMonthlyRoboDisplay>();
        if (this.robotState == RobotState.TOUCH_WAIT)
        {
            roboDisplayUI.setCanClaim();
        }
        else
        {
            roboDisplayUI.setStay();
        }
    }

    public void onTouchRobot()
    {
        // Touches are ignored while a window is already open.
        if (UISystem.getUIPhase() == UISystem.PHASE_WINDOW_OPEN) return;

        this.resetForcus();

        if (monthlyPassSystem.canClaimReward())
        {
            UIClaimMonthlyPass.open();
        }
        else
        {
            // 購入UIを開いて、引き続き購入を促す
            UISystem.instance.panelShopList.GetComponent<ShopList>().openShop(ShopList.CATEGORY_RESOURCES, true);
        }
    }

    public static void startClaim()
    {
        // Relies on instance being set; with no MonthlyRobotSystem alive, this dereferences null.
        instance.isClaiming = true;
        if (instance.isExsitUI)
        {
            instance.destroyUI();
            instance.isExsitUI = false;
        }
    }

    public static void finishClaim()
    {
        instance.isClaiming = false;

        // The robot still exists here because TOUCH_WAIT holds it while isClaiming is true, and
        // Update has not run since the flag was cleared.
        Vector3 pos = instance.robot.transform.position;
        int value = instance.monthlyPassSystem.amountPerDay;
        // Caps the amount passed to the effect at 15: an amountPerDay of 30 passes 15, while 8
        // passes 8.
        if (15 < value)
        {
            value = 15;
        }

        DiamondCollectEffect effect = SceneSystem.WORLD.AddComponent<DiamondCollectEffect>();
        effect.setEffect3d(
            SceneSystem.WORLD.transform,
            pos,
            value
        );
    }
}
