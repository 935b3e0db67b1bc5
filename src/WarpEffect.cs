/*
 * Plays the warp animations for a ship or drone. Each public method stores any target points and
 * starts a coroutine. The coroutine hands per-frame motion to Update through shared fields and
 * flags. In warp-out, Update drives Movable toward the warp point and clears warpOutMoveEnable
 * when it arrives, which lets the coroutine go on. In warp-in, Update pulls the "body" child
 * toward a point while warpInAcceleEnable is set. The coroutine turns that flag off after a fixed
 * delay.
 */
using System.Collections;
using UnityEngine;

public class WarpEffect : MonoBehaviour {
    /// <summary>
    /// Destination handed to ShipNavigationSystem.moveToMarker once the warp-out arrival is done.
    /// </summary>
    Vector3 warpOutTouchPoint = Vector3.zero;
    /// <summary>
    /// Spawn point of the warp-in effect, which is rotated to face warpOutwarpPoint.
    /// </summary>
    Vector3 warpOutwarpEffectPoint = Vector3.zero;
    /// <summary>
    /// Target that Update forces Movable toward while warpOutMoveEnable is set.
    /// </summary>
    Vector3 warpOutwarpPoint = Vector3.zero;

    /// <summary>
    /// Set by warpOutCapitalSequence and cleared only by Update on arrival; the coroutine spins on
    /// it.
    /// </summary>
    bool warpOutMoveEnable;

    /// <summary>
    /// When true, the warp-in and drone sequences destroy the whole GameObject at their end.
    /// </summary>
    public bool destroyGameObjectAfterWarpIn;

    /// <summary>
    /// warpInAcceleEnable and the fields below are read by Update to pull the "body" child toward
    /// warpInAccelePoint over warpInAcceleTime seconds.
    /// </summary>
    Vector3 warpInAccelePoint = Vector3.zero;
    bool warpInAcceleEnable;
    float warpInAcceleTime;
    float warpInAcceleTimeCount;

    void Update() {
        // Speed and waypoint are rewritten every frame, so other code changing Movable during the
        // warp is overridden until arrival.
        if (warpOutMoveEnable) {
            Vector3 p = warpOutwarpPoint;
            Movable movable = gameObject.GetComponent<Movable>();
            movable.speed = 35;
            movable.currentSpeed = 35;
            movable.waypoint = p;

            // The ship counts as arrived within 2 units. Clearing the flag releases the waiting
            // coroutine.
            if (Vector3.Distance(transform.localPosition, p) < 2) {
                warpOutMoveEnable = false;

                Acceleratable acceleratable = gameObject.GetComponent<Acceleratable>();
                if (acceleratable != null) {
                    acceleratable.isMoving = false;
                }
            }
        }

        if (warpInAcceleEnable) {
            Transform bodyTransform = transform.Find("body");
            if (bodyTransform != null) {
                warpInAcceleTimeCount += Time.deltaTime;

                // t grows with elapsed time over warpInAcceleTime. With a time of 0.5 s, 0.1 s
                // elapsed gives t = 0.2.
                float t = Mathf.Clamp01(warpInAcceleTimeCount / warpInAcceleTime);
                // Lerp starts from the body's current position, so each frame covers fraction t of
                // the remaining gap. The motion speeds up as t rises.
                bodyTransform.position = Vector3.Lerp(bodyTransform.position, warpInAccelePoint, t);
                if (1 <= t) {
                    warpInAcceleEnable = false;
                }
            }
        }
    }

    /// <summary>
    /// The effect is shown, the ship flashes and is driven to the warp point, then normal speed and
    /// navigation are restored and the ship is unhidden.
    /// </summary>
    IEnumerator warpOutCapitalSequence() {
        Vector3 startPoint = warpOutwarpEffectPoint;
        Vector3 endPoint = warpOutwarpPoint;

        GameObject effectContainer = SceneSystem.getEffectContainer();
        string path = "Prefabs/effects/Battle/";
        string name = "Eff_Battle_Warp In";
        GameObject effect = (GameObject)SceneSystem.ASSET.Instantiate(path + name);
        effect.transform.parent = effectContainer.transform;
        effect.transform.position = startPoint;
        effect.transform.rotation = Quaternion.LookRotation(endPoint - startPoint);
        SceneSystem.ASSET.Destroy(effect, 2);

        StructureMeshControl structureMeshControl = gameObject.GetComponent<StructureMeshControl>();
        if (structureMeshControl != null) {
            structureMeshControl.setOffsetColor(Color.white, 0.0f);
            // The first call snaps the offset colour to white. The second fades it to light grey
            // over 0.6 s.
            structureMeshControl.setOffsetColor(new Color(0.8f, 0.8f, 0.8f), 0.6f);
        }

        Movable movable = gameObject.GetComponent<Movable>();

        warpOutMoveEnable = true;

        warpInAccelePoint = endPoint;
        warpInAcceleTime = 5.0f;
        warpInAcceleTimeCount = 0.0f;
        // Waits one frame at a time until Update detects arrival.
        while (warpOutMoveEnable) {
            yield return null;
        }

        if (movable != null) {
            movable.speed = gameObject.GetComponent<Status>().speed;
            // The ship resumes at half its Status speed.
            movable.currentSpeed = movable.speed * 0.5f;
        }

        // Navigation to the touch point and the BattleSystem flag happen only when isAliment is
        // false.
        if (!GetComponent<Status>().isAliment) {
            ShipNavigationSystem shipNavigationSystem = gameObject.GetComponent<ShipNavigationSystem>();
            if (shipNavigationSystem != null) {
                shipNavigationSystem.moveToMarker(warpOutTouchPoint);
            }

            BattleSystem.instance.didWarpOutCapital = true;
        }

        yield return new WaitForSeconds(0.7f);

        if (structureMeshControl != null) {
            structureMeshControl.setOffsetColor(StructureMeshControl.defaultOffsetColor, 0.30f);
        }

        Status status = GetComponent<Status>();
        // The ship is unhidden 2 s after arrival (0.7 + 1.3) when isAliment is false or its
        // alliance is enemy. Every sensor is refreshed so it picks up the newly visible ship.
        if ((!status.isAliment) || (status.alliance == Status.TYPE_ENEMY)) {
            yield return new WaitForSeconds(1.30f);
            status.isHidden = false;

            foreach (Sensor sensor in Sensor.getAllSensor()) {
                sensor.refreshSensor();
            }
        }
    }

