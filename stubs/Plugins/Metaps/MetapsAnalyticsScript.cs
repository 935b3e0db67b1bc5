// Stands in for the Metaps analytics plug-in: accepts the calls and sends nothing.
using System;

// Global, as SceneSystem calls it without PurchaseSystem's `using Metaps.Analytics.Unity;`.
public class MetapsAnalyticsScript
{
	public static void TrackPurchase(string productId, double price, string currencyCode) { }

	public class Offerwall
	{
		public Offerwall(string applicationId) { }

		public Offerwall SetUseReceiver(bool useReceiver) { return this; }

		public Offerwall SetTestMode(bool testMode) { return this; }

		public void Initialize() { }
	}
}
