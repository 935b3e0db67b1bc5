/*
 * Shows a read-only panel for a skill. Open creates the panel and passes it the touched Status,
 * and updateDisplay adds the description text and shows the bonus caption only when the inherited
 * status list reports a bonus.
 */
using UnityEngine;

public class UISkillInfo : UISkillWindow {
	[SerializeField]
	private UILabel descLabel;
	[SerializeField]
	private GameObject bonusCaption;

	protected override string createName(int id, int level)
	{
		// The level is appended to the name, so level 3 gives "<name> (lv.3)".
		return Status.getNameFromID (id) + string.Format (" (lv.{0})", level);
	}

	public static void Open(Status status){
		GameObject skillInfo = SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (skillInfo)");
		skillInfo.GetComponent<UISkillInfo>().displayTouchedSkill(status);
	}
	
	protected override void updateDisplay (Status status)
	{
		base.updateDisplay (status);
		descLabel.text = Status.getInfoDescFromID (status.id);
		bonusCaption.SetActive (statusList.existBonus);
	}
}
