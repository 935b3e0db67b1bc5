using UnityEngine;

/// <summary>
/// The research screen's info panel for a drone, ship or mine: the skill info window shown for a unit.
/// </summary>
public class UIUnitInfo : UISkillInfo
{
	public void displayTouchedUnit(GameObject unit)
	{
		gameObject.SetActive(true);
		displayTouchedSkill(unit.GetComponent<Status>());
	}

	// The panel's close button.
	public void close()
	{
		gameObject.SetActive(false);
	}
}
