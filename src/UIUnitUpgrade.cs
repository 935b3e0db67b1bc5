using UnityEngine;

/// <summary>
/// The upgrade panel for a unit chosen on the research screen or a structure's sub menu; its button
/// researches a drone, skill or mine's next level, or builds a structure's, through its Buildable.
/// </summary>
public class UIUnitUpgrade : UISkillWindow
{
	protected override string createName(int id, int level)
	{
		return Localizable.parse("UPGRADE_TITLE").Replace("<structure>", Status.getNameFromID(id)).Replace("<level>", (level + 1).ToString());
	}

	// The panel's button, as the prefab's click list would call it.
	void Awake()
	{
		EventDelegate.Set(transform.Find("Button (upgradeUnit)").GetComponent<UIButton>().onClick, upgradeUnit);
	}

	public void displayTouchedUnit(GameObject unit)
	{
		gameObject.SetActive(true);
		displayTouchedSkill(unit.GetComponent<Status>());
	}

	// The panel's close button: the upgrade is not made.
	public void close()
	{
		gameObject.SetActive(false);
	}

	public void upgradeUnit()
	{
		UISystem.lessonClick();
		gameObject.SetActive(false);
		if (Status.isResearchable(status.id)) {
			status.GetComponent<Buildable>().requestResearch();
		} else {
			status.GetComponent<Buildable>().requestConstruction();
		}
	}
}
