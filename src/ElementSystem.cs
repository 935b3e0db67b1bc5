using System;
using SimpleJSON;

/// <summary>
/// The player's elements, quartzes, refinery generation and quartz merchant.
/// Master data: Settings "elementSystem" {quartzToElement, battleDropQuartzMin, battleDropQuartzMax,
/// genTime [seconds per element level, from level 1]}. Player data: player "elementSystem"
/// {elements (ElementBoard's json), quartzes {"&lt;color&gt;&lt;level&gt;": count}, generating (ElementGenerationData's
/// json, absent when none), merchant {limitDate, price, buyCount, imageType}}. The refinery's level
/// decides the highest element level it makes (StructureLevel.elementLevel).
/// </summary>
public class ElementSystem
{
	public class QuartzMerchant
	{
		public DateTime limitDate = DateTime.MinValue;
		/// <summary>
		/// Negative once the last purchase is made.
		/// </summary>
		public int price;
		public int buyCount;
		public int imageType;
	}

	public ElementBoard elementBoard = new ElementBoard();
	public ElementGenerationData generating = new ElementGenerationData();
	public QuartzMerchant merchantData = new QuartzMerchant();

	public int elementMaxLevel;
	/// <summary>
	/// Quartzes of one color and level that make one element.
	/// </summary>
	public int quartzToElement;
	public int battleDropQuartzMin;
	public int battleDropQuartzMax;

	int[] genTimes = new int[0];
	JSONNode quartzes;

	public void initializeMasterFromDataList()
	{
		JSONNode master = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["elementSystem"];
		quartzToElement = master["quartzToElement"].AsInt;
		battleDropQuartzMin = master["battleDropQuartzMin"].AsInt;
		battleDropQuartzMax = master["battleDropQuartzMax"].AsInt;
		JSONNode times = master["genTime"];
		genTimes = new int[times.Count];
		for (int i = 0; i < genTimes.Length; i++) {
			genTimes[i] = times[i].AsInt;
		}
		elementMaxLevel = genTimes.Length;
	}

	public void refreshFromPlayerData()
	{
		JSONNode data = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["elementSystem"];
		elementBoard.setFromJson(data["elements"] == null ? new JSONClass() : data["elements"]);
		quartzes = data["quartzes"];
		generating = new ElementGenerationData();
		if (data["generating"] != null) {
			generating.setFromJson(data["generating"]);
		}
		merchantData = new QuartzMerchant();
		JSONNode merchant = data["merchant"];
		if (merchant != null) {
			merchantData.limitDate = TimeSystem.parseDateTime(merchant["limitDate"].Value);
			merchantData.price = merchant["price"].AsInt;
			merchantData.buyCount = merchant["buyCount"].AsInt;
			merchantData.imageType = merchant["imageType"].AsInt;
		}
	}

	/// <summary>
	/// The merchant sells while its visit lasts, its last purchase is not made and the VIP level
	/// allows another purchase.
	/// </summary>
	public bool canBuyQuartzFlag
	{
		get {
			return merchantData.limitDate > TimeSystem.UtcNow && merchantData.price >= 0
				&& merchantData.buyCount < SceneSystem.DATA.vipSystem.buyQuartzCount;
		}
	}

	public ElementGenerationState getGenerationState()
	{
		if (!generating.initialized) {
			return ElementGenerationState.NonGeneration;
		}
		return TimeSystem.UtcNow < generating.refineEnd ? ElementGenerationState.Generating : ElementGenerationState.Generated;
	}

	JSONNode refineryEntry()
	{
		JSONNode layout = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["layout"];
		for (int i = 0; i < layout.Count; i++) {
			if (layout[i]["id"].AsInt == Status.ID_ELEMENT_REFINERY) {
				return layout[i];
			}
		}
		return null;
	}

	public bool existElementRefinery()
	{
		return refineryEntry() != null;
	}

	public bool isBuildingElementRefinery()
	{
		JSONNode entry = refineryEntry();
		return entry != null && !TimeSystem.timeInPast(entry["built"].Value);
	}

	/// <summary>
	/// The highest element level the refinery makes now; a level under construction does not count
	/// yet.
	/// </summary>
	public int getCanGenarateElementLevel()
	{
		JSONNode entry = refineryEntry();
		if (entry == null) {
			return 0;
		}
		int level = entry["level"].AsInt;
		if (isBuildingElementRefinery()) {
			level--;
		}
		return level <= 0 ? 0 : (int)StructureMap.getLevel(Status.ID_ELEMENT_REFINERY, level).elementLevel;
	}

	/// <summary>
	/// The refinery level that makes elements of the level, or -1 when none does.
	/// </summary>
	public int getRequireElementRefineryLevel(int elementLevel)
	{
		StructureLevel[] levels = StructureMap.getLevels(Status.ID_ELEMENT_REFINERY);
		for (int i = 0; i < levels.Length; i++) {
			if (levels[i].elementLevel >= elementLevel) {
				return i + 1;
			}
		}
		return -1;
	}

	public int getElementGenTime(int level)
	{
		return genTimes[level - 1];
	}

	public int hasQuartzCount(string color, int level)
	{
		return quartzes[color + level].AsInt;
	}

	/// <summary>
	/// How many elements of the color the quartzes make at the levels the refinery allows.
	/// </summary>
	public int getGeneretableQuartzCount(string color)
	{
		int count = 0;
		int maxLevel = getCanGenarateElementLevel();
		for (int level = 1; level <= maxLevel; level++) {
			count += hasQuartzCount(color, level) / quartzToElement;
		}
		return count;
	}

	public bool canGenerationElement()
	{
		if (!existElementRefinery() || isBuildingElementRefinery() || getGenerationState() != ElementGenerationState.NonGeneration) {
			return false;
		}
		foreach (string color in ElementColor.enumable()) {
			if (getGeneretableQuartzCount(color) > 0) {
				return true;
			}
		}
		return false;
	}

	public static string getQuartzTexturePath(string color, int level)
	{
		return "UITextures/quartz/Element_img_Quartz_" + color + "_" + level;
	}

	public static string getQuartzIconSpriteName(string color, int level)
	{
		return string.Format("Common_Icon_Quartz_{0}_{1}", color, level);
	}
}
