// Stands in for the Android in-app billing plug-in: its product, purchase and result records.
using System;

public class GoogleProductTemplate
{
	public string SKU;
	public string price;
	public string description;
	public string priceCurrencyCode;
	public long priceAmountMicros;
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public string originalJson;
	public string signature;
}

public class BillingResult
{
	public readonly bool isSuccess;
	// The purchase a successful purchase or consume is about; null otherwise.
	public readonly GooglePurchaseTemplate purchase;

	public BillingResult(bool isSuccess, GooglePurchaseTemplate purchase)
	{
		this.isSuccess = isSuccess;
		this.purchase = purchase;
	}
}
