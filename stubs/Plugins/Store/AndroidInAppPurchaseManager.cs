// Stands in for the Android in-app billing plug-in: no store here. Setup answers connected, product details name the added products at a nominal price in no currency, and every purchase answers cancelled (unpaid); only a test's SimulatePaidPurchaseForTest makes one paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidInAppPurchaseManager : MonoBehaviour
{
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;

	static AndroidInAppPurchaseManager manager;
	static readonly HashSet<string> paidForTest = new HashSet<string>();
	static int testOrders;

	public readonly AndroidInventory inventory = new AndroidInventory();
	readonly List<string> added = new List<string>();
	// Answers go out on the next frame, as the store's would.
	readonly List<Action> answers = new List<Action>();

	public static AndroidInAppPurchaseManager instance
	{
		get
		{
			if (manager == null)
			{
				var go = new GameObject("AndroidInAppPurchaseManager");
				DontDestroyOnLoad(go);
				manager = go.AddComponent<AndroidInAppPurchaseManager>();
			}
			return manager;
		}
	}

	public static AndroidInAppPurchaseManager Instance { get { return instance; } }

	// For tests only: the next purchase of this SKU is answered as paid.
	public static void SimulatePaidPurchaseForTest(string SKU)
	{
		paidForTest.Add(SKU);
	}

	public void AddProduct(string SKU)
	{
		added.Add(SKU);
	}

	public void loadStore()
	{
		answers.Add(() => Fire(ActionBillingSetupFinished, new BillingResult(true, null)));
	}

	// A store's prices can't be had here: each added product gets its SKU as description and the same
	// price, 1 of "XXX" (the code for no currency). It is not 0, as the shop divides by prices, nor
	// "XTS", which the shop grants through its debug command instead of a purchase.
	public void retrieveProducDetails()
	{
		answers.Add(() =>
		{
			inventory.products.Clear();
			foreach (string SKU in added)
			{
				GoogleProductTemplate product = new GoogleProductTemplate();
				product.SKU = SKU;
				product.description = SKU;
				product.price = "1 XXX";
				product.priceCurrencyCode = "XXX";
				product.priceAmountMicros = 1000000;
				inventory.products.Add(product);
			}
			Fire(ActionRetrieveProducsFinished, new BillingResult(true, null));
		});
	}

	public void purchase(string SKU)
	{
		GooglePurchaseTemplate paid = null;
		if (paidForTest.Remove(SKU))
		{
			testOrders++;
			paid = new GooglePurchaseTemplate();
			paid.SKU = SKU;
			paid.originalJson = "{\"orderId\":\"TEST." + testOrders + "\",\"productId\":\"" + SKU + "\"}";
			paid.signature = string.Empty;
			inventory.purchases.Add(paid);
		}
		answers.Add(() => Fire(ActionProductPurchased, new BillingResult(paid != null, paid)));
	}

	// Only a product that is owned can be consumed.
	public void consume(string SKU)
	{
		GooglePurchaseTemplate owned = inventory.purchases.Find(p => p.SKU == SKU);
		if (owned != null) inventory.purchases.Remove(owned);
		answers.Add(() => Fire(ActionProductConsumed, new BillingResult(owned != null, owned)));
	}

	static void Fire(Action<BillingResult> action, BillingResult result)
	{
		if (action != null) action(result);
	}

	void Update()
	{
		Action[] now = answers.ToArray();
		answers.Clear();
		foreach (Action answer in now) answer();
	}
}

public class AndroidInventory
{
	public readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	internal readonly List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();

	public GoogleProductTemplate GetProductDetails(string SKU)
	{
		return products.Find(p => p.SKU == SKU);
	}

	public bool IsProductPurchased(string SKU)
	{
		return purchases.Exists(p => p.SKU == SKU);
	}
}
