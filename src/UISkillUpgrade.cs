/*
 * Shows the upgrade panel for a skill's next level. Open creates the panel and passes it the
 * touched Status. updateDisplay fills the name, icon, cost, time and gem price before the base
 * update runs. The two button handlers start research, normal or instant, on the inherited status
 * and then close the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISkillUpgrade : UISkillWindow {
	protected override string createName(int id, int level)
	{
		// The title shows the level the upgrade reaches, so at level 2 the <level> token becomes
		// 3.
		return Localizable.parse("UPGRADE_TITLE").Replace("<structure>", Status.getNameFromID (id)).Replace ("<level>", (level  + 1).ToString ());
	}

	protected override void updateDisplay (Status status)
	{
		nameLabel.text = createName(status.id, status.level);
		iconSprite.spriteName = UISystem.iconFromStatusID(status.id);
		floodUpgradeData(status);
		base.updateDisplay(status);
	}
	
	private void floodUpgradeData(Status status)
	{
		// This is the data for the next level. When it is null, the cost list gets an empty
		// dictionary and the time and gem labels are left unchanged.
		SkillLevel level = SkillMap.getLevel(status.id, status.level + 1);
		Dictionary<string, int> dic = new Dictionary<string, int> ();
		if (level != null && level.researchCost > 0)
		{
			dic.Add("resource1", level.researchCost);
		}
		transform.GetComponentInChildren<ResourceCostList> ().updateView (dic);
		if(level != null) {
			transform.FindChild("Label (time)").GetComponent<UILabel>().text = TimeSystem.secondsToTime(level.researchTime);
		}
		
		// The gem price adds the diamond cost of the Buildable's build time to the cost of its
		// three next-level costs. refresh is called before those values are read.
		if(level != null && level.researchTime > 0)
		{
			status.gameObject.GetComponent<Buildable>().refresh();
			int cost1 = status.gameObject.GetComponent<Buildable>().nextLevelCost1;
			int cost2 = status.gameObject.GetComponent<Buildable>().nextLevelCost2;
			int cost3 = status.gameObject.GetComponent<Buildable>().nextLevelCost3;
			int totalGems = DataSystem.calcDiamondCostOfTime(status.gameObject.GetComponent<Buildable>().buildTime);
			totalGems += DataSystem.calcDiamondCostOfResource1(cost1);
			totalGems += DataSystem.calcDiamondCostOfResource2(cost2);
			totalGems += DataSystem.calcDiamondCostOfResource3(cost3);

			var gemsLabel = transform.FindChild<UILabel>("GameObject (gems)/Label (gems)");
			
			// Without the gems label nothing is written, and the method ends here.
			if (gemsLabel == null){return;}
			
			gemsLabel.text = string.Empty + totalGems;
		}
	}

	public static void Open(Status status){
		GameObject skillUpgrade = SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (skillUpgrade)");
		skillUpgrade.GetComponent<UISkillUpgrade>().displayTouchedSkill(status);
	}
	
	public void upgradeSkill()
	{
		ResearchFacility.beginResearch(status);
		// The panel closes right after research starts, so each start needs a fresh Open.
		GetComponent<UIClosable>().Close();
	}

	public void instantUpgradeSkill()
	{
		ResearchFacility.beginResearchWithInstant(status);
		GetComponent<UIClosable>().Close();
	}
}
