/// <summary>
/// The role a drone plays in battle; its name keys the drone's entry in Settings "droneRole".
/// </summary>
public enum DroneRoleType
{
	Melee,
}
