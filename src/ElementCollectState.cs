/// <summary>
/// How a new element compares with the one in its slot: the slot is empty (Set), or the new power
/// is equal, higher or lower.
/// </summary>
public enum ElementCollectState
{
	Set,
	Equal,
	Upper,
	Lower,
}
