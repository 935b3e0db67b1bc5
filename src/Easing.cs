/// <summary>
/// The easing curves a Tween component moves along.
/// </summary>
public static class Easing
{
	public enum Type
	{
		LINEAR,
	}
}
