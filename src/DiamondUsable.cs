/*
 * A popup asks the player to spend diamonds on one action and shows its price. setTargetAndMode
 * wires the buttons through findEntities and sets the title and message for the chosen mode. It
 * fills the missing-resource labels, then shows the popup with a scale tween. While it is active,
 * Update recomputes diamondsRequired every frame and writes it on the action button's label. A
 * click on any of the three wired controls runs buttonClickHandler, which sends the request for
 * the mode and then destroys the component. OnDestroy unhooks the handlers and hides the popup.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class DiamondUsable : MonoBehaviour
{
	/// <summary>
	/// The MODE_ values decide three things: which text setTargetAndMode shows, which cost formula
	/// Update uses and which request buttonClickHandler sends. The numbers are not contiguous, so
	/// each check compares against a named constant.
	/// </summary>
	public const int MODE_INVALIDATE = -1;
	public const int MODE_INSTANT = 0;
	public const int MODE_NOT_ENOUGH_DIAMONDS = 1;
	public const int MODE_ENOUGH_AND_BUSY = 2;
	public const int MODE_NOT_ENOUGH_AND_BUSY = 3;
	public const int MODE_NOT_ENOUGH_AND_NOT_BUSY = 4;
	public const int MODE_INSTANT_REPAIR = 5;
	public const int MODE_INSTANT_RESEARCH = 8;
	public const int MODE_ENOUGH_AND_RESEARCH_BUSY = 9;
	public const int MODE_NOT_ENOUGH_AND_RESEARCH_BUSY = 10;
	public const int MODE_NOT_ENOUGH_FOR_RESEARCH = 11;
	public const int MODE_INSTANT_WITH_TIME_AND_RESOURCES = 14;
	public const int MODE_INSTANT_ENOUGH_AND_BUSY = 17;
	public const int MODE_NOT_ENOUGH_FOR_ATTACK = 15;
	public const int MODE_NOT_ENOUGH_FOR_CLEAR_AREA = 16;
	public const int MODE_INSTANT_REPAIR_BEFORE_BATTLE = 18;
	public const int MODE_INSTANT_WITH_TIME_AND_RESOURCES_RESEARCH = 19;
	public const int MODE_NOT_ENOUGH_FOR_CREATE_ALLIANCE = 20;
	public const int MODE_REVENGE_MATCHING = 21;
	public const int MODE_INSTANT_ELEMENT_GENERATION = 22;

	/// <summary>
	/// Update destroys the component while this is still MODE_INVALIDATE, so setTargetAndMode must
	/// assign a real mode before the first frame.
	/// </summary>
	public int mode = MODE_INVALIDATE;
	public GameObject _target;
	public GameObject selected;
	public string targetModID = string.Empty;
	/// <summary>
	/// Update converts these amounts into diamonds for the NOT_ENOUGH modes.
	/// calculateAndDisplayMissingResources fills them and floors them at zero. For the CLEAR_AREA
	/// and CREATE_ALLIANCE modes they are displayed as the caller left them.
	/// </summary>
	public int missingResource1 = 0;
	public int missingResource2 = 0;
	public int missingResource3 = 0;
	public Buildable targetBuildable;
	public Timable targetTimable;
	/// <summary>
	/// Public so a caller can set it for MODE_NOT_ENOUGH_DIAMONDS, the only mode in which Update
	/// leaves it alone. Every other mode resets it to 0 and rebuilds it each frame.
	/// </summary>
	public int diamondsRequired;
	private TimeSpan timeSpan;
	private UILabel diamondsLabel;
	private UISprite buttonSprite;
	private UILabel titleLabel;
	private UILabel messageLabel;
	private GameObject missingResources;
	/// <summary>
	/// Update refreshes this in MODE_INSTANT_ENOUGH_AND_BUSY. Its Status _id is sent with the
	/// instant-completion request, and the field is cleared after that click.
	/// </summary>
	private GameObject constructionEndObj; // 即時完成を表示する前に建造終了するケースへの対処（ここに貯めておいて再表示時用）
	/// <summary>
	/// Seconds since the last scan for constructionEndObj. Update rescans once this passes 0.5.
	/// </summary>
	private float time = 0;

	private void Start ()
	{

	}

	/// <summary>
	/// Each enable pushes one blocking-UI entry and each disable pops one, so showing and hiding
	/// the popup keeps the two paired.
	/// </summary>
	void OnEnable ()
	{
		UISystem.pushBlockingUI ();
	}

	void OnDisable ()
	{
		UISystem.popBlockingUI ();
	}

	void Update ()
	{
		if (mode == MODE_INVALIDATE) {
			Destroy (this);
		}
		if (mode == MODE_NOT_ENOUGH_DIAMONDS) {
			// assume diamondsRequired was filled from callee
		} else {
			// Reset first so each mode builds its price from scratch. The BUSY modes that also
			// lack resources add resource costs on top of the time cost computed in the block
			// below.
			diamondsRequired = 0;
			// Time-priced modes read the remaining timeSpan of a Timable. The repair modes and the
			// two construction-busy modes may go on without a Timable on target. Any other mode in
			// this group destroys the popup when no Timable is found.
			if (mode == MODE_INSTANT || mode == MODE_INSTANT_REPAIR || mode == MODE_INSTANT_REPAIR_BEFORE_BATTLE || mode == MODE_ENOUGH_AND_BUSY || mode == MODE_NOT_ENOUGH_AND_BUSY || mode == MODE_INSTANT_RESEARCH || mode == MODE_ENOUGH_AND_RESEARCH_BUSY || mode == MODE_NOT_ENOUGH_AND_RESEARCH_BUSY) {
				if (targetTimable == null) {
					targetTimable = target.GetComponent<Timable> ();
				}
				if (mode != MODE_ENOUGH_AND_BUSY && mode != MODE_NOT_ENOUGH_AND_BUSY && mode != MODE_INSTANT_REPAIR && mode != MODE_INSTANT_REPAIR_BEFORE_BATTLE && targetTimable == null) {
					Debug.Log ("destroy" + target);
					Destroy (this);
					return;
				}
				if (mode != MODE_ENOUGH_AND_BUSY && mode != MODE_NOT_ENOUGH_AND_BUSY && targetTimable == null && mode != MODE_INSTANT_REPAIR && mode != MODE_INSTANT_REPAIR_BEFORE_BATTLE) {
					Debug.Log ("destroy" + target);
					Destroy (this);
					return;
				}
				// In the construction-busy modes the time part is priced on the first structure
				// under construction, not on the clicked object. Assigning it to target goes
				// through the property setter, which reactivates the popup.
				if (mode == MODE_ENOUGH_AND_BUSY || mode == MODE_NOT_ENOUGH_AND_BUSY) {
					List<GameObject> l = SceneSystem.DATA.getStructuresUnderConstruction ();
					if (l.Count > 0 && l [0] != null) {
						target = l [0];
						targetBuildable = target.GetComponent<Buildable> ();
						targetTimable = target.GetComponent<Timable> ();
					}
				}
				if (targetTimable == null) {
					targetTimable = target.GetComponent<Timable> ();
				}
				if (target != null && targetTimable != null) {
					timeSpan = targetTimable.timeSpan;
					// Example: with 90 seconds left, TotalSeconds is 90.0 and
					// calcDiamondCostOfTime(90f) gives the time part of the price.
					diamondsRequired = DataSystem.calcDiamondCostOfTime ((float)timeSpan.TotalSeconds);
				}
			}
			// Adds the diamond price of each missing resource. In MODE_NOT_ENOUGH_AND_BUSY this
			// stacks with the time cost: a time cost of 12 plus resource costs of 3, 0 and 5 shows
			// 20.
			if (mode == MODE_NOT_ENOUGH_AND_BUSY || mode == MODE_NOT_ENOUGH_AND_NOT_BUSY || mode == MODE_NOT_ENOUGH_AND_RESEARCH_BUSY || mode == MODE_NOT_ENOUGH_FOR_RESEARCH || mode == MODE_NOT_ENOUGH_FOR_ATTACK || mode == MODE_NOT_ENOUGH_FOR_CLEAR_AREA || mode == MODE_NOT_ENOUGH_FOR_CREATE_ALLIANCE) {
				diamondsRequired += DataSystem.calcDiamondCostOfResource1 (missingResource1);
				diamondsRequired += DataSystem.calcDiamondCostOfResource2 (missingResource2);
				diamondsRequired += DataSystem.calcDiamondCostOfResource3 (missingResource3);
			}
			// Instant build or research from scratch. The price is the full buildTime plus all
			// three next-level costs, re-read from the target's Buildable every frame.
			if (mode == MODE_INSTANT_WITH_TIME_AND_RESOURCES || mode == MODE_INSTANT_WITH_TIME_AND_RESOURCES_RESEARCH) {
				targetBuildable = target.GetComponent<Buildable> ();
				int cost1 = targetBuildable.nextLevelCost1;
				int cost2 = targetBuildable.nextLevelCost2;
				int cost3 = targetBuildable.nextLevelCost3;
				diamondsRequired = DataSystem.calcDiamondCostOfTime (targetBuildable.buildTime);
				diamondsRequired += DataSystem.calcDiamondCostOfResource1 (cost1);
				diamondsRequired += DataSystem.calcDiamondCostOfResource2 (cost2);
				diamondsRequired += DataSystem.calcDiamondCostOfResource3 (cost3);
			} else if (mode == MODE_INSTANT_ENOUGH_AND_BUSY) {
				time += Time.deltaTime;
				targetBuildable = target.GetComponent<Buildable> ();
				int cost1 = targetBuildable.nextLevelCost1;
				int cost2 = targetBuildable.nextLevelCost2;
				int cost3 = targetBuildable.nextLevelCost3;
				diamondsRequired = DataSystem.calcDiamondCostOfTime (targetBuildable.buildTime);
				diamondsRequired += DataSystem.calcDiamondCostOfResource1 (cost1);
				diamondsRequired += DataSystem.calcDiamondCostOfResource2 (cost2);
				diamondsRequired += DataSystem.calcDiamondCostOfResource3 (cost3);
				// Rescans the under-construction list about twice a second, or at once when
				// nothing is cached. Between scans the cached object's Timable is reused. If a
				// scan finds an empty list, the previously cached object is kept.
				if (time > 0.5f || constructionEndObj == null) {
					time = 0;
					List<GameObject> l = SceneSystem.DATA.getStructuresUnderConstruction ();
					if (l.Count > 0 && l [0] != null) {
						constructionEndObj = l [0];
						if (constructionEndObj != null) {
							Timable tt = constructionEndObj.GetComponent<Timable> ();
							if (tt != null)
								diamondsRequired += tt.diamondsRequired;
						}
					}
				} else {
					Timable tt = constructionEndObj.GetComponent<Timable> ();
					if (tt != null)
						diamondsRequired += tt.diamondsRequired;
				}
			} 
			// These two modes replace everything computed above with a fixed price:
			// revenge.diamondsRequired from the settings data, or the current element generation's
			// instant cost.
			if (mode == MODE_REVENGE_MATCHING) {
				diamondsRequired = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings] ["revenge"] ["diamondsRequired"].AsInt;
			} else if (mode == MODE_INSTANT_ELEMENT_GENERATION) {
				diamondsRequired = SceneSystem.DATA.elementSystem.generating.requireInstantDiamonds;
			}
				
			// init reusable var
			if (diamondsLabel == null) {
				diamondsLabel = transform.FindChild ("Button (action)/Label").GetComponent<UILabel> ();
			}
			// display diamond cost label
			diamondsLabel.text = diamondsRequired.ToString ();
		}
	}

	/// <summary>
	/// Removes buttonClickHandler from all three controls, but only checks the action button for a
	/// Clickable. It then hides the popup and removes any Timable or Buildable on the popup object
	/// itself. Setting target to null goes through the setter, which activates nothing for null.
	/// </summary>
	void OnDestroy ()
	{
		if (transform.FindChild ("Button (action)").GetComponent<Clickable> () != null) {
			transform.FindChild ("Button (action)").GetComponent<Clickable> ().CLICK_EVENT -= buttonClickHandler;
			transform.FindChild ("Button (closePopup)").GetComponent<Clickable> ().CLICK_EVENT -= buttonClickHandler;
			transform.FindChild ("Sprite (black)").GetComponent<Clickable> ().CLICK_EVENT -= buttonClickHandler;
		}
		gameObject.SetActive (false);
		if (target != null) {
			target = null;
		}
		Timable t = GetComponent<Timable> ();
		if (t != null) {
			Destroy (t);
		}
		Buildable b = GetComponent<Buildable> ();
		if (b != null) {
			Destroy (b);
		}
	}

	/// <summary>
	/// g is the clicked control. Every path falls through to the Destroy at the end, so any click
	/// closes the popup.
	/// </summary>
	void buttonClickHandler (GameObject g)
	{
		switch (g.name) {
		case "Button (closePopup)":
		case "Sprite (black)":
			// Closing discards the selected object only when its Status _id is empty, and clears
			// LAST_SELECTED so nothing points at the destroyed object.
			if (DragSystem.SELECTED != null && DragSystem.SELECTED.GetComponent<Status> ()._id == string.Empty) {
				Destroy (DragSystem.SELECTED);
				DragSystem.LAST_SELECTED = null;
			}
			break;
		case "Button (action)":
			// The action button dispatches on mode. Unlike the other modes,
			// MODE_NOT_ENOUGH_DIAMONDS opens the diamond shop instead of requesting anything.
			if (mode == MODE_INSTANT) {
				target.GetComponent<Buildable> ().requestInstantConstruction ();
			} else if (mode == MODE_NOT_ENOUGH_DIAMONDS) {
				GameObject.Find ("Panel (uiElements)").GetComponent<UISystem> ().displayDiamondShop ();
				Destroy (this);
			} else if (mode == MODE_ENOUGH_AND_BUSY) {
				spendDiamondsAndBeginNewConstruction ();
			} else if (mode == MODE_NOT_ENOUGH_AND_BUSY) {
				spendDiamondsAndBeginNewConstruction ();
			} else if (mode == MODE_NOT_ENOUGH_AND_NOT_BUSY) {
				buyResourcesAndBeginConstruction ();
			} else if (mode == MODE_INSTANT_REPAIR) {
				target.GetComponent<Buildable> ().requestInstantRepairs ();
			} else if (mode == MODE_INSTANT_RESEARCH) {
				target.GetComponent<Buildable> ().requestInstantResearch ();
			} else if (mode == MODE_ENOUGH_AND_RESEARCH_BUSY) {
				target.GetComponent<Buildable> ().requestResearchWithoutCheck ();
			} else if (mode == MODE_NOT_ENOUGH_AND_RESEARCH_BUSY) {
				target.GetComponent<Buildable> ().requestResearchWithResourcePurchase ();
			} else if (mode == MODE_NOT_ENOUGH_FOR_RESEARCH) {
				target.GetComponent<Buildable> ().requestResearchWithResourcePurchase ();
			} else if (mode == MODE_INSTANT_WITH_TIME_AND_RESOURCES) {
				target.GetComponent<Buildable> ().requestConstructionAndInstantCompletion (false, string.Empty);
			} else if (mode == MODE_INSTANT_ENOUGH_AND_BUSY) {
				// Passes the running construction's server id so the same request can finish it.
				// The cache is cleared so the id is not reused.
				target.GetComponent<Buildable> ().requestConstructionAndInstantCompletion (false, constructionEndObj.GetComponent<Status> ()._id);
				constructionEndObj = null;
			} else if (mode == MODE_NOT_ENOUGH_FOR_ATTACK) {
				UISystem.instance.attackButtonHandler (true);
			} else if (mode == MODE_NOT_ENOUGH_FOR_CLEAR_AREA) {
				SceneSystem.WORLD.GetComponent<GalaxySystem> ().clearMapArea (true);
			} else if (mode == MODE_INSTANT_REPAIR_BEFORE_BATTLE) {
				target.GetComponent<Buildable> ().requestInstantRepairs ();
			} else if (mode == MODE_INSTANT_WITH_TIME_AND_RESOURCES_RESEARCH) {
				target.GetComponent<Buildable> ().requestResearchWithInstantWithoutCheck ();
			} else if (mode == MODE_NOT_ENOUGH_FOR_CREATE_ALLIANCE) {
				SceneSystem.DATA.createOrUpdateAlliance (true);
			} else if (mode == MODE_REVENGE_MATCHING) {
				SceneSystem.DATA.revengeMatching (UIAttackLog.instance.revenge_id);
			} else if (mode == MODE_INSTANT_ELEMENT_GENERATION) {
				SceneSystem.DATA.instantElementGeneration ();
			}
			break;
		}
		Destroy (this);
	}

	/// <summary>
	/// Stores the caller's selected object, then does the same setup as the two-argument overload.
	/// </summary>
	public void setTargetAndMode (int mode, GameObject target, GameObject selected)
	{
		this.selected = selected;
		setTargetAndMode (mode, target);
	}

	/// <summary>
	/// Deactivates the popup while it is built and subscribes the click handler again through
	/// findEntities. The target setter reactivates the object at once when target is non-null, so
	/// only a null target stays hidden until the end.
	/// </summary>
	public void setTargetAndMode (int mode, GameObject target)
	{
		gameObject.SetActive (false);
		findEntities ();
		this.target = target;
		this.mode = mode;
		missingResources = transform.FindChild ("GameObject (missingResources)").gameObject;
		diamondsLabel = transform.FindChild ("Button (action)/Label").GetComponent<UILabel> ();
		diamondsLabel.text = string.Empty;
		missingResources.SetActive (false);
		// Clicks on the action button also reach UISystem's handler through UIButton.onClick, in
		// addition to the Clickable subscription.
		EventDelegate.Set (buttonSprite.gameObject.GetComponent<UIButton> ().onClick, GameObject.Find ("Panel (uiElements)").GetComponent<UISystem> ().buttonClickHandler);
		if (mode == MODE_INSTANT) {
			titleLabel.text = Localizable.parse ("DIAMONDS_INSTANT_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_MSG");
		} else if (mode == MODE_NOT_ENOUGH_DIAMONDS) {
			titleLabel.text = Localizable.parse ("DIAMONDS_NOT_ENOUGH_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_NOT_ENOUGH_MSG");
		} else if (mode == MODE_ENOUGH_AND_BUSY) {
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_ENOUGH_AND_BUSY_MSG");
		} else if (mode == MODE_NOT_ENOUGH_AND_BUSY) {
			// Modes that show the missing-resources panel compute the amounts from player data.
			// MODE_NOT_ENOUGH_FOR_ATTACK computes them but leaves the panel hidden.
			missingResources.SetActive (true);
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_NOT_ENOUGH_AND_BUSY_MSG");
			calculateAndDisplayMissingResources ();
		} else if (mode == MODE_NOT_ENOUGH_AND_NOT_BUSY) {
			missingResources.SetActive (true);
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_NOT_ENOUGH_AND_NOT_BUSY_MSG");
			calculateAndDisplayMissingResources ();
		} else if (mode == MODE_INSTANT_RESEARCH) {
			titleLabel.text = Localizable.parse ("DIAMONDS_INSTANT_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_RESEARCH_MSG");
		} else if (mode == MODE_NOT_ENOUGH_AND_RESEARCH_BUSY) {
			missingResources.SetActive (true);
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_NOT_ENOUGH_AND_RESEARCH_BUSY_MSG");
			calculateAndDisplayMissingResources ();
		} else if (mode == MODE_ENOUGH_AND_RESEARCH_BUSY) {
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_RESEARCH_MSG");
		} else if (mode == MODE_NOT_ENOUGH_FOR_RESEARCH) {
			missingResources.SetActive (true);
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_NOT_ENOUGH_AND_NOT_BUSY_MSG");
			calculateAndDisplayMissingResources ();
		} else if (mode == MODE_INSTANT_WITH_TIME_AND_RESOURCES) {
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_MSG");
		} else if (mode == MODE_INSTANT_ENOUGH_AND_BUSY) {
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_ENOUGH_AND_BUSY_MSG");
		} else if (mode == MODE_NOT_ENOUGH_FOR_ATTACK) {
			titleLabel.text = Localizable.parse ("NOT_ENOUGH_FOR_ATTACK_TITLE");
			messageLabel.text = Localizable.parse ("NOT_ENOUGH_FOR_ATTACK_MSG");
			calculateAndDisplayMissingResources ();
		} else if (mode == MODE_NOT_ENOUGH_FOR_CLEAR_AREA) {
			titleLabel.text = Localizable.parse ("NOT_ENOUGH_FOR_CLEAR_AREA_TITLE");
			messageLabel.text = Localizable.parse ("NOT_ENOUGH_FOR_CLEAR_AREA_MSG");
			refreshResourcesView ();
		} else if (mode == MODE_INSTANT_REPAIR) {
			titleLabel.text = Localizable.parse ("DIAMONDS_INSTANT_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_RECOVERY_MSG");
		} else if (mode == MODE_INSTANT_REPAIR_BEFORE_BATTLE) {
			titleLabel.text = Localizable.parse ("DIAMONDS_INSTANT_BEFORE_BATTLE_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_RECOVERY_BEFORE_BATTLE_MSG");
		} else if (mode == MODE_INSTANT_WITH_TIME_AND_RESOURCES_RESEARCH) {
			titleLabel.text = Localizable.parse ("DIAMONDS_SPEND_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_RESEARCH_MSG");
		} else if (mode == MODE_NOT_ENOUGH_FOR_CREATE_ALLIANCE) {
			titleLabel.text = Localizable.parse ("NOT_ENOUGH_TO_CREATE_ALLIANCE_TITLE");
			messageLabel.text = Localizable.parse ("NOT_ENOUGH_TO_CREATE_ALLIANCE");
			refreshResourcesView ();
		} else if (mode == MODE_REVENGE_MATCHING) {
			titleLabel.text = Localizable.parse ("NOT_ENOUGH_FOR_REVENGE_TITLE");
			messageLabel.text = Localizable.parse ("NOT_ENOUGH_FOR_REVENGE_MSG");
		} else if (mode == MODE_INSTANT_ELEMENT_GENERATION) {
			titleLabel.text = Localizable.parse ("DIAMONDS_INSTANT_TITLE");
			messageLabel.text = Localizable.parse ("DIAMONDS_INSTANT_MSG");
		}
		// Shows the popup at 90% scale and tweens it to full size over 0.4 seconds.
		gameObject.SetActive (true);
		gameObject.transform.localScale = new Vector3 (0.9f, 0.9f, 0.9f);

		TweenScale.Begin (gameObject, 0.4f, new Vector3 (1f, 1f, 1f));
	}

	/// <summary>
	/// Caches child widgets by hierarchy path, so these names must match the popup's children.
	/// Clickable is added to the three controls when missing. Each call adds one subscription per
	/// control, and OnDestroy removes one.
	/// </summary>
	private void findEntities ()
	{
		missingResources = transform.FindChild ("GameObject (missingResources)").gameObject;
		missingResources.SetActive (false);
		diamondsLabel = transform.FindChild ("Button (action)/Label").GetComponent<UILabel> ();
		GameObject button = transform.FindChild ("Button (action)").gameObject;
		GameObject closeBtn = transform.FindChild ("Button (closePopup)").gameObject;
		GameObject blackOutBtn = transform.FindChild ("Sprite (black)").gameObject;
		if (button.GetComponent<Clickable> () == null) {
			button.AddComponent<Clickable> ().CLICK_EVENT += buttonClickHandler;
			closeBtn.AddComponent<Clickable> ().CLICK_EVENT += buttonClickHandler;
			blackOutBtn.AddComponent<Clickable> ().CLICK_EVENT += buttonClickHandler;
		} else {
			button.GetComponent<Clickable> ().CLICK_EVENT += buttonClickHandler;
			closeBtn.GetComponent<Clickable> ().CLICK_EVENT += buttonClickHandler;
			blackOutBtn.GetComponent<Clickable> ().CLICK_EVENT += buttonClickHandler;
		}
		buttonSprite = transform.FindChild ("Button (action)").gameObject.GetComponent<UISprite> ();
		titleLabel = transform.FindChild ("GameObject (title)/Label (title)").gameObject.GetComponent<UILabel> ();
		messageLabel = transform.FindChild ("Label (message)").gameObject.GetComponent<UILabel> ();
	}

	/// <summary>
	/// Reads both ids from the current targetBuildable, the structure under construction that
	/// Update picked in busy modes, before switching to the dragged selection. Reading them after
	/// the switch would send the selection's own ids.
	/// </summary>
	private void spendDiamondsAndBeginNewConstruction ()
	{
		// to avoid relying on Clickable to maintain this data. store it here.
		string _serverid = targetBuildable.GetComponent<Status> ()._id;
		int _id = (int)targetBuildable.GetComponent<Status> ().id;

		targetBuildable = DragSystem.SELECTED.GetComponent<Buildable> ();
		targetBuildable.requestConstructionWithoutCheck (_serverid, _id);
	}

	private void finishConstructionSpendDiamondsBuyResourcesAndBeginConstruction ()
	{
		targetBuildable.requestConstructionWithResourcePurchase ();
	}

	private void buyResourcesAndBeginConstruction ()
	{
		targetBuildable.GetComponent<Buildable> ().requestConstructionWithResourcePurchase ();
	}

	/// <summary>
	/// Missing amount is the required cost minus what the player holds, floored at zero. Example: a
	/// cost of 500 with 320 held gives 180, and a cost of 200 with 320 held gives 0.
	/// </summary>
	private void calculateAndDisplayMissingResources ()
	{
		JSONNode resourceNode = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0];

		int resource1 = resourceNode ["resource1"].AsInt;
		int resource2 = resourceNode ["resource2"].AsInt;
		int resource3 = resourceNode ["resource3"].AsInt;
		// Attack mode derives only resource1, from the attack cost. missingResource2 and
		// missingResource3 keep whatever values they already had.
		if (mode == MODE_NOT_ENOUGH_FOR_ATTACK) {
			missingResource1 = SceneSystem.DATA.getAttackCost () - resource1;
		} else {
			// With construction busy, the costs come from the dragged selection, since target may
			// be the structure under construction.
			if (mode == MODE_NOT_ENOUGH_AND_BUSY) {
				targetBuildable = DragSystem.SELECTED.GetComponent<Buildable> ();
			} else {
				targetBuildable = target.GetComponent<Buildable> ();
			}

			if (targetBuildable.gameObject.GetComponent<Status> ()._id == string.Empty) {
				missingResource1 = targetBuildable.nextLevelCost1;
				missingResource2 = targetBuildable.nextLevelCost2;
				missingResource3 = targetBuildable.nextLevelCost3;

				missingResource1 = missingResource1 - resource1;
				missingResource2 = missingResource2 - resource2;
				missingResource3 = missingResource3 - resource3;

			} else {
				missingResource1 = targetBuildable.nextLevelCost1 - resource1;
				missingResource2 = targetBuildable.nextLevelCost2 - resource2;
				missingResource3 = targetBuildable.nextLevelCost3 - resource3;
			}
		}
		if (missingResource1 < 0)
			missingResource1 = 0;
		if (missingResource2 < 0)
			missingResource2 = 0;
		if (missingResource3 < 0)
			missingResource3 = 0;
		refreshResourcesView ();
	}

	/// <summary>
	/// Writes the three current values to the panel's labels as they are, with no clamping here.
	/// </summary>
	private void refreshResourcesView ()
	{
		missingResources.transform.FindChild ("Label (resource1)").GetComponent<UILabel> ().text = missingResource1.ToString ();
		missingResources.transform.FindChild ("Label (resource2)").GetComponent<UILabel> ().text = missingResource2.ToString ();
		missingResources.transform.FindChild ("Label (resource3)").GetComponent<UILabel> ().text = missingResource3.ToString ();
	}
	/// <summary>
	/// Setting a non-null target activates the popup object. Setting null only clears the field.
	/// </summary>
	public GameObject target {
		get {
			return _target;
		}
		set {
			_target = value;
			if (_target != null) {
				gameObject.SetActive (true);
			}
		}
	}
}
