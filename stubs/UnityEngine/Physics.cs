// Part of the Unity engine stand-in: colliders hold their values; nothing is simulated, so casts hit nothing (but the collider
// of a tap, see Input.Tap, while it lasts, on a layer of the mask) and overlaps find nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
	}

	public struct Ray
	{
		Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin { get; set; }
		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return origin + _direction * distance;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public float distance { get; set; }
		public Vector3 point { get; set; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Collider tapped = Input.tappedCollider;
			if (tapped != null && tapped.enabled && tapped.gameObject.activeInHierarchy && (layerMask & (1 << tapped.gameObject.layer)) != 0)
				return new[] { new RaycastHit { collider = tapped } };
			return new RaycastHit[0];
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
		{
			return new Collider[0];
		}
	}

	public struct LayerMask
	{
		// The project's layers: Unity's built-in ones and the game's own.
		static readonly Dictionary<int, string> names = new Dictionary<int, string>
		{
			{ 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" },
			{ 8, "2D" }, { 9, "3D" }, { 10, "Display" },
		};

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		public static int NameToLayer(string layerName)
		{
			foreach (KeyValuePair<int, string> layer in names)
			{
				if (layer.Value == layerName) return layer.Key;
			}
			return -1;
		}

		public static string LayerToName(int layer)
		{
			string name;
			return names.TryGetValue(layer, out name) ? name : string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
