// Part of the Unity engine stand-in: there is no device, so there are no touches and every key is up. The mouse button goes
// down and up only for a tap on a world object that the UI stand-in passes on (Tap): down on the next frame, up on the one after.
using System;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static int touchCount { get { return 0; } }
		public static bool anyKey { get { return false; } }

		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && tapped != null && Time.frameCount == tapFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && tapped != null && Time.frameCount == tapFrame + 1; }

		static Collider tapped;
		static int tapFrame;

		public static void Tap(Collider collider)
		{
			tapped = collider;
			tapFrame = Time.frameCount + 1;
		}

		// The collider under the pointer while a tap lasts: the casts of those frames hit it.
		internal static Collider tappedCollider
		{
			get { return tapped != null && Time.frameCount >= tapFrame && Time.frameCount <= tapFrame + 1 ? tapped : null; }
		}

		internal static void Reset()
		{
			tapped = null;
		}
	}
}
