/*
 * Switches the bar's color index from 2 to 3 when fill drops to 0.2 or below, and back above it,
 * so 0.15 selects 3; other indices stay untouched.
 */
using UnityEngine;

public class UICapitalHealthBar : MonoBehaviour {
	
	private UISprite barSprite;
	private UIWidgetColorChange colorChange;
	
	void Awake() {
		barSprite  = GetComponent<UISprite>();
		colorChange = GetComponent<UIWidgetColorChange>();
	}
	
	void Update () {
		if (barSprite.fillAmount <= 0.2f && colorChange.index == 2) {
			colorChange.index = 3;
			colorChange.changeColor();
		} else if (barSprite.fillAmount > 0.2f && colorChange.index == 3) {
			colorChange.index = 2;
			colorChange.changeColor();
		}
	}
}
