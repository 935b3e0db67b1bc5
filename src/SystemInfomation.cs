/// <summary>
/// Facts about this build of the app.
/// </summary>
public static class SystemInfomation
{
	/// <summary>
	/// The app's bundle version: the version check sends it, and the asset bundle list is read from
	/// the folder of that name.
	/// </summary>
	public const string BundleVesion = "1.0.0";
}
