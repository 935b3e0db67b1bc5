/// <summary>
/// A side's player as the profile and battle screens show it (DataSystem.getPlayerInfoData).
/// </summary>
public class PlayerInfoData
{
	public string name;
	public int level;
	public int winPoint;
	/// <summary>
	/// The alliance's _id, "-1" without one.
	/// </summary>
	public string alliance;
	public string allianceName;
	public int allianceRank;
	/// <summary>
	/// Experience still missing to the next level.
	/// </summary>
	public int restExp;
}
