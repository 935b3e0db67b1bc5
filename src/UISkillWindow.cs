using UnityEngine;

/// <summary>
/// Window describing one status (name, icon and stat rows); subclasses choose the title and add
/// their own rows.
/// </summary>
public abstract class UISkillWindow : MonoBehaviour
{
	[SerializeField]
	protected UILabel nameLabel;
	[SerializeField]
	protected UISprite iconSprite;
	[SerializeField]
	protected UIStatusInfoList statusList;

	protected Status status;

	protected abstract string createName(int id, int level);

	public void displayTouchedSkill(Status status)
	{
		this.status = status;
		updateDisplay(status);
	}

	protected virtual void updateDisplay(Status status)
	{
		nameLabel.text = createName(status.id, status.level);
		iconSprite.spriteName = UISystem.iconFromStatusID(status.id);
		statusList.updateStatusViews(status.id, status);
	}
}
