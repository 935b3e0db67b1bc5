/*
 * Holds a speed constant of 350/30, about 11.67, and an empty OnOverRange.
 */
using UnityEngine;

public class Drone2Bullet : MonoBehaviour
{

    public const float SPEED = 350.0f / 30.0f;

    private void OnOverRange()
    {
    }
}
