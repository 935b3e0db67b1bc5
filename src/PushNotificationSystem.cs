using UnityEngine;

/// <summary>
/// The phone's local notifications. SceneSystem keeps it on its object across scenes; there is no
/// device to notify here, so it holds nothing.
/// </summary>
public class PushNotificationSystem : MonoBehaviour
{
}
