/*
 * Switches among tabs that each pair a UITab with an optional panel. A click or a tag turns the
 * matching tab on and shows its panel, turns every other tab off and hides its panel, records the
 * tag as currentTag, then raises onTabChanged.
 */
using UnityEngine;

public class UITabController : MonoBehaviour
{
    [SerializeField]
    TabPanelPair[] tabs;

    public event System.Action<UITabController> onTabChanged;

    public string currentTag { get; private set; }

    public void onTabClick(){
        // Relies on UIButton.current, so this must run inside a UIButton click callback; the
        // clicked tab is found by comparing GameObjects with each pair's tab.
        GameObject target = UIButton.current.gameObject;
        foreach(var pair in tabs){
            if(target == pair.tab.gameObject){
                this.currentTag = pair.tag;
                pair.tab.on();
                if(pair.panel != null){
                    pair.panel.SetActive(true);
                }
            }else{
                pair.tab.off();
                if(pair.panel != null){
                    pair.panel.SetActive(false);
                }
            }
        }

        if (onTabChanged != null)
        {
            onTabChanged(this);
        }
    }

    public void setActiveFromTag(string tag){
        foreach (var pair in tabs)
        {
            // An unknown tag turns every tab off and hides every panel, yet currentTag keeps its
            // old value and onTabChanged still fires.
            if (tag == pair.tag)
            {
                this.currentTag = pair.tag;
                pair.tab.on();
                if (pair.panel != null)
                {
                    pair.panel.SetActive(true);
                }
            }
            else
            {
                pair.tab.off();
                if (pair.panel != null)
                {
                    pair.panel.SetActive(false);
                }
            }
        }

        if (onTabChanged != null)
        {
            onTabChanged(this);
        }
    }

    [System.Serializable]
    public class TabPanelPair{
        public string tag;
        public UITab tab;
        public GameObject panel;
    }
}
