/*
 * Builds the list of quartz entries for the selected color tab. Each tab change clears the table,
 * clones the template once per element level, refreshes three badge categories and remembers the
 * tag. Start moves lastSelectedTag to the first color with generatable quartz, unless the current
 * color already has some.
 */
using UnityEngine;

public class UIQuartzList : MonoBehaviour
{
    [SerializeField]
    UIQuartz cloneBase;
    [SerializeField]
    UITable table;
    [SerializeField]
    UITabController tabController;
    public string lastSelectedTag = "r";

    void Start()
    {
        setGeneratableTab();
    }

    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so only an enabled list rebuilds on tab
        // changes.
        tabController.onTabChanged += onTabChanged;
        tabController.setActiveFromTag(lastSelectedTag);
    }
    void OnDisable()
    {
        tabController.onTabChanged -= onTabChanged;
    }
    void onTabChanged(UITabController tabCon)
    {
        createQuartzes(tabCon.currentTag);
        lastSelectedTag = tabCon.currentTag;
        BadgeDisplayable.refreshWithCategory(301);
        BadgeDisplayable.refreshWithCategory(302);
        BadgeDisplayable.refreshWithCategory(303);
    }
    void createQuartzes(string color)
    {
        // Every child except the template is destroyed. The template is activated only while
        // cloning so the copies start active, and is hidden again afterwards.
        table.transform.DesroyChildGameObject(new Transform[] { cloneBase.transform });
        cloneBase.gameObject.SetActive(true);
        ElementSystem es = SceneSystem.DATA.elementSystem;
        int generateLevel = es.getCanGenarateElementLevel();
        // One entry is made for each level from 1 to elementMaxLevel; the quartz count, generation
        // time and required amount all come from the element system.
        for (int lv = 1; lv <= es.elementMaxLevel; lv++)
        {
            var obj = (UIQuartz)Instantiate(cloneBase);
            obj.setData(color, lv, es.hasQuartzCount(color, lv), es.getElementGenTime(lv), es.quartzToElement);
            obj.setButtonActive(lv <= generateLevel);
            obj.transform.parent = cloneBase.transform.parent;
            obj.transform.ResetLocalRTS();
        }
        cloneBase.gameObject.SetActive(false);
        table.repositionNow = true;
    }
    public void setGeneratableTab()
    {
        ElementSystem es = SceneSystem.DATA.elementSystem;
        // The current tag is kept if it can generate anything; otherwise the first color in
        // enumeration order with a positive count wins, and if none has one the tag stays
        // unchanged.
        if (es.getGeneretableQuartzCount(lastSelectedTag) > 0)
        {
            return;
        }
        foreach (var col in ElementColor.enumable())
        {
            if (es.getGeneretableQuartzCount(col) > 0)
            {
                lastSelectedTag = col;
                break;
            }
        }
    }
}
