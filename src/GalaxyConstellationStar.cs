/*
 * Manages one star node on a constellation map: it owns a planet visual and an optional connection
 * ring, and parents both under the constellation system's shared object. setPlanetGameObject swaps
 * the visual whenever the planet type changes. It stops any running appear coroutine and destroys
 * the previous object first. TITAN stars, and ENEMY stars whose GalaxyStar type is "noise", show a
 * popup effect for five seconds before their lasting visual. The connection fade methods walk this
 * star's lines and keep a visible-line count on both ends of each line, so a ring is created when
 * a star's first line appears and faded when its last one goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GalaxyConstellationStar : MonoBehaviour
{
    /// <summary>
    /// setPlanetGameObject has no case for EMPTY, BOSS1 or BOSS2, so switching to one of them only
    /// destroys the current visual. EMPTY is also the default value of planetType.
    /// </summary>
    public enum PlanetType
    {
        EMPTY,
        PLAYER,
        IDLE,
        ENEMY,
        TITAN,
        BOSS1,
        BOSS2,
    }


    /// <summary>
    /// Must be assigned before any visual is spawned, because every instantiated planet, popup and
    /// ring is reparented under its constellationGameObject.
    /// </summary>
    public GalaxyConstellationSystem constellationSystem;
    public int areaIndex = -1;
    public int starIndex = -1;
    public List<GalaxyConstellationLine> constellationLines = new List<GalaxyConstellationLine>();

    public bool isVisiblePlanet;
    public bool isVisibleConnection;
    /// <summary>
    /// Number of currently visible lines that touch this star. Neighbors change it too, through the
    /// pair branch of the fade methods. The ring is created when it goes from 0 to 1 and faded when
    /// it returns to 0.
    /// </summary>
    public int visibleConnectionPairCount;
    public PlanetType planetType;
    /// <summary>
    /// Holds the current visual. While an appear coroutine runs, it holds the popup first and then
    /// the lasting object.
    /// </summary>
    public GameObject planet;
    public GameObject connectionRing;
    /// <summary>
    /// Handle of a running titanAppear or noiseAppear, kept so a later type change can stop it
    /// before its second spawn.
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// Spawns the titan popup, waits five seconds, destroys it, then spawns the lasting titan
    /// visual. The null check skips the destroy if the popup is already gone, since Unity reports
    /// destroyed objects as null.
    /// </summary>
    private IEnumerator titanAppear()
    {
        UnityEngine.Object prefab = null;

        prefab= SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_TA_001_Popup",
            typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

        planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
        planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);

        // 팝업이펙트
        yield return new WaitForSeconds(5.0f);

        if (planet != null)
        {
            Destroy(planet);
            planet = null;
        }

        prefab=SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_TA_001",
            typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
        planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
        planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);
    }

    /// <summary>
    /// Same popup-then-lasting sequence as titanAppear, using the event stage effects for
    /// noise-type enemy stars.
    /// </summary>
    private IEnumerator noiseAppear()
    {
        UnityEngine.Object prefab = null;

        prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/Eff_Galaxy_Event_Stage_Popup",
            typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

        planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
        planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);

        yield return new WaitForSeconds(5.0f);

        if (planet != null)
        {
            Destroy(planet);
            planet = null;
        }

        prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/Eff_Galaxy_Event_Stage",
            typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
        planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
        planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);

    }

    /// <summary>
    /// Returns early when the type is unchanged, so repeating a call never respawns the visual.
    /// Stopping the coroutine before destroying planet keeps a pending coroutine from spawning a
    /// second object after the new one.
    /// </summary>
    public void setPlanetGameObject(PlanetType type)
    {
        if (planetType == type) {
            return;
        }

        if (coroutine != null) {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        if (planet != null) {
            Destroy(planet);
            planet = null;
        }

        // Set for every type, including types that leave no visual.
        isVisiblePlanet = true;
        planetType = type;

        UnityEngine.Object prefab=null;

        switch (type) {
            case PlanetType.PLAYER:
                prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_Planet_001",
                                    typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

                planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
                planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);
                if (type == PlanetType.PLAYER)
                {
                    prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/Eff_GalaxyMap_Army_Point_In",
                        typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

                    // The effect is attached with worldPositionStays false and then moved onto the
                    // star's world position, so it sits on the star whatever the planet's
                    // transform is.
                    GameObject effect = (GameObject)Instantiate(prefab);
                    effect.transform.SetParent(planet.transform, false);
                    effect.transform.position = this.transform.position;
                }
                break;
            case PlanetType.IDLE:
                prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_Planet_002",
                                    typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
                planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
                planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);
                break;
            case PlanetType.TITAN:
                // StartCoroutine runs titanAppear up to its first yield at once, so planet already
                // holds the popup when this method returns.
                coroutine=StartCoroutine(titanAppear());
                break;
            case PlanetType.ENEMY:
                // A GalaxyStar on the same GameObject chooses the enemy visual: a boss star by
                // name prefix, a noise star by coroutine, and anything else the default planet.
                GalaxyStar gstar= GetComponent<GalaxyStar>();
                if(gstar !=null && gstar.type == "boss")
                {
                    string starName = gstar.starName;

                    // For example, a boss named "BOSS101..." gets EnemyShip_01. Boss names
                    // matching none of the prefixes fall back to Planet_003.
                    if(starName.StartsWith("BOSS100"))
                    {
                        prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_Planet_003",
                                        typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
                    }
                    else if (starName.StartsWith("BOSS101"))
                    {
                        prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_EnemyShip_01",
                                                typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
                    }
                    else if (starName.StartsWith("BOSS102"))
                    {
                        prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_EnemyShip_02",
                                                typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
                    }
                    else
                    {
                        prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_Planet_003",
                                        typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
                    }

                    // When the asset fails to load, the type is logged and planet stays null.
                    // planetType is already updated, so another call with ENEMY returns early and
                    // does not retry.
                    if (prefab == null)
                    {
                        Debug.Log(planetType.ToString());
                        break;
                    }
                    planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
                    planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);
                }
                else if (gstar != null && gstar.type == "noise")
                {
                    coroutine= StartCoroutine(noiseAppear());
                    break;
                }
                else
                {
                    prefab = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/GalaxyMap/GalaxyMap_Planet_003",
                                        typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
                    if (prefab == null)
                    {
                        Debug.Log(planetType.ToString());
                        break;
                    }
                    planet = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
                    planet.transform.SetParent(constellationSystem.constellationGameObject.transform, true);
                }
                break;
        }
    }

    /// <summary>
    /// Called only when the visible-line count goes from 0 to 1. A star with starIndex 0 is marked
    /// visible but gets no ring.
    /// </summary>
    void internalSetConnectionFadeIn()
    {
        isVisibleConnection = true;

        if (starIndex != 0) {
            UnityEngine.Object prefab = SceneSystem.ASSET.preLoadAsset(
                "Prefabs/effects/GalaxyMap/Eff_GalaxyMap_Other_Point",
                typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

            connectionRing = (GameObject)Instantiate(prefab, transform.position, Quaternion.identity);
            connectionRing.transform.SetParent(constellationSystem.constellationGameObject.transform, true);

        }
    }

    /// <summary>
    /// Stops the ring's particles so it fades, and destroys it after five seconds. The reference is
    /// cleared at once, so a new fade-in can create a fresh ring while the old one finishes.
    /// </summary>
    void internalSetConnectionFadeOut()
    {
        if (connectionRing != null) {

            EffectControllable EC = connectionRing.GetComponent<EffectControllable>();

            if (EC != null) {
                EC.stopParticles();
            }

            Destroy(connectionRing, 5.0f);
            connectionRing = null;
        }
    }


    /// <summary>
    /// Shows each hidden line whose other end is IDLE and increments the counts on both ends. For
    /// example, a star with a line to an IDLE star B and a line to an ENEMY star C shows only the
    /// line to B. That raises its own count and B's by one, while the line to C stays hidden.
    /// </summary>
    public void setConnectionFadeIn()
    {
        isVisibleConnection = true;

        for (int i = 0; i < constellationLines.Count; i++) {
            if (constellationLines[i].isVisible) {
                // 선 그려져 있는거 ..
                continue;
            }

            // 미리 옆 별이 그려져 잇는지 확인
            GalaxyConstellationStar pair = constellationLines[i].getPair(this);
            if (pair.planetType != PlanetType.IDLE) {
                continue;
            }

            // 이제 연결해..
            this.visibleConnectionPairCount++;
            if (visibleConnectionPairCount == 1) {
                internalSetConnectionFadeIn();
            }

            pair.visibleConnectionPairCount++;
            if (pair.visibleConnectionPairCount == 1) {
                pair.internalSetConnectionFadeIn();
            }

            // The line is faded in only after both counts are updated, so each ring already exists
            // when its first line appears.
            this.constellationLines[i].setFadeIn();
        }
    }
    //연결 지우기
    public void setConnectionFadeOut()
    {
        // Undoes the fade-in counting for each visible line, whatever the neighbor's current type.
        // For example, a count of 2 drops to 0 after two lines, and the ring fades on the second
        // line.
        isVisibleConnection = false;
        for (int i = 0; i < constellationLines.Count; i++) {
            //선 지워져 있는거..
            if (!constellationLines[i].isVisible) {
                continue;
            }

            //지우기
            this.visibleConnectionPairCount--;
            if (visibleConnectionPairCount == 0) {
                internalSetConnectionFadeOut();
            }

            GalaxyConstellationStar pair = constellationLines[i].getPair(this);
            pair.visibleConnectionPairCount--;
            if (pair.visibleConnectionPairCount == 0) {
                pair.internalSetConnectionFadeOut();
            }
            this.constellationLines[i].setFadeOut();
        }
    }

}
