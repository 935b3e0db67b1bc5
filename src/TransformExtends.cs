using System;
using UnityEngine;

/// <summary>
/// Transform helpers of the UI code.
/// </summary>
public static class TransformExtends
{
	/// <summary>
	/// Back to the parent's origin, unrotated and at scale one.
	/// </summary>
	public static void ResetLocalRTS(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The component of the child at the path, or null when there is no such child.
	/// </summary>
	public static T FindChild<T>(this Transform transform, string path) where T : Component
	{
		Transform child = transform.Find(path);
		return child == null ? null : child.GetComponent<T>();
	}

	/// <summary>
	/// Destroys every child's GameObject but those of the excepted transforms.
	/// </summary>
	public static void DesroyChildGameObject(this Transform transform, Transform[] excepts)
	{
		foreach (Transform child in transform) {
			if (Array.IndexOf(excepts, child) < 0) {
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}
}
