// Stands in for the iOS StoreKit plug-in: its product, transaction and result records.
using System;

public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class IOSProductTemplate
{
	public string localizedPrice;
	public string description;
	public string currencyCode;
	public float price;
}

public class IOSStoreKitResult
{
	public readonly string ProductIdentifier;
	public readonly InAppPurchaseState State;
	// The receipt of a purchased or restored product; null otherwise.
	public string Receipt { get; private set; }

	public IOSStoreKitResult(string productIdentifier, InAppPurchaseState state)
	{
		ProductIdentifier = productIdentifier;
		State = state;
	}
}

public class ISN_Result
{
	public readonly bool IsSucceeded;

	public ISN_Result(bool isSucceeded)
	{
		IsSucceeded = isSucceeded;
	}
}
