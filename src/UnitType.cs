/// <summary>
/// Status.idType values that the skills treat apart: drones, and power plants, which no unit of
/// this version is (no idType of Status.getIDType has this value).
/// </summary>
public enum UnitType
{
	TYPE_POWERPLANT = -1,
	TYPE_NORMAL = Status.ID_TYPE_DRONE,
}
