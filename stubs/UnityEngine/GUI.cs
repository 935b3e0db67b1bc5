// Part of the Unity engine stand-in: immediate-mode drawing and gizmos draw nothing; the one GUI event is a repaint.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
		}
	}

	public enum EventType { Repaint }

	public class Event
	{
		public static Event current = new Event();

		public EventType type = EventType.Repaint;
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
