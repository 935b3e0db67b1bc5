using UnityEngine;

/// <summary>
/// Marks the points of a structure's model that others attach to: the muzzles shots leave from and
/// the thrusters engine flames sit on, in the model's own order.
/// </summary>
public class StructureMesh : MonoBehaviour {
	public GameObject[] muzzle = new GameObject[0];
	public GameObject[] thruster = new GameObject[0];
}
