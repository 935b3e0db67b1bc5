/*
 * One quartz entry in the element generation list. setData fills the count, level, duration and
 * icons, and keeps color, level, count and require for onClick. onClick checks the conditions in a
 * fixed order and starts generation only when all of them pass, then switches to the REFINE tab.
 */
using UnityEngine;
using System;

public class UIQuartz : MonoBehaviour
{
    int level;
    [SerializeField]
    UILabel quartzCountLabel;
    [SerializeField]
    UILabel levelLabel;
    [SerializeField]
    UILabel timeLabel;
    [SerializeField]
    UISprite elementSprite;
    [SerializeField]
    UISprite quartzSprite;
    [SerializeField]
    UITabController tabController;
    [SerializeField]
    UIButton button;

    string color = String.Empty;
    int require = 5;
    int count = 5;
    public void setData(string color, int level, int count, int time, int require)
    {
        // Example: count 3 with require 5 shows the count in red as [FF0000]3[-]/5, while 5 or
        // more shows plain 5/5.
        if (count >= require)
        {
            quartzCountLabel.text = string.Format("{0}/{1}", count, require);
        }
        else
        {
            quartzCountLabel.text = string.Format("[FF0000]{0}[-]/{1}", count, require);
        }
        levelLabel.text = Localizable.parse("LABEL_ELEMENT_LEVEL").Replace("<level>", level.ToString());
        // time is in seconds; the span is negated before TimeSystem.timeSpanToTime formats it.
        var span = new TimeSpan(0, 0, time);
        timeLabel.text = TimeSystem.timeSpanToTime(-span, false);
        this.color = color;
        this.level = level;
        this.count = count;
        this.require = require;
        // The object name joins color and level, for example r3 for color r at level 3.
        gameObject.name = color + level;
        elementSprite.spriteName = ElementData.getSpriteName(color, level);
        quartzSprite.spriteName = ElementSystem.getQuartzIconSpriteName(color, level);
    }
    public void setButtonActive(bool flag) {
    }
	public void onClick()
    {
        var state = SceneSystem.DATA.elementSystem.getGenerationState();
        // Checks run in priority order, so only the first failing one is announced: refinery
        // level, quartz count, a generation in progress, an uncollected result, then a refinery
        // upgrade.
        if (level > SceneSystem.DATA.elementSystem.getCanGenarateElementLevel())
        {
            int i = SceneSystem.DATA.elementSystem.getRequireElementRefineryLevel(level);
            UISystem.displayAnnouncement(Localizable.parse("MSG_LEVEL_UP_ELEMENT_STRUCTURE").Replace("<level>", i.ToString()));
        }
        else if (count < require)
        {
            UISystem.displayAnnouncement(Localizable.parse("MSG_NOT_ENOUGH_QUARTZ"));
        }
        else if (state == ElementGenerationState.Generating)
        {
            UISystem.displayAnnouncement(Localizable.parse("MSG_ELEMENT_ALREADY_UNDERWAY"));
        }
        else if (state == ElementGenerationState.Generated)
        {
            UISystem.displayAnnouncement(Localizable.parse("MSG_ELEMENT_ALREADY_COMPLETED"));
        }
        else if (SceneSystem.DATA.elementSystem.isBuildingElementRefinery())
        {
            UISystem.displayAnnouncement(Localizable.parse("MSG_ELEMENT_STRUCTURE_UPGRADING"));
        }
        else
        {
            SceneSystem.DATA.beginElemenetGeneration(color, level);
            tabController.setActiveFromTag("REFINE");
        }
    }

}
