/*
 * Drives the drop-ship battle HUD, which is built from hidden template objects cloned into fixed
 * slot transforms. Drone and skill buttons are added one at a time by addDroneButton and
 * addSkillButton, each taking the next free slot in its array. Each frame, Update turns every
 * skill's linked cool-time object into a fill amount and starts a looping overlay pulse once the
 * skill is ready. launchCapital can pulse the first drone button and attach a bouncing arrow to
 * it. buttonClickHandler later removes that pulse and arrow when the current antimatter cannot
 * cover a drone's drop cost.
 */
using UnityEngine;

using System.Collections.Generic;

using DG.Tweening;
using DG.Tweening.Core;

public class UIDropShipParts : MonoBehaviour
{
	/// <summary>
	/// ドローンアイコン
	/// </summary>
	[SerializeField]
	private Transform droneCloneItem;
	/// <summary>
	/// 必殺技アイコン
	/// </summary>
	[SerializeField]
	private Transform skillCloneItem;
	/// <summary>
	/// ドローンボタンの親
	/// </summary>
	[SerializeField]
	private Transform[] droneButtonPoint;
	/// <summary>
	/// 必殺技ボタンの親
	/// </summary>
	[SerializeField]
	private Transform[] skillButtonPoint;
	/// <summary>
	/// ドローンボタンアイコン数
	/// </summary>
	private int droneCount = 0;
	/// <summary>
	/// 必殺技アイコン数
	/// </summary>
	private int skillCount = 0;
	/// <summary>
	/// Stored by setScountCapitalShipUI, which also shows it on the skill point label.
	/// </summary>
	private int skillPointMax = 0;

	/// <summary>
	/// Keyed by skill id so setSkillCoolTimeObject can attach a cool-time object after the button
	/// is created.
	/// </summary>
	private Dictionary<int, SkillButton> skillButtons = new Dictionary<int, SkillButton>();
	private List<DroneButton> droneButtons = new List<DroneButton>();

	[SerializeField]
	private float skillButtonOverlayMaxAlpha = 0.6f;
	[SerializeField]
	private float skillButtonOverlayDuration = 0.1f;
	[SerializeField]
	private Ease skillButtonOverlayEase = Ease.InOutQuad;

	[SerializeField]
	private UISprite scoutCapitalIcon;
	[SerializeField]
	private UISprite scoutCapitalHealthBar;
	[SerializeField]
	private UILabel skillPointLabel;

	[SerializeField]
	private UISprite[] selectedDronePoints;
	private const int MAX_SELECTABLE_DRONE = 3;

	[SerializeField]
	private Transform[] scountSkillsIconPoints;
	[SerializeField]
	private Transform scountSkillIconItem;
	[SerializeField]
	private UISprite scountSkillLine;

	[SerializeField]
	private GameObject selectDroneLabel;

	/// <summary>
	/// Read in launchCapital, where a level of 2 or lower triggers the first drone button's pulse
	/// and arrow.
	/// </summary>
	private PlayerInfoData enemyData;

	void Awake(){

		// Templates stay hidden, and the add methods re-enable them only while cloning.
		this.droneCloneItem.gameObject.SetActive(false);
		this.skillCloneItem.gameObject.SetActive(false);
		this.scountSkillIconItem.gameObject.SetActive(false);

		enemyData = SceneSystem.DATA.getPlayerInfoData(1);
	}

	void Update()
	{
		// A button with no cool-time object is left untouched until setSkillCoolTimeObject
		// supplies one.
		foreach (var pair in skillButtons) {
			var button = pair.Value;
			if (button.coolTimeObject != null)
			{
				var a = 1f ;
				if (button.coolTimeObject.usable == false)
				{
					// The ready ratio is elapsed over total, e.g. processTime 4 of coolTime 10
					// gives 0.4, so the cool sprite fills to 0.6 and empties as the skill
					// recharges.
					a = button.coolTimeObject.processTime / button.coolTimeObject.coolTime;

					if (button.overlayTween != null)
					{
						// Kill(true) completes the tween first, and the alpha is then zeroed so no
						// pulse shows while the skill is cooling.
						button.overlayTween.Kill(true);
						button.overlayTween = null;
						button.overlaySprite.alpha = 0f;
					}
				}
				button.coolSprite.fillAmount = 1f - a;

				// The null check means only one looping tween is created per ready period rather
				// than one per frame.
				if (a >= 1f && button.overlayTween == null) {
					button.overlayTween = DOTween.To(alpha => {
						button.overlaySprite.alpha = alpha;
					}, 0f, skillButtonOverlayMaxAlpha, skillButtonOverlayDuration);
					button.overlayTween.SetEase(skillButtonOverlayEase);
					// A loop count of -1 makes the yoyo pulse repeat until it is killed.
					button.overlayTween.SetLoops(-1, LoopType.Yoyo);
				}
			}
		}
	}

