/*
 * Works out where a ship warps into the battlefield from a touch position, and runs its entry
 * once. calculateWarpPoint and calculateCavalryWarpPoint are static helpers. Start offsets
 * warpPoint by 10 units to get an entry point. It either starts WarpEffect.warpOutCapital from
 * there or shows a timed marker. After that the component destroys itself.
 */
using UnityEngine;

public class WarpPointCalculatable : MonoBehaviour {
    public Vector3 warpPoint = Vector3.zero;
    public Vector3 touchPoint = Vector3.zero;

    public bool displayPoint;
    public float displayTime;

    public static Vector3 calculateWarpPoint(Vector3 touchPoint) {
        Vector3 warpPoint = Vector3.zero;
        if (SceneSystem.isNoise) {
            float areaLength = 50;
            // In this mode x follows the touch and z is fixed at the near edge (-25).
            warpPoint = new Vector3(touchPoint.x, 0, -(areaLength / 2));
        } else
        if (SceneSystem.isTitanAssault) {
            float areaLength = 100;
            warpPoint = new Vector3(touchPoint.x, 0, -(areaLength / 2));
        } else {
            // Integer division, so an odd area size rounds down.
            int radius = SceneSystem.DATA.getBaseAreaSize(1) / 2;
            Vector3 _touchPoint = Vector3.Normalize(new Vector3(touchPoint.x, 0, touchPoint.z)) * radius;
            // Degrees from +x in the xz plane, from atan2(z, x).
            float radius45 = (57.29578f * vec3ToAngle(_touchPoint));

            radius45 += 90.0f;
            if (radius45 < -180) {
                radius45 += 360.0f;
            }
            else if (180 < radius45) {
                radius45 -= 360.0f;
            }
            // Adding 90, clamping to ±45 and subtracting 90 limits the angle to -135..-45. This
            // keeps the point within 45° of -z. For a touch at +x: 0 → 90 → 45 → -45, giving
            // (0.707r, 0, -0.707r).
            radius45 = Mathf.Clamp(radius45, -45.0f, 45.0f);
            radius45 -= 90.0f;

            float pointradians = 0.017453292f * radius45;
            warpPoint = new Vector3(Mathf.Cos(pointradians) * radius, 0, Mathf.Sin(pointradians) * radius);
        }

        return warpPoint;
    }

    /// <summary>
    /// Projects the touch direction onto the circle, with no angle limit.
    /// </summary>
    public static Vector3 calculateCavalryWarpPoint(Vector3 touchPoint) {
        int radius = SceneSystem.DATA.getBaseAreaSize(1) / 2;
        Vector3 _touchPoint = Vector3.Normalize(new Vector3(touchPoint.x, 0, touchPoint.z)) * radius;

        return _touchPoint;
    }

    void Start() {
        Vector3 entryPoint = Vector3.zero;
        if (SceneSystem.isTitanAssault || SceneSystem.isNoise) {
            Vector3 _warpPoint = warpPoint;
            // In these modes the entry point is 10 units further toward -z.
            _warpPoint.z -= 10.0f;
            entryPoint = _warpPoint;
        }
        else {
            Vector3 _warpPoint = warpPoint;
            _warpPoint.y = 0;
            // Otherwise y is dropped and the point is pushed 10 units outward from the origin
            // along its own direction.
            entryPoint = _warpPoint.normalized * (_warpPoint.magnitude + 10.0f);
        }

        // The normal path needs a WarpEffect on this object.
        if (displayPoint == false) {
            transform.localPosition = entryPoint;

            WarpEffect warpEffect = gameObject.GetComponent<WarpEffect>();
            warpEffect.warpOutCapital(touchPoint, warpPoint, entryPoint);
        } else {
            // entry point
            string path = "Prefabs/effects/Battle/";
            string name = "Eff_Battle_Warp Point";
            GameObject warpEntryPointGO = (GameObject)Object.Instantiate(Resources.Load(path + name));
            warpEntryPointGO.transform.parent = SceneSystem.WORLD.transform;
            warpEntryPointGO.transform.localPosition = entryPoint;
            warpEntryPointGO.transform.localScale = Vector3.one;
            warpEntryPointGO.name = "GameObject (warpEntryPointGO)";
            Destroy(warpEntryPointGO, displayTime);
        }

        // Only this component is removed; its work is done once in Start.
        Destroy(this);
    }

    static float vec3ToAngle(Vector3 position) {
        float x = position.x;
        float y = position.z;
        float v = Mathf.Atan2(y, x);
        return v;
    }
}
