// Stands in for the iOS StoreKit plug-in: no store here. Initialisation answers failed, no product is known, and every purchase answers failed (unpaid).
using System;
using System.Collections.Generic;
using UnityEngine;

public class IOSInAppPurchaseManager : MonoBehaviour
{
	public static event Action<ISN_Result> OnStoreKitInitComplete;
	public static event Action<IOSStoreKitResult> OnTransactionComplete;

	static IOSInAppPurchaseManager manager;
	// Answers go out on the next frame, as the store's would.
	readonly List<Action> answers = new List<Action>();

	public static IOSInAppPurchaseManager instance
	{
		get
		{
			if (manager == null)
			{
				var go = new GameObject("IOSInAppPurchaseManager");
				DontDestroyOnLoad(go);
				manager = go.AddComponent<IOSInAppPurchaseManager>();
			}
			return manager;
		}
	}

	public static IOSInAppPurchaseManager Instance { get { return instance; } }

	public void addProductId(string productId) { }

	public void loadStore()
	{
		answers.Add(() => { if (OnStoreKitInitComplete != null) OnStoreKitInitComplete(new ISN_Result(false)); });
	}

	public void buyProduct(string productId)
	{
		answers.Add(() => { if (OnTransactionComplete != null) OnTransactionComplete(new IOSStoreKitResult(productId, InAppPurchaseState.Failed)); });
	}

	public IOSProductTemplate GetProductById(string productId)
	{
		return null;
	}

	void Update()
	{
		Action[] now = answers.ToArray();
		answers.Clear();
		foreach (Action answer in now) answer();
	}
}
