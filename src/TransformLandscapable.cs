/*
 * Pins this object's world position to y = 0 every frame, writing only when it has drifted.
 */
using UnityEngine;
public class TransformLandscapable : MonoBehaviour
{
    private Transform trs;

    void Awake()
    {
        trs = transform;
    }

    void Update()
    {
        Vector3 p = trs.position;
        if (p.y != 0f)
        {
            p.y = 0;
            trs.position = p;
        }
    }
}
