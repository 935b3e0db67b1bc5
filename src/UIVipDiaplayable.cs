/*
 * Shows a VIP time reduction for one id and mode. create instantiates the prefab under a parent
 * and stores both keys, Start renders the current value and subscribes to VIP data refreshes, and
 * OnDestroy unsubscribes. playShortenEffect finds a live instance by the same keys to play an
 * effect over it.
 */
using UnityEngine;
using System;

public class UIVipDiaplayable : MonoBehaviour
{
    [SerializeField]
    UILabel label;

    string _id;
    VipShortenMode mode;

    public static UIVipDiaplayable create(string _id, VipShortenMode mode, Transform parent)
    {
        var prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (vipDiaplayble)", AssetSystem.LoadAssetMode.RESOURCES);
        var gameObject = Instantiate(prefab) as GameObject;
        gameObject.transform.parent = parent;
        gameObject.transform.ResetLocalRTS();
        var result = gameObject.GetComponent<UIVipDiaplayable>();
		result._id = _id;
        result.mode = mode;
        return result;
    }

    public static void playShortenEffect(string _id, VipShortenMode mode)
    {
        var diaplayables = GameObject.FindObjectsOfType<UIVipDiaplayable>();
        foreach (var diaplayable in diaplayables)
        {
            // Only the first instance matching both id and mode gets the effect; if none match,
            // nothing is spawned.
            if (diaplayable._id == _id && diaplayable.mode == mode)
            {
                var prefab = SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/effects/Home/Eff_Home_VIP", AssetSystem.LoadAssetMode.RESOURCES);
                var effect = Instantiate(prefab) as GameObject;
                effect.transform.parent = UISystem.instance.statusDisplayContainer.transform;
                effect.transform.position = diaplayable.transform.position;
                effect.transform.localScale = Vector3.one * 1.06383f;
                Destroy(effect, 1);
                break;
            }
        }
    }

    void Start()
    {
        refresh(SceneSystem.DATA.vipSystem);
        SceneSystem.DATA.vipSystem.onPlayerDataRefresh += refresh;
    }

    void OnDestroy()
    {
        SceneSystem.DATA.vipSystem.onPlayerDataRefresh -= refresh;
    }

    void refresh(VipSystem vipSystem)
    {
        if (vipSystem.canShorten(mode))
        {
            // A shorten value of 300 becomes a span of minus five minutes before formatting; the
            // label text then gets its own leading minus.
            var span = TimeSpan.FromSeconds(-vipSystem.getShortenValue(mode));
            label.text = "-" + TimeSystem.timeSpanToTime(span, false);
            gameObject.SetActive(true);
        }
        else{
            // Hiding the object keeps the subscription made in Start, so a later refresh can show
            // it again.
            gameObject.SetActive(false);
        }
    }
}
