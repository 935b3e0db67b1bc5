using UnityEngine;

/// <summary>
/// The research screen's upgrade panel for a drone, ship or mine; its button researches the next
/// level through the unit's Buildable.
/// </summary>
public class UIUnitUpgrade : UISkillWindow
{
	protected override string createName(int id, int level)
	{
		return Localizable.parse("UPGRADE_TITLE").Replace("<structure>", Status.getNameFromID(id)).Replace("<level>", (level + 1).ToString());
	}

	public void displayTouchedUnit(GameObject unit)
	{
		gameObject.SetActive(true);
		displayTouchedSkill(unit.GetComponent<Status>());
	}

	public void upgradeUnit()
	{
		gameObject.SetActive(false);
		status.GetComponent<Buildable>().requestResearch();
	}
}
