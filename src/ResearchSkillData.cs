/// <summary>
/// A skill's research entry: the capital ship the skill belongs to and the ship level it needs.
/// </summary>
public class ResearchSkillData : ResearchData
{
	public int pairShipID;
	public bool hasPairShip;
	public int currentShipLevel;
	public int requireShipLevel;
}