    /// <summary>
    /// Flashes white, then lunges the body 10 units forward. The ship's renderers are then hidden,
    /// and the GameObject is optionally destroyed.
    /// </summary>
    IEnumerator warpInCapitalSequence() {
        StructureMeshControl structureMeshControl = GetComponent<StructureMeshControl>();
        if (structureMeshControl != null) {
            structureMeshControl.setOffsetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.50f);
        }

        yield return new WaitForSeconds(0.20f);

        Movable movable = gameObject.GetComponent<Movable>();
        if (movable != null) {
            // Disabling Movable stops it from moving the ship while the body is pulled forward.
            movable.enabled = false;
        }

        Vector3 startPoint = gameObject.transform.position;
        Vector3 endPoint = gameObject.transform.position + gameObject.transform.forward * 10.0f;

        SoundSystem.playSE(SoundList.SE_WARP_IN_CAPITAL, 1.0f);

        GameObject effectContainer = SceneSystem.getEffectContainer();
        string path = "Prefabs/effects/Battle/";
        string name = "Eff_Battle_Warp Out";
        GameObject effect = (GameObject)SceneSystem.ASSET.Instantiate(path + name);
        effect.transform.parent = effectContainer.transform;
        effect.transform.position = endPoint;
        // The effect sits at the end point and faces back toward the start.
        effect.transform.rotation = Quaternion.LookRotation(startPoint - endPoint);
        SceneSystem.ASSET.Destroy(effect, 2);

        // The pull is set for 0.5 s but is switched off after 0.3 s, so t peaks near 0.6.
        warpInAcceleEnable = true;
        warpInAccelePoint = endPoint;
        warpInAcceleTime = 0.5f;
        warpInAcceleTimeCount = 0.0f;

        yield return new WaitForSeconds(0.30f);

        warpInAcceleEnable = false;

        if (structureMeshControl != null) {
            structureMeshControl.setRendererEnabled(false);
        }

        Transform bodyTransform = transform.Find("body");
        if (bodyTransform != null) {
            // Puts the body back at its parent's origin after the renderers are hidden.
            bodyTransform.localPosition = Vector3.zero;
        }

        if (structureMeshControl != null) {
            structureMeshControl.setOffsetColor(StructureMeshControl.defaultOffsetColor, 0.0f);
        }

        if (this.destroyGameObjectAfterWarpIn) {
            GameObject.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// The drone version flashes, plays the drone effect 1.5 units above the object, and optionally
    /// destroys the object 0.1 s later.
    /// </summary>
    IEnumerator warpOutDroneSequence() {
        StructureMeshControl structureMeshControl = GetComponent<StructureMeshControl>();
        if (structureMeshControl != null) {
            structureMeshControl.setOffsetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.50f);
        }

        yield return new WaitForSeconds(0.30f);

        SoundSystem.playSE(SoundList.SE_WARP_IN_CAPITAL, 1.0f);

        GameObject effectContainer = SceneSystem.getEffectContainer();
        string path = "Prefabs/effects/Battle/";
        string name = "Eff_Battle_Warp Out_Drone";
        GameObject effect = (GameObject)SceneSystem.ASSET.Instantiate(path + name);
        effect.transform.parent = effectContainer.transform;
        effect.transform.position = gameObject.transform.position + new Vector3(0.0f, 1.5f, 0.0f);
        effect.transform.localScale = Vector3.one;
        SceneSystem.ASSET.Destroy(effect, 1);

        yield return new WaitForSeconds(0.10f);

        if (this.destroyGameObjectAfterWarpIn) {
            GameObject.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// The three points must be set before the coroutine starts, because it reads them at once.
    /// </summary>
    public void warpOutCapital(Vector3 touchPoint, Vector3 warpPoint, Vector3 warpEffectPoint) {
        warpOutTouchPoint = touchPoint;
        warpOutwarpPoint = warpPoint;
        warpOutwarpEffectPoint = warpEffectPoint;
        StartCoroutine(warpOutCapitalSequence());
    }

    public void warpInCapital() {
        StartCoroutine(warpInCapitalSequence());
    }

    public void warpInDrone() {
        StartCoroutine(warpOutDroneSequence());
    }
}
