/*
 * Controls the element panel prefab. open loads and instantiates it under the UI root, applies an
 * optional starting tab tag and selects a tab. While enabled, the panel holds one entry on the
 * blocking-UI stack, which is released on disable.
 */
using UnityEngine;
using System;

public class UIElementSystem : MonoBehaviour
{
    public const string PREFAB_NAME = "Prefabs/ui/Panel (element)";
    [SerializeField] UITabController tabController;

    string openTag = "GENERATION";

    void OnEnable()
    {
        UISystem.pushBlockingUI();
        changeTab();
    }
    /// <summary>
    /// Once generation has finished, the REFINE tab is chosen regardless of openTag, which defaults
    /// to GENERATION.
    /// </summary>
    void changeTab() {
        var state = SceneSystem.DATA.elementSystem.getGenerationState();
        if (state == ElementGenerationState.Generated)
        {
            tabController.setActiveFromTag("REFINE");
        }
        else
        {
            tabController.setActiveFromTag(openTag);
        }
    }
    void OnDisable()
    {
        UISystem.popBlockingUI();
    }

    public void close()
    {
        GameObject.Destroy(gameObject);
    }

    public void openHelp()
    {
        UIElementHelp.open();
    }

    static public void open(string openTag)
    {
        var obj = SceneSystem.ASSET.preLoadAsset<Transform>(PREFAB_NAME, AssetSystem.LoadAssetMode.RESOURCES);
        var inst = (Transform)GameObject.Instantiate(obj);
        inst.parent = UISystem.instance.transform;
        inst.ResetLocalRTS();
        var script = inst.GetComponent<UIElementSystem>();
        if (!String.IsNullOrEmpty(openTag))
        {
            script.openTag = openTag;
        }
        // Called again after openTag is set, because OnEnable already ran with the default tag
        // during Instantiate.
        script.changeTab();
    }
}
