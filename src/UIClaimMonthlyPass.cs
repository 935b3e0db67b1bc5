/*
 * Popup for collecting the daily monthly-pass reward. open instantiates the prefab under the UI
 * root. Start shows the daily amount and, when the pass can be repurchased, the remaining days.
 * Update closes the popup as soon as no reward can be claimed, so it also disappears if the claim
 * becomes unavailable elsewhere.
 */
using UnityEngine;

public class UIClaimMonthlyPass : MonoBehaviour {

	private const string PREFAB_PATH = "Prefabs/ui/Panel (monthlyPassClaim)";

	[SerializeField] UILabel amountLabel;

	[SerializeField] GameObject remainingRoot;
	[SerializeField] UILabel remainingDaysLabel;

	void Start()
	{
		var data = SceneSystem.DATA.monthlyPassSystem;

		if(data.canRepurchasePass())
		{
			remainingRoot.SetActive(true);
			remainingDaysLabel.text = Localizable.parse ("MSG_MONTHLY_PASS_DAYS_REMAINING").Replace ("<day>",data.getRemainingDays().ToString());
		}
		else
		{
			remainingRoot.SetActive(false);
		}

		amountLabel.text = data.amountPerDay.ToString();
	}

	void Update()
	{
		var data = SceneSystem.DATA.monthlyPassSystem;
		if(!data.canClaimReward())
		{
			close();
		}
	}

	public void close()
	{
		Destroy(gameObject);
	}

	public void claim()
	{
		var data = SceneSystem.DATA.monthlyPassSystem;
		// Rechecked at click time, so a click when nothing is claimable does nothing.
		if(data.canClaimReward())
		{
			SceneSystem.DATA.claimMonthlyPassReward();
		    close();
		}
	}

	public static void open()
	{
		var ret = SceneSystem.ASSET.preLoadAsset<Transform>(PREFAB_PATH, AssetSystem.LoadAssetMode.RESOURCES);
		var obj = Instantiate(ret) as Transform;
		obj.parent = UISystem.instance.transform;
		obj.ResetLocalRTS();
	}
}
