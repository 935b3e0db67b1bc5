using UnityEngine;

/// <summary>
/// The world's holder of structure models, handed to StructureMeshControl.SetLevel. The models a
/// prefab shows per level are its own children here, so nothing is read from this.
/// </summary>
public class StructureMeshLoader : MonoBehaviour {
}
