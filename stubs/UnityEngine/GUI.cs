// Part of the Unity engine stand-in: immediate-mode drawing and gizmos draw nothing.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
