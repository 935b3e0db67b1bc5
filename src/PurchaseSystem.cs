/*
 * Runs in-app purchases on Android and iOS through their purchase manager plugins, builds the
 * priced product list for the shop, and keeps a PlayerPrefs backup of each receipt. Start hooks
 * the store callbacks, waits for master data, registers the products and opens the store, then
 * resends stored receipts once the scene leaves its initial state. A completed purchase, reached
 * after consumption on Android and directly on iOS, is written to the backup and passed to
 * validateReceiptWithAddItem. consumeBackUp, hooked to VALIDATE_PURCHASE_FINISH_EVENT, removes the
 * matching entry, and isInited gates lookups of store prices.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;


public class PurchaseSystem : MonoBehaviour
{
	/// <summary>
	/// Key of a JSON array of objects holding receipt, an optional signature and itemDetail, one
	/// per purchase awaiting validation.
	/// </summary>
	private const string PLAYERPREF_KEY = "PURCHASE_RECEIPT_BACKUP";

	private RuntimePlatform platform;
	public bool isInited { get; private set;}
	/// <summary>
	/// Set by purchase and cleared by the Android purchase callback or the iOS transaction
	/// callback, whatever their outcome.
	/// </summary>
	public bool purchaseProcessing = false;

	private IEnumerator Start()
	{
		// platform must be set before addCallBacks, which branches on it; on any other platform no
		// store callbacks are hooked.
		platform = Application.platform;
		addCallBacks();
		
		// Waits until the master data slot is filled before hooking validation events, so
		// restoring a backup can read the product list. The login reply that fills it also
		// holds the paid-item list (dataList[(int)DataSystem.DataType.PaidItem]) that the store is set up from.
		while(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] == null){
			yield return null;
		}
		initializeStore();
		
		SceneSystem.DATA.VALIDATE_PURCHASE_FINISH_EVENT += consumeBackUp;
		// restoreBackUp runs only after the scene changes from SCENE_INITIAL, and after
		// consumeBackUp is hooked, so resent receipts can clear their entries when validation
		// finishes.
		while (SceneSystem.SCENE == SceneSystem.SCENE_INITIAL)
		{
			yield return null;
		}
		
		restoreBackUp();
	}

	private void OnDestroy()
	{
		removeCallBacks();
		SceneSystem.DATA.VALIDATE_PURCHASE_FINISH_EVENT -= consumeBackUp;
	}

	/// <summary>
	/// Sets each bonus as the percent of extra amount compared with the origin item's unit price,
	/// and marks the highest-bonus item as bestValue. For example, an origin of 120 for 60 gives a
	/// unitPrice of 2; an item at 600 for 360 then has a basePrice of 300, 60 extra and a bonus of
	/// 20. On ties the earlier item in list order keeps the flag, and the list is walked before
	/// sorting.
	/// </summary>
	private void aggregateBonus(IEnumerable<PaidItemDetail> list)
	{
		PaidItemDetail origin = null;
		foreach (PaidItemDetail item in list)
		{
			if (item.origin == true)
			{
				origin = item;
				break;
			}
		}

		double unitPrice = origin.priceAmount / origin.amount;

		PaidItemDetail bestValue = null;
		foreach (PaidItemDetail item in list)
		{
			// basePrice is truncated to int and the bonus uses integer division, so fractions of a
			// percent are dropped.
			int basePrice = (int)(item.priceAmount / unitPrice);
			int imagine = item.amount - basePrice;

			item.bonus = (imagine * 100) / basePrice;

			if(bestValue == null)
			{
				bestValue = item;
				item.bestValue = true;
			}
			else if(bestValue.bonus < item.bonus)
			{
				bestValue.bestValue = false;
				item.bestValue = true;
				bestValue = item;
			}
		}
	}

	public List<PaidItemDetail> getPaidItemDetails()
	{
		List<PaidItemDetail> result = new List<PaidItemDetail>();
		// These game modes skip the store and price the items from the master estimatedJPY values
		// through getPaidItemDetailDebug, even before isInited is set.
		if (SceneSystem.GAME_MODE == 30
			|| SceneSystem.GAME_MODE == 40
			|| SceneSystem.GAME_MODE == 2)
		{
			JSONNode jsonArray = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PaidItem];
			foreach(JSONNode node in jsonArray.AsArray)
			{
				result.Add(getPaidItemDetailDebug(node["productID"].Value));
			}

			aggregateBonus(result);
			// Sorts ascending by dispOrder using subtraction.
			result.Sort((x, y) =>
			{
				return x.dispOrder - y.dispOrder;
			});

			return result;
		}

		// Before the store is ready the list is empty, so callers get no products rather than
		// unpriced ones.
		if (!isInited)
		{
			return result;
		}

		JSONNode jsonArray1 = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PaidItem];
		foreach(JSONNode node in jsonArray1.AsArray)
		{
			result.Add(getPaidItemDetail(node["productID"].Value));
		}

		aggregateBonus(result);
		result.Sort((x, y) =>
		{
			return x.dispOrder - y.dispOrder;
		});
		return result;
	}

	public void initializeStore()
	{
		addProducts();
		loadStore();
	}

	public void purchase(string SKU)
	{
		// Other platforms ignore the call and leave purchaseProcessing unchanged.
		if (platform == RuntimePlatform.Android)
		{
			purchaseProcessing = true;
			AndroidInAppPurchaseManager.instance.purchase(SKU);
			
		}
		else if (platform == RuntimePlatform.IPhonePlayer)
		{
			purchaseProcessing = true;
			IOSInAppPurchaseManager.instance.buyProduct(SKU);
		}
	}

	private void loadStore()
	{
		if (platform == RuntimePlatform.Android)
		{
			AndroidInAppPurchaseManager.instance.loadStore();
			// On Android, setup completion leads to onBillingConnected and then product retrieval;
			// on iOS, readiness arrives through onStoreKitInitComplete, which addCallBacks hooks.
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += onBillingConnected;
		}
		else if (platform == RuntimePlatform.IPhonePlayer)
		{
			IOSInAppPurchaseManager.instance.loadStore();
		}
	}

	private void addProducts()
	{
		JSONNode jsonArray = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PaidItem];
		foreach (JSONNode json in jsonArray.AsArray)
		{
			// Only entries with a productID and enable set to true are registered with the store.
			if (json["productID"] != null && json["enable"].AsBool) {
				if (platform == RuntimePlatform.Android)
				{
					// ToString on a SimpleJSON string node gives the bare text, as .Value does in
					// the lookups; the IDs sent to the store depend on that.
					AndroidInAppPurchaseManager.Instance.AddProduct(json["productID"].ToString());
				}
				else if (platform == RuntimePlatform.IPhonePlayer)
				{
					IOSInAppPurchaseManager.Instance.addProductId(json["productID"].ToString());
				}
			}
		}
	}
	

	private void addCallBacks()
	{
		if (platform == RuntimePlatform.Android)
		{
			AndroidInAppPurchaseManager.ActionProductPurchased += onProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += onProductConsumed;
		}
		else if (platform == RuntimePlatform.IPhonePlayer)
		{
			IOSInAppPurchaseManager.OnStoreKitInitComplete += onStoreKitInitComplete;
			IOSInAppPurchaseManager.OnTransactionComplete += onTransactionComplete;
		}
	}


	private void removeCallBacks()
	{
		if (platform == RuntimePlatform.Android)
		{
			AndroidInAppPurchaseManager.ActionProductPurchased -= onProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed -= onProductConsumed;
		}
		else if (platform == RuntimePlatform.IPhonePlayer)
		{
			IOSInAppPurchaseManager.OnStoreKitInitComplete -= onStoreKitInitComplete;
			IOSInAppPurchaseManager.OnTransactionComplete -= onTransactionComplete;
		}
	}
	private PaidItemDetail getPaidItemDetailDebug(string productID)
	{
		// Maps the six known product IDs to localization keys for titles. An enabled product ID
		// that matches the master data but is missing from this table makes the indexer throw
		// KeyNotFoundException.
		Dictionary<string, string> keys = new Dictionary<string, string>();
		keys.Add("bbg.diamonds.tier1", "SHOP_PILE_OF_DIAMONDS");
		keys.Add("bbg.diamonds.tier2", "SHOP_BAG_OF_DIAMONDS");
		keys.Add("bbg.diamonds.tier3", "SHOP_SACK_OF_DIAMONDS");
		keys.Add("bbg.diamonds.tier4", "SHOP_BOX_OF_DIAMONDS");
		keys.Add("bbg.diamonds.tier5", "SHOP_CHEST_OF_DIAMONDS");
		keys.Add("bbg.monthlypass", "SHOP_MONTHLY_DIAMOND_PASS");

		PaidItemDetail item = new PaidItemDetail();
		item.productID = productID;

		JSONNode jsonArray = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PaidItem];
		foreach (JSONNode json in jsonArray.AsArray)
		{
			if (json["productID"].Value == productID && json["enable"].AsBool)
			{
				item.setDataFromMasterJSON(json);

				// The price label is built from estimatedJPY with a test marker, and XTS is the
				// ISO 4217 code reserved for testing, so these values are not store prices.
				item.price = "¥" + json["estimatedJPY"].ToString() + "[Test]";
				item.description = string.Empty;
				item.title = Localizable.parse(keys[productID]);
				item.currencyCode = "XTS";
				item.priceAmount = json["estimatedJPY"].AsDouble;
			}
		}

		return item;
	}

	private PaidItemDetail getPaidItemDetail(string productID)
	{
		PaidItemDetail item = new PaidItemDetail();
		item.productID = productID;

		// Before initialization, or when the ID is empty, only productID is filled, and callers
		// see default values for everything else.
		if (!isInited || string.IsNullOrEmpty(productID))
		{
			return item;
		}

		if (platform == RuntimePlatform.Android)
		{
			GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(productID);

			item.price = product.price;
			item.description = product.description;
			item.title = product.description;
			item.currencyCode = product.priceCurrencyCode;
			// Google reports prices in micros, so 1200000000 micros gives 1200.
			item.priceAmount = Convert.ToInt64(product.priceAmountMicros) / (double)1000000;
		}
		else if (platform == RuntimePlatform.IPhonePlayer)
		{
			IOSProductTemplate product = IOSInAppPurchaseManager.instance.GetProductById(productID);

			item.price = product.localizedPrice;
			item.description = product.description;
			item.title = product.description;
			item.currencyCode = product.currencyCode;
			item.priceAmount = Convert.ToDouble(product.price);
		}

		// Master data fields are laid over the store values; when several enabled entries match,
		// the last one wins.
		JSONNode jsonArray = SceneSystem.DATA.dataList[(int)DataSystem.DataType.PaidItem];
		foreach (JSONNode json in jsonArray.AsArray)
		{
			if (json["productID"].Value == productID && json["enable"].AsBool)
			{
				item.setDataFromMasterJSON(json);
			}
		}
		return item;
	}

	private void onTransactionComplete(IOSStoreKitResult response)
	{
		switch (response.State)
		{
		case InAppPurchaseState.Purchased:
		case InAppPurchaseState.Restored:
			// Purchased and Restored both go to backup and validation; Deferred and Failed only
			// clear purchaseProcessing below.
			PaidItemDetail item = getPaidItemDetail(response.ProductIdentifier);
			// Analytics errors are swallowed so that a tracking failure cannot stop the receipt
			// from being backed up and validated.
			try{
				MetapsAnalyticsScript.TrackPurchase(response.ProductIdentifier, Convert.ToDouble(item.priceAmount), item.currencyCode);
			}
			catch(Exception){}
			// The backup is written before validation, so a receipt whose validation never
			// finishes is resent by restoreBackUp on the next start. iOS receipts are stored
			// without a signature.
			backUpPurchaseResult(response.Receipt, null, item);
			SceneSystem.DATA.validateReceiptWithAddItem(item, response.Receipt);
			break;
		case InAppPurchaseState.Deferred:
			break;

		case InAppPurchaseState.Failed:
			break;
		}

		purchaseProcessing = false;
	}
	

	private void onStoreKitInitComplete(ISN_Result result)
	{

		if (result.IsSucceeded)
		{
			isInited = true;
		}
	}


	private void consume(string SKU)
	{
		AndroidInAppPurchaseManager.instance.consume(SKU);
	}

	/// <summary>
	/// On Android a bought product is consumed first; backup and validation happen in
	/// onProcessingConsumeProduct once the consume callback reports success.
	/// </summary>
	private void onProcessingPurchasedProduct( GooglePurchaseTemplate purchase ) 
	{
		consume(purchase.SKU);
	}

	private void onProcessingConsumeProduct( GooglePurchaseTemplate purchase ) {

		PaidItemDetail item = getPaidItemDetail(purchase.SKU);

		try{
			MetapsAnalyticsScript.TrackPurchase(purchase.SKU, Convert.ToDouble(item.priceAmount), item.currencyCode);
		}
		catch(Exception){}
		// Android keeps the purchase's original JSON as the receipt together with its signature,
		// and both are stored for a later resend.
		backUpPurchaseResult(purchase.originalJson, purchase.signature, item);
		SceneSystem.DATA.validateReceiptWithAddItem(item, purchase.originalJson, purchase.signature);
	}

	private void onProductPurchased(BillingResult result)
	{

		if (result.isSuccess)
		{
			onProcessingPurchasedProduct(result.purchase);
		}

		// Cleared whether or not the purchase succeeded.
		purchaseProcessing = false;
	}

	private void onProductConsumed(BillingResult result)
	{

		if (result.isSuccess)
		{
			onProcessingConsumeProduct(result.purchase);
		}
	}

	private void onBillingConnected(BillingResult result)
	{
		// Unsubscribes first so that a later setup event does not start product retrieval again.
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= onBillingConnected;
		
		if (result.isSuccess)
		{
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += onRetrieveProductsFinised;
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
		}
	}

	
	private void onRetrieveProductsFinised(BillingResult result)
	{
		
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= onRetrieveProductsFinised;
		
		if (result.isSuccess)
		{
			// Products that are still owned are consumed here, which sends them through
			// onProductConsumed into backup and validation.
			foreach(GoogleProductTemplate product in AndroidInAppPurchaseManager.instance.inventory.products)
			{
				if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(product.SKU))
				{
					consume(product.SKU);
				}
			}
			
			// isInited is set only when retrieval succeeds; after a failure, store prices stay
			// unavailable.
			isInited = true;
		}
	}

	//validate backup data when open app
	private void restoreBackUp()
	{
		// Each stored entry is sent again for validation, and its itemDetail string is parsed back
		// into an object first.
		string data = PlayerPrefs.GetString(PLAYERPREF_KEY,string.Empty);
		if(string.IsNullOrEmpty(data))
			return ;

		SimpleJSON.JSONNode json = JSON.Parse(data);
		SimpleJSON.JSONArray arrayData = json.AsArray;
		
		for(int i=0; i<arrayData.Count; i++)
		{
			PaidItemDetail item = new PaidItemDetail();
			SimpleJSON.JSONNode itemJson = JSON.Parse(arrayData[i]["itemDetail"].ToString());
			// Entries with fewer keys than KEY_COUNT are removed from storage without being
			// validated.
			if(itemJson.Count < PaidItemDetail.KEY_COUNT){
				//consume received receipt if itemDetail is not contain enough.
				consumeBackUp((string)arrayData[i]["receipt"]);
				continue;
			}
			item.setDataFromJson(itemJson);
			// Only Android purchases store a signature, and its presence selects the
			// three-argument validation call.
			if(arrayData[i]["signature"] == null)
				SceneSystem.DATA.validateReceiptWithAddItem(item, (string)arrayData[i]["receipt"]);
			else
				SceneSystem.DATA.validateReceiptWithAddItem(item, (string)arrayData[i]["receipt"], (string)arrayData[i]["signature"]);

		}
	}

	//consume purchased item from backup data.
	private void consumeBackUp(string receipt)
	{
		string data = PlayerPrefs.GetString(PLAYERPREF_KEY,string.Empty);
		if(string.IsNullOrEmpty(data))
			return ;
		
		SimpleJSON.JSONNode json = JSON.Parse(data);
		// Only the first entry with a matching receipt is removed, and the array is written back
		// and saved even when nothing matched.
		int index = -1;
		for(int i=0; i<json.AsArray.Count; i++)
		{
			if(json.AsArray[i]["receipt"].Value == receipt)
			{
				index = i;
				break;
			}
		}

		if(index != -1){
			json.AsArray.Remove(index);
		}

		PlayerPrefs.SetString(PLAYERPREF_KEY, json.ToString());
		PlayerPrefs.Save();
	}

	private void backUpPurchaseResult(string receipt, string signature, PaidItemDetail itemDetail)
	{
		string data = PlayerPrefs.GetString(PLAYERPREF_KEY,string.Empty);
		SimpleJSON.JSONNode json;
		if(string.IsNullOrEmpty(data))
		{
			json = new SimpleJSON.JSONArray();
		}
		else{
			json = JSON.Parse(data);
		}

		SimpleJSON.JSONClass backUp = new SimpleJSON.JSONClass();
		backUp.Add("receipt", new SimpleJSON.JSONData(receipt));
		// The signature is omitted when it is null or empty, which is what restoreBackUp checks to
		// choose a validation call.
		if(!string.IsNullOrEmpty(signature))
			backUp.Add("signature", new SimpleJSON.JSONData(signature));
		// itemDetail is stored as a JSON string rather than a nested object, which is why
		// restoreBackUp parses it again.
		backUp.Add("itemDetail", itemDetail.toJson().ToString());

		json.Add(backUp);

		// Save writes to disk at once, so the entry persists if the app closes before validation
		// ends.
		PlayerPrefs.SetString(PLAYERPREF_KEY, json.ToString());
		PlayerPrefs.Save();
	}
}
