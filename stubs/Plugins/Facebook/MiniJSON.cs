// Stands in for the Facebook SDK's MiniJSON: src names only its namespace (UISosRequest's using), no member.
namespace Facebook.MiniJSON
{
	public static class Json
	{
	}
}
