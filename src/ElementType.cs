/// <summary>
/// The bonus of each element slot, in ElementBoard's order: red slots 1-4, green slots 1-4, blue
/// slots 1-3 (ElementTypeExtends maps each to its color and slot).
/// </summary>
public enum ElementType
{
	DroneAttackUp,
	CapitalShipAttackUp,
	TrurretAttackUp,
	MineAttackUp,
	DroneHPUp,
	CapitalShipHPUp,
	CommandCenterHPUp,
	StructureHPUp,
	Resource1ProductionUp,
	Resource2ProductionUp,
	BattleRewardUp,
}
