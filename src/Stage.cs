using UnityEngine;

/// <summary>
/// Marks the object a battle stage is laid out around; AlimentWarpPointDisplayable requires it.
/// </summary>
public class Stage : MonoBehaviour
{
}
