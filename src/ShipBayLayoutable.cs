using UnityEngine;

/// <summary>
/// Keeps the ship bay just outside the station base: on the free side of the energy poles, 150
/// degrees round from +z, DISTANCE beyond the pole ring (4 + base size / 2, as the station base
/// lays it out). The capitals' docks line up from there (DockPositionable).
/// </summary>
public class ShipBayLayoutable : MonoBehaviour {
	public const float ANGLE = 150.0f;
	public const float DISTANCE = 6.0f;

	/// <summary>
	/// Where the ship bay stands for the current base size, in the world's space.
	/// </summary>
	public static Vector3 getShipBayPosition() {
		int size = SceneSystem.DATA.getBaseAreaSize(SceneSystem.isHome && !SceneSystem.isVisit ? 0 : 1);
		return Quaternion.AngleAxis(ANGLE, Vector3.up) * (Vector3.forward * (4 + size / 2 + DISTANCE));
	}

	public static void relocationShipBay(GameObject shipBay) {
		Vector3 position = getShipBayPosition();
		shipBay.transform.localPosition = new Vector3(position.x, shipBay.transform.localPosition.y, position.z);
		// The bay faces out from the base.
		shipBay.transform.localRotation = Quaternion.LookRotation(position);
	}
}