	private class SkillButton {
		public UISprite coolSprite;
		public SkillCoolTime coolTimeObject;

		public UISprite overlaySprite;
		public Tweener overlayTween;
	}
	private class DroneButton {
		public GameObject gameObject;
		public int id;
		public int dropCost;

		public UISprite overlaySprite;
		public Tweener overlayTween;

		public GameObject arrow;
	}

	private void buttonClickHandler() {
		float currentAntimatter = (float)UIAntimatterGage.instance.currentAntimatter;

		foreach (var pair in droneButtons)
		{
			// Compares the antimatter read at click time with each button's cost, e.g. 50
			// antimatter and cost 50 leaves 0, which counts as unaffordable.
			if (currentAntimatter - pair.dropCost <= 0f)
			{
				if (pair.overlayTween != null)
				{
					pair.overlayTween.Kill(false);
					pair.overlaySprite.alpha = 0f;
					pair.overlayTween = null;
				}
				if (pair.arrow != null) {
					Destroy(pair.arrow);
					pair.arrow = null;
				}
			}
		}

	}

	private void setButtonLine(int count, UISprite line)
	{
		int w = 0;
		// Counts outside 0 to 3 fall through to the default and give a width of 0.
		switch (count)
		{
		case 3:
			w = 231;
			break;
		case 2:
			w = 132;
			break;
		case 1:
			w = 30;
			break;
		case 0:
			w = 0;
			break;
		default:
			break;
		}
		line.width = w;
	}
	private void setSountSkillIconLine(int count)
	{
		int w = 0;
		switch (count)
		{
		case 3:
			w = 376;
			break;
		case 2:
			w = 326;
			break;
		case 1:
			w = 276;
			break;
		case 0:
			w = 0;
			break;
		default:
			break;
		}
		scountSkillLine.width = w;
	}

	/// <summary>
	/// Each call uses the next drone slot, so calls beyond droneButtonPoint's length have no slot
	/// to use.
	/// </summary>
	public Transform addDroneButton(int id, int cost)
	{
		// 複製元を表示する
		droneCloneItem.gameObject.SetActive(true);

		Transform g = Instantiate(droneCloneItem) as Transform;
		// in
		g.FindChild<UISprite>("Sprite (icon)").spriteName = UISystem.iconFromStatusID(id);
		g.FindChild<UILabel>("Label (cost)").text = cost.ToString();
		// out
		g.parent = droneButtonPoint[droneCount];
		g.localScale = droneCloneItem.localScale;
		g.localPosition = Vector3.zero;
		g.name = "launch" + id;
		// 複製元を非表示
		droneCloneItem.gameObject.SetActive(false);
		droneCount++;

		{
			var button = new DroneButton();
			button.id = id;
			button.dropCost = cost;
			button.overlaySprite = g.FindChild<UISprite>("Sprite (overlap)");
			button.overlaySprite.alpha = 0f;
			button.gameObject = g.gameObject;
			// Every drone button shares the same handler, which rechecks all drone buttons rather
			// than only the clicked one.
			EventDelegate.Add(g.GetComponent<UIButton>().onClick, this.buttonClickHandler);
			droneButtons.Add(button);
		}
		return g;
	}
	public Transform addSkillButton(int id, int cost)
	{
		// 複製元を表示する
		skillCloneItem.gameObject.SetActive(true);

		Transform g = Instantiate(skillCloneItem) as Transform;
		// in
		g.FindChild<UISprite>("Sprite (icon)").spriteName = UISystem.iconFromStatusID(id);
		g.FindChild<UILabel>("Label (cost)").text = cost.ToString();
		// out
		g.parent = skillButtonPoint[skillCount];
		g.localScale = skillCloneItem.localScale;
		g.localPosition = Vector3.zero;
		g.name = string.Format("Button (skill{0})", skillCount + 1);
		// 複製元を非表示
		skillCloneItem.gameObject.SetActive(false);
		skillCount++;

		SkillButton button = new SkillButton();
		button.coolSprite = g.FindChild<UISprite>("Sprite (cool)");
		button.coolSprite.fillAmount = 0;
		// The cool sprite uses the same icon as the button, and its fill is driven by Update once
		// a cool-time object is set.
		button.coolSprite.spriteName = UISystem.iconFromStatusID(id);

		button.overlaySprite = g.FindChild<UISprite>("Sprite (overlay)");
		button.overlaySprite.alpha = 0;

		// Dictionary.Add throws if the same skill id is added twice.
		skillButtons.Add(id, button);


		return g;
	}
	public void setSkillCoolTimeObject(int id, SkillCoolTime coolTime)
	{
		// Unknown ids are ignored, so this must be called after addSkillButton for that id.
		if (skillButtons.ContainsKey(id))
		{
			skillButtons[id].coolTimeObject = coolTime;
		}
	}
	public void setScountCapitalShipHPFill(float hpFill)
	{
		this.scoutCapitalHealthBar.fillAmount = hpFill;
	}

