using UnityEngine;

/// <summary>
/// Marks the world as able to flash the camera during a battle; the battle scenes add it and the
/// battle result removes it. Nothing in the scripts asks it for a flash.
/// </summary>
public class CameraFlashable : MonoBehaviour {
}
