/*
 * Creates an own-player galaxy display on Start that tracks this transform and shows the name and
 * level from player info slot 0, and destroys it along with this component.
 */
using UnityEngine;

public class GalaxyPlayerStar : MonoBehaviour
{
    private UIGalaxyDisplay display;

    // Use this for initialization
    void Start ()
    {
        this.display = UIGalaxyDisplay.create();
        PlayerInfoData playerInfo = SceneSystem.DATA.getPlayerInfoData(0);
        this.display.setTrackTarget(this.transform);
        this.display.forceOwnDisplay();
        this.display.setName(playerInfo.name);
        this.display.setLevel(playerInfo.level);
    }

    void OnDestroy () {
        if (display != null) {
            Destroy(this.display.gameObject);
        }
    }
}