	public void setScountCapitalShipUI(float hpFill,int skillPointMax,int id,IEnumerable<int> skills)
	{
		this.scoutCapitalIcon.spriteName = UISystem.iconFromStatusID(id);

		this.setScountCapitalShipHPFill(hpFill);

		this.skillPointLabel.text = skillPointMax.ToString();
		this.skillPointMax = skillPointMax;

		scountSkillIconItem.gameObject.SetActive(true);
		int i = 0;
		if (skills != null)
		{
			// Skills fill the icon points in order, and the count placed sets the connecting line
			// width.
			foreach (var skill_id in skills)
			{
				Transform g = Instantiate(scountSkillIconItem) as Transform;
				g.FindChild<UISprite>("Sprite (icon)").spriteName = UISystem.iconFromStatusID(skill_id);
				g.parent = scountSkillsIconPoints[i];
				g.localScale = scountSkillIconItem.localScale;
				g.localPosition = Vector3.zero;
				i++;
			}
		}
		scountSkillIconItem.gameObject.SetActive(false);
		this.setSountSkillIconLine(i);


	}
	/// <summary>
	/// 解放済みのドローン数
	/// </summary>
	public void setUnlockedDroneCount(int count)
	{
		// -- notice -- 解放済のドローン数 が３以下の場合はドローン選択に関する表示を消す


		if (MAX_SELECTABLE_DRONE >= count) {
			// The label is only ever hidden here and is never shown again.
			selectDroneLabel.SetActive(false);
		}

		for (int i = 0; i < selectedDronePoints.Length; i++) {
			// Shows the first count frames, e.g. count 2 shows frames 0 and 1 and hides the rest.
			if (i < count) {
				selectedDronePoints[i].gameObject.SetActive(true);
			} else {
				selectedDronePoints[i].gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// ドローン選択状態などの配置を更新
	/// </summary>
	public void setSelectedDroneCount(int count)
	{
		for (int i = 0; i < selectedDronePoints.Length; i++)
		{
			if (i < count)
			{
				selectedDronePoints[i].spriteName = "Battle_Frame_Drone_On";
			}
			else
			{
				selectedDronePoints[i].spriteName = "Battle_Frame_Drone_Off";
			}
		}
	}
    public void refresh() {

    }

	GameObject setBoundArrow(GameObject go)
	{
		if (go == null) {
			return null;
		}
		var layer = go.layer;
		if (go.activeInHierarchy == false)
		{
			return null;
		}
		// Layer 8 objects are checked by local scale and others by world scale; a scale of (0.1,
		// 0.1, 0.1) gives a sqrMagnitude of 0.03, so no arrow is made.
		if ( layer == 8 ) {
			if (go.transform.localScale.sqrMagnitude < 0.1f) {
				return null;
			}
		} else if (go.transform.lossyScale.sqrMagnitude < 0.1f) {
			return null;
		}
		GameObject arrow = (GameObject)Instantiate(Resources.Load ("Prefabs/tutorial/Panel (bouncingArrow)"));

		// On layer 8 the arrow is parented to the target 80 units above it. On layer 9 it sits
		// under UISystem and follows the target through WorldObjectTrackable. For other layers no
		// parent is set.
		switch (go.layer)
		{
		case 8:
			arrow.transform.parent = go.transform;
			arrow.transform.localPosition = new Vector3(0,80,0);
			break;
		case 9:
			arrow.transform.parent = UISystem.instance.transform;
			var twc = arrow.AddComponent<WorldObjectTrackable>();
			twc.target = go.transform;
			twc.offset = new Vector3(0f,5f,0f);
			break;
		}
		arrow.transform.localScale = Vector3.one;
		arrow.name = "Panel (bouncingArrow)";
		arrow.transform.GetChild(0).gameObject.AddComponent<Bouncable>();
		arrow.GetComponent<UIPanel>().depth = 5;
		return arrow;
	}

	private bool guidAdded = false;
	public void launchCapital()
	{
		// Assumes at least one drone button has already been added, and stores the arrow so
		// buttonClickHandler can destroy it.
		if (enemyData.level <= 2) {
			DroneButton target = droneButtons[0];
			target.overlayTween = DOTween.To(alpha => {
				target.overlaySprite.alpha = alpha;
			}, 0f, skillButtonOverlayMaxAlpha, skillButtonOverlayDuration);
			target.overlayTween.SetEase(skillButtonOverlayEase);
			target.overlayTween.SetLoops(-1, LoopType.Yoyo);
			target.arrow = setBoundArrow(target.gameObject);
		}
	}

}
