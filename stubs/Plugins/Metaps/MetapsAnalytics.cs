// Stands in for the Metaps analytics plug-in's namespace, which PurchaseSystem names in a using; src calls nothing in it.
namespace Metaps.Analytics.Unity
{
	public static class MetapsAnalytics
	{
	}
}
