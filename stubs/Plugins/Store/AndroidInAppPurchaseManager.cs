// Stands in for the Android in-app billing plug-in: no store here. Setup answers connected, product details cannot be had, and every purchase answers cancelled (unpaid); only a test's SimulatePaidPurchaseForTest makes one paid.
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

	// Product details come from the store, which is not here, so the IDs are not kept.
	public void AddProduct(string SKU) { }

	public void loadStore()
	{
		answers.Add(() => Fire(ActionBillingSetupFinished, new BillingResult(true, null)));
	}

	public void retrieveProducDetails()
	{
		answers.Add(() => Fire(ActionRetrieveProducsFinished, new BillingResult(false, null)));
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
