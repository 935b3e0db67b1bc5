/*
 * Holds a speed constant of 500/30, about 16.67, and an empty OnOverRange.
 */
using UnityEngine;

public class Turret1Bullet : MonoBehaviour
{

    public const float SPEED = 500.0f / 30.0f;

    private void OnOverRange()
    {
    }
}
