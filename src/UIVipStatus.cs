/*
 * Displays VIP level, points toward the next level and a gauge. Colors are applied once in Start
 * from a loaded color setting, and refresh rewrites the text and fill whenever VIP data refreshes
 * while the component is enabled.
 */
using UnityEngine;

public class UIVipStatus : MonoBehaviour
{
    [SerializeField]
    UILabel levelLabel;
    [SerializeField]
    UILabel nextPointLabel;
    [SerializeField]
    UISprite gaugeSprite;
    [SerializeField]
    UISprite gaugeDecorationSprite;

    ColorSetting colorSetting;

    void OnEnable()
    {
        // Refreshes that happen while disabled are missed, and re-enabling does not redraw, so
        // values stay stale until the next refresh event.
        SceneSystem.DATA.vipSystem.onPlayerDataRefresh += refresh;
    }

    void OnDisable()
    {
        SceneSystem.DATA.vipSystem.onPlayerDataRefresh -= refresh;
    }

    void Start()
    {
        colorSetting = SceneSystem.ASSET.preLoadAsset<ColorSetting>(
            "Other/data/vipColorSetting",
            AssetSystem.LoadAssetMode.RESOURCES);
        levelLabel.color = colorSetting[1];
        gaugeSprite.color = colorSetting[0];
        gaugeDecorationSprite.color = colorSetting[0];

        refresh(SceneSystem.DATA.vipSystem);
    }

    public void refresh(VipSystem vipSystem)
    {
        levelLabel.text = Localizable.parse("LABEL_VIP") + " " + vipSystem.level;
        nextPointLabel.text = string.Format("{0} / {1}", vipSystem.point, vipSystem.nextLevelPoint);
        gaugeSprite.fillAmount = vipSystem.pointProgress;
    }

    public void openVipInfo()
    {
        UIVipSystemInfo.open();
    }
}
