/*
 * Shows a paged view of VIP level bonuses that starts at the player's current level and lets the
 * user step from 0 to the maximum level. Start loads the pager colors, builds one footer dot per
 * level and then fills the page. Every page change rebuilds the content rows from a hidden label
 * template and refreshes the arrow buttons. The static open method creates the panel under the UI
 * root.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIVipSystemInfo : MonoBehaviour {

	#region SERIALIZE
	[SerializeField]
	private UITable mainTable;

	[SerializeField]
	private UILabel mainContent;

	[SerializeField]
	private UILabel headerLabel;

	[SerializeField]
	private UILabel leftButtonLabel;

	[SerializeField]
	private UILabel rightButtonLabel;

	[SerializeField]
	private UIGrid footerRoot;

	[SerializeField]
	private UISprite footerSprite;

	#endregion
	private List<UISprite> footerList;
	/// <summary>
	/// Shown level; next and prev keep it within 0..maxIndex.
	/// </summary>
	private int index = 0;
	private int maxIndex;
	private ColorSetting pagerColors;

	// Use this for initialization
	void Start () {
		// Entry 1 tints the dot of the shown page and entry 0 tints every other dot.
		pagerColors = SceneSystem.ASSET.preLoadAsset<ColorSetting>("Other/data/PagerColorSetting", AssetSystem.LoadAssetMode.RESOURCES);

		maxIndex = SceneSystem.DATA.vipSystem.maxLevel;
		index = SceneSystem.DATA.vipSystem.level;

		// Must come first, because floorContent iterates footerList.
		createFooter();
		floorContent();
	}

	public void nextIndex()
	{
		if (index < maxIndex)
		{
			++index;
			floorContent();
		}
	}
	public void prevIndex()
	{
		if (index > 0)
		{
			--index;
			floorContent();
		}
	}

	public void close()
	{
		Destroy(this.gameObject);
	}

	private void updateButtonState()
	{
		// Each arrow names the adjacent level, e.g. index 3 with maxIndex 5 gives 2 on the left
		// and 4 on the right; an arrow at the range end is hidden. The label's parent is the
		// button object.
		if (index < 1)
		{
			leftButtonLabel.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			leftButtonLabel.transform.parent.gameObject.SetActive(true);
			leftButtonLabel.text = Localizable.parse("LABEL_VIP_LEVEL").Replace("<level>", (index - 1).ToString());
		}

		if (index >= maxIndex)
		{
			rightButtonLabel.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			rightButtonLabel.transform.parent.gameObject.SetActive(true);
			rightButtonLabel.text = Localizable.parse("LABEL_VIP_LEVEL").Replace("<level>", (index + 1).ToString());
		}
	}

	private void floorContent() {
		for (int i = 0; i < footerList.Count; ++i)
		{
			if (index == i)
			{
				footerList[i].color = pagerColors[1];
			}
			else
			{
				footerList[i].color = pagerColors[0];
			}
		}

		headerLabel.text = Localizable.parse("MSG_VIP_BONUS").Replace("<level>", index.ToString());

		VipMasterData master = SceneSystem.DATA.vipSystem.getMaster(index);

		Transform parent = mainContent.transform;
		// mainContent is the row template and a child of the table, so it is skipped; old rows are
		// deactivated because Destroy only takes effect later, which keeps them out of Reposition.
		foreach (Transform item in mainTable.transform)
		{
			if (item != parent)
			{
				item.gameObject.SetActive(false);
				GameObject.Destroy(item.gameObject);
			}
		}

		// The template is active while cloning so the rows start active, and it is hidden again
		// before the table is laid out.
		mainContent.gameObject.SetActive(true);
		VipMasterData.ShortenData shortenData = null;
		
		// The requirement row is always added; bonus rows appear only for positive values and are
		// named by a fixed number per kind.
		createInstance(Localizable.parse("MSG_REQUIRED_VIP_POINT").Replace("<amount>", master.requirePoint.ToString()), 0);
		
		shortenData = master.getShortenData(VipShortenMode.Construction);
		if (shortenData.value > 0)
		{
			createInstance(formatLocalizeShorten("MSG_VIP_BONUS_SPEED_UP", shortenData), 1);
		}
		
		if (master.resourceGainRate > 0)
		{
			createInstance(formatLocalizeBonus("MSG_VIP_BONUS_RESOURCE" , master.resourceGainRate), 4);
		}

		if (master.paidItemBonus > 0)
		{
			createInstance(formatLocalizeBonus("MSG_VIP_BONUS_DIAMOND", master.paidItemBonus), 5);
		}

		if (master.buyQuartzCount > 0)
		{
			createInstance(formatLocalizeBonus("MSG_VIP_BONUS_QUARTZ_MERCHANT", master.buyQuartzCount), 6);
		}

		mainContent.gameObject.SetActive(false);
		mainTable.Reposition();

		updateButtonState();
	}

	private void createFooter()
	{
		footerList = new List<UISprite>();

		// Same pattern as the rows: the template is active for cloning and hidden afterwards.
		footerSprite.gameObject.SetActive(true);
		// <= gives maxIndex+1 dots, e.g. maxIndex 10 yields 11.
		for (int i = 0; i <= maxIndex; ++i)
		{
			UISprite work = GameObject.Instantiate(footerSprite) as UISprite;
			work.transform.parent = footerRoot.transform;
			work.transform.ResetLocalRTS();

			work.name = i.ToString();
			footerList.Add(work);
		}
		footerSprite.gameObject.SetActive(false);

		footerRoot.Reposition();
	}

	private void createInstance(string text, int contentIndex) {
		UILabel work = (UILabel)GameObject.Instantiate(mainContent);
		work.text = text;

		work.transform.parent = mainTable.transform;
		work.transform.ResetLocalRTS();

		work.name = contentIndex.ToString();
	}

	private string formatLocalizeShorten(string localizeKey, VipMasterData.ShortenData shortenData) {
		string localize = Localizable.parse(localizeKey);

		// Both values are negated before formatting, e.g. an interval of 60 becomes a span of -60
		// seconds.
		System.TimeSpan time1 = System.TimeSpan.FromSeconds(-shortenData.interval);
		System.TimeSpan time2 = System.TimeSpan.FromSeconds(-shortenData.value);

		return localize
			.Replace("<interval>", TimeSystem.timeSpanToTime(time1, false))
			.Replace("<value>", TimeSystem.timeSpanToTime(time2, false));
	}

	private string formatLocalizeBonus(string localizeKey, int bonus) {
		string localize = Localizable.parse(localizeKey);
		
		return localize.Replace("<bonus>", bonus.ToString());
	}

	public static void open()
	{
		Transform uiTransform = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (vipInfo)", AssetSystem.LoadAssetMode.RESOURCES);
		Transform clone = (Transform)GameObject.Instantiate(uiTransform);
		clone.parent = UISystem.instance.transform;
		clone.ResetLocalRTS();
	}
}
