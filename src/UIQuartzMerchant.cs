/*
 * Runs the quartz merchant panel. open instantiates it under the UI root, stores it in the static
 * instance, fills it through refresh and pushes a blocking UI entry that myDestroy pops. buy and
 * close share a gate on the pending request's sequence ID. Update keeps the limit countdown
 * current and closes the panel once the last-purchase effect has ended.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIQuartzMerchant : MonoBehaviour
{
    private const string PREFAB_PATH = "Prefabs/ui/Panel (quartzMerchant)";
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private UILabel messageLabel;
    [SerializeField]
    private UILabel buyCountLabel;
    [SerializeField]
    private UILabel limitTitleLabel;
    [SerializeField]
    private UILabel limitLabel;
    [SerializeField]
    private UILabel detailLabel;
    [SerializeField]
    private UITexture boxTexture;
    private QuartzGachaEffect gachaEffect;
    public static Transform instance = null;
    private DateTime limitDateDisp = DateTime.UtcNow;
    /// <summary>
    /// -1 means no request is outstanding; otherwise this holds the ID returned by buyQuartz.
    /// </summary>
    private int seqID = -1;

    private void Awake()
    {
        this.gachaEffect = base.GetComponent<QuartzGachaEffect>();
    }

    public void buy()
    {
        bool flag = false;
        // A new purchase is sent only when none is pending or the pending one reports sent, so
        // taps made while waiting are dropped.
        if (this.seqID != -1)
        {
            if (WebSocketSystem.isSent(this.seqID))
            {
                flag = true;
                this.seqID = -1;
            }
        }
        else
        {
            flag = true;
        }
        if (!flag)
        {
            return;
        }
        this.seqID = SceneSystem.DATA.buyQuartz();
    }

    public void close()
    {
        bool flag = false;
        // Closing waits on the same pending purchase as buy, so the panel is not destroyed while
        // that request has not been sent.
        if (this.seqID != -1)
        {
            if (WebSocketSystem.isSent(this.seqID))
            {
                flag = true;
                this.seqID = -1;
            }
        }
        else
        {
            flag = true;
        }
        if (!flag)
        {
            return;
        }
        this.myDestroy();
    }

    private IEnumerator changePattern(int imageType)
    {
        // For example, imageType 2 loads "UITextures/quartz/Element_Img_Box_2" from Resources.
        string asset = "UITextures/quartz/Element_Img_Box_" + imageType.ToString();
        // The texture is assigned only after the asynchronous preload finishes.
        yield return this.StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(asset, typeof(Texture), AssetSystem.LoadAssetMode.RESOURCES));
        this.boxTexture.mainTexture = SceneSystem.ASSET.getLoadedAsset(asset) as Texture;
    }

    private void myDestroy()
    {
        UnityEngine.Object.Destroy(base.gameObject);
        UIQuartzMerchant.instance = null;
        UISystem.popBlockingUI();
    }

    public static void open()
    {
        Transform transform = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (quartzMerchant)", AssetSystem.LoadAssetMode.RESOURCES);
        UIQuartzMerchant.instance = UnityEngine.Object.Instantiate<Transform>(transform);
        UIQuartzMerchant.instance.parent = UISystem.instance.transform;
        TransformExtends.ResetLocalRTS(UIQuartzMerchant.instance);
        // An empty type fills the labels without playing the purchase effect. refresh uses
        // gachaEffect, which Awake sets.
        UIQuartzMerchant.instance.GetComponent<UIQuartzMerchant>().refresh(string.Empty);
        UIQuartzMerchant.instance.GetComponent<QuartzGachaEffect>().setTextureBoxImageType(SceneSystem.DATA.elementSystem.merchantData.imageType);
        UISystem.pushBlockingUI();
    }

    public void refresh(string buyQuartzType)
    {
        ElementSystem.QuartzMerchant merchantData = SceneSystem.DATA.elementSystem.merchantData;
        this.limitDateDisp = merchantData.limitDate;
        if (merchantData.price < 0)
        {
            this.gachaEffect.isLastGacha = true;
        }
        else
        {
            this.priceLabel.text = merchantData.price.ToString();
            this.buyCountLabel.text = merchantData.buyCount + " / " + SceneSystem.DATA.vipSystem.buyQuartzCount;
            // Keys are numbered by the next purchase, so buyCount 2 selects
            // "MSG_QUARTZ_MERCHANT_3" and "MSG_QUARTZ_GUARANTEE_3".
            this.messageLabel.text = Localizable.parse("MSG_QUARTZ_MERCHANT_" + (merchantData.buyCount + 1));
            this.detailLabel.text = Localizable.parse("MSG_QUARTZ_GUARANTEE_" + (merchantData.buyCount + 1));
            base.StartCoroutine(this.changePattern(merchantData.imageType));
            // Calling Update directly sets the limit labels now instead of on the next frame.
            this.Update();
        }
        if (!string.IsNullOrEmpty(buyQuartzType))
        {
            this.gachaEffect.setBuyQuartzType(buyQuartzType);
            this.gachaEffect.playEffect();
        }
    }

    private void Update()
    {
        // A negative span means the limit is still ahead, e.g. -90 seconds when 90 remain, and the
        // labels show it. At or past the limit they are hidden.
        TimeSpan span = DateTime.UtcNow - this.limitDateDisp.ToUniversalTime();
        if (span.TotalSeconds < 0.0)
        {
            this.limitLabel.text = TimeSystem.timeSpanToTime(span, true);
            this.limitTitleLabel.gameObject.SetActive(true);
            this.limitLabel.gameObject.SetActive(true);
        }
        else
        {
            this.limitTitleLabel.gameObject.SetActive(false);
            this.limitLabel.gameObject.SetActive(false);
        }
        if (this.gachaEffect.isLastGachaEnd)
        {
            this.myDestroy();
        }
    }
}
