using UnityEngine;

/// <summary>
/// GameObject helpers of the effect code.
/// </summary>
public static class GameObjectExtends
{
	/// <summary>
	/// The object's component of that type, added first when it has none.
	/// </summary>
	public static T AddOrGetComponent<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		return component != null ? component : gameObject.AddComponent<T>();
	}
}
