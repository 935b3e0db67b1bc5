/// <summary>
/// The enemy's "event" number of the two noise bosses (event 11 is the second boss, as in
/// GalaxySystem).
/// </summary>
public static class CommonNoiseType
{
	public const int PARTROL = 10;
	public const int SHOCK = 11;
}
