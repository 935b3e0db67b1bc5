/*
 * Holds a speed constant of 750/30, exactly 25, and an empty OnOverRange.
 */
using UnityEngine;

public class Drone1Bullet : MonoBehaviour
{
    public const float SPEED = 750.0f / 30.0f;

    private void OnOverRange()
    {
    }
}
