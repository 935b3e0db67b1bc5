/*
 * On each enable after the initial scene, shows the selected capital ship's icon and its health
 * percent as a fill; for example, 75 gives 0.75.
 */
using DG.Tweening;
using UnityEngine;

public class UIGalaxyMapCapitalShip : MonoBehaviour {

	[SerializeField] UISprite shipIconSprite;
	[SerializeField] UISprite healthBarSprite;

	void OnEnable() {
		if (SceneSystem.SCENE <= SceneSystem.SCENE_INITIAL) {
			return;
		}
		shipIconSprite.spriteName = UISystem.iconFromStatusID(ShipSelectable.SELECTED_CAPITAL);
		healthBarSprite.fillAmount = CapitalRepairsSystem.getCapitalHealthPercent(ShipSelectable.SELECTED_CAPITAL) / 100.0f;
	}
}
