/*
 * Shows a world-tracking timer bar for element generation. Start builds the bar under the UI
 * status container and links it to this object. Update polls the element system's generation
 * state, and on each change changeState shows or hides the bar, sets its icon, or plays a
 * completion effect and sound. While generating, Update also refreshes the time label and fill
 * every frame.
 */
using UnityEngine;

public class UIElementRefinery : MonoBehaviour {

    //UI
    ElementGenerationState genState;
    /// <summary>
    /// genState begins as default(ElementGenerationState), so changeState first runs on the first
    /// state that differs from it.
    /// </summary>
    UILabel timeLabel;
    UISprite timeBarSprite;
    UISprite timeBarIconSprite;
    GameObject timeBar;

// Use this for initialization
    void Start () {
	
    createUI();

    }
	
    // Update is called once per frame
    void Update () {
        //check for state change
        ElementGenerationState state = SceneSystem.DATA.elementSystem.getGenerationState();
        if (genState != state)
        {
            genState = state;
            changeState();
        }

        if (genState == ElementGenerationState.Generating)
        {
            ElementGenerationData genData = SceneSystem.DATA.elementSystem.generating;
            // The label gets UtcNow minus refineEnd, which is negative until the end time. The
            // fill is remaining over total: with 600 s total and 240 s elapsed it is 360/600 =
            // 0.6, and it falls to 0 at the end. Equal start and end times divide by zero.
            timeLabel.text = TimeSystem.timeSpanToTime(TimeSystem.UtcNow - genData.refineEnd, false);
            timeBarSprite.fillAmount = (float)((genData.refineEnd - TimeSystem.UtcNow).TotalSeconds / (genData.refineEnd - genData.refineStart).TotalSeconds);
        }
    }

    void changeState()
    {
        switch (genState)
        {
            case ElementGenerationState.Generated:
                    // The effect and sound run once per transition into Generated, not once per
                    // frame.
                    timeBar.SetActive(false);
                    completeEffect(transform);
                break;
            case ElementGenerationState.Generating:
                    timeBar.SetActive(true);
                    // The icon comes from the element currently being generated.
                    timeBarIconSprite.spriteName = SceneSystem.DATA.elementSystem.generating.elementData.getSpriteName();
                break;
            case ElementGenerationState.NonGeneration:
                    timeBar.SetActive(false);
                break;

        }
    }
    void createUI()
    {
        GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (timerBar)", AssetSystem.LoadAssetMode.RESOURCES);
        timeBar = (GameObject)Instantiate(prefab);
        // The bar lives in the UI container, not under this object; its WorldObjectTrackable is
        // what ties it to this transform.
        timeBar.transform.parent = UISystem.instance.statusDisplayContainer.transform;
        timeBar.transform.ResetLocalRTS();

        //connect it.
        WorldObjectTrackable trackable = timeBar.GetComponent<WorldObjectTrackable>();
        trackable.target = transform;

        // These lookups depend on the child names inside the timer bar prefab.
        timeBarIconSprite = timeBar.transform.FindChild<UISprite>("Sprite (icon)");
        timeLabel = timeBar.transform.FindChild<UILabel>("Label (time)");
        timeBarSprite = timeBar.transform.FindChild<UISprite>("Foreground");
        timeBarSprite.fillAmount = 0.0f;
    }

    void completeEffect(Transform effectTarget)
    {
        string effectPath = "Prefabs/effects/Home/Eff_Home_Gem_Complete_3d";

        GameObject completeEffect = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset(effectPath,typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
        // The effect takes this object's name and is destroyed after 3 seconds.
        completeEffect.name = name;
        completeEffect.transform.parent = effectTarget;
        completeEffect.transform.localPosition = Vector3.zero;
        Destroy(completeEffect, 3.0f);

        //Sound
        SoundSystem.playSE(SoundList.SE_CONSTRUCTION_COMPLETE);
    }


}
