/// <summary>
/// A drone or mine research entry: the star command level it needs as well.
/// </summary>
public class ResearchStructureData : ResearchData
{
	public int requireStarCommandLevel;
}
