/*
 * Each frame, once alliance hall 0 is built, runs the color tween on target while
 * checkIsRequestAlliance is false. Once it is true, the tween stops and target's color is reset.
 * Nothing happens while target or tween is unset.
 */
using UnityEngine;

public class UIAllianceFlash : MonoBehaviour {
    public UISprite target;
    public TweenColor tween;

    private void Update () {
        if(target == null) {
            return;
        }
        if(tween == null) {
            return;
        }
        
        if(SceneSystem.DATA.didBuildAllianceHall(0)) {
            if(!UIAllianceSystem.checkIsRequestAlliance()) {
                if(!tween.enabled) {
                    tween.enabled = true;
                }
            }else {
                if(tween.enabled) {
                    tween.enabled = false;
                    target.color = ColorExtends.SetFromHexString("FFFFFF");
                }
            }
        }
    }
}
