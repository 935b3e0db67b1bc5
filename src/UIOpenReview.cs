using UnityEngine;
using System.Collections;

public class UIOpenReview : MonoBehaviour 
{
	[SerializeField]
	UIClosable closable;
	[SerializeField]
	UILocalizable rateUSLocalizable;
	[SerializeField]
	UILocalizable rateButtonRateNeverLocalizable;

	public void onOpenReview()
	{
		StartCoroutine( reviewReward() );
	}

	IEnumerator reviewReward()
	{
		string key = getKey();
		yield return StartCoroutine( SceneSystem.DATA.snsRewardSystem.openSNS( key ) );
		LocalSaveData.isOpenedReview = true;
		closable.Close();
	}

	static string getKey()
	{
#if UNITY_ANDROID
		#if MARKET_AMAZON
			string value = "reviewAmazon";
		#else
			string value = "reviewGooglePlay";
		#endif
#elif UNITY_IPHONE
			string value = "review1st";
#endif
		return value;
	}

	public void onEternalCancel()
	{
		LocalSaveData.isOpenedReview = true;
		closable.Close();
	}

	public void onClickAfter()
	{
		closable.Close();
	}

	public static void openWindow( string type )
	{
		string key = getKey();
		if( SceneSystem.DATA.snsRewardSystem.getEnabled( key ) == false )
		{
			return;
		}
		PlayerInfoData playerData = SceneSystem.DATA.getPlayerInfoData();
		if( playerData.level < 6 )
		{
			return;
		}
		if( LocalSaveData.isOpenedReview )
		{
			return;
		}

		if( LocalSaveData.reviewOpenTimes.checkPast24Hour(type) )
		{
			Debug.Log( "Open Review" );
			LocalSaveData.reviewOpenTimes.SetCurrentTime(type);
			GameObject reviewPrefab = SceneSystem.ASSET.preLoadAsset<GameObject>( "Prefabs/ui/Panel (openReview)", AssetSystem.LoadAssetMode.RESOURCES );
			Transform reviewTransform = GameObject.Instantiate( reviewPrefab.transform ) as Transform;
			reviewTransform.parent = UISystem.instance.transform;
			reviewTransform.localPosition = Vector3.zero;
			reviewTransform.localScale = Vector3.one;

			int amount = SceneSystem.DATA.snsRewardSystem.getAmount( key );
			if( amount <= 0 )
			{
				UIOpenReview review = reviewTransform.GetComponent<UIOpenReview>();
				review.rateUSLocalizable.variable += "_NO_REWARD";
				review.rateButtonRateNeverLocalizable.variable += "_NO_REWARD";
				review.rateUSLocalizable.refresh();
				review.rateButtonRateNeverLocalizable.refresh();
			}
		}
		else
		{
			return;
		}
	}
}
