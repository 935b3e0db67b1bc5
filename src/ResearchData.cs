/// <summary>
/// One entry of the research facility's list (DataSystem.getResearchUpgradeData): the next level of
/// a researchable id, its resource1 cost and the research facility level it needs.
/// </summary>
public class ResearchData
{
	public int id;
	/// <summary>
	/// The level reached so far, 0 before the first research.
	/// </summary>
	public int level;
	public int cost;
	public int requireResearchLevel;
	/// <summary>
	/// True when no level is left to research.
	/// </summary>
	public bool maxLevel;
}
