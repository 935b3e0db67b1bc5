/*
 * Toggles the capital ship's targeting between enemy base and enemy ship, saves the choice to
 * PlayerPrefs as "capitalMode", and redraws two child sprites. When onSwicth has subscribers the
 * redraw is left to them; otherwise refresh runs directly.
 */
using UnityEngine;
using System;

public class UICapitalMode : MonoBehaviour {

	private int mode = (int)BasicDefine.TargetingMode.ENEMY_BASE;

	public event Action onSwicth;

	void Awake() {
		refresh(this.mode);
	}

	private void updateCapitalModeButton(GameObject go, bool active) {

		UISprite sprite = go.GetComponent<UISprite>();
		UILabel label = go.GetComponentInChildren<UILabel>();

		if (active) {
			sprite.spriteName = "Battle_Button_Auto_On";
			label.color = Color.white;
		} else {
			sprite.spriteName = "Battle_Button_Auto_Off";
			label.color = Color.gray;
		}
	}

	public void switchTargetingMode() {

		// A mode other than these two stays unchanged but is still saved.
		if (this.mode == (int)BasicDefine.TargetingMode.ENEMY_SHIP) {
			this.mode = (int)BasicDefine.TargetingMode.ENEMY_BASE;

		} else if (this.mode == (int)BasicDefine.TargetingMode.ENEMY_BASE) {
			this.mode = (int)BasicDefine.TargetingMode.ENEMY_SHIP;

		}
		PlayerPrefs.SetInt("capitalMode", this.mode);

		if (onSwicth != null) {
			onSwicth();
		} else {
			this.refresh(this.mode);
		}
	}

	public void refresh(int mode) {
		this.mode = mode;
		GameObject spriteEnemyBase;
		GameObject spriteEnemyShip;

		UIButton button = this.GetComponent<UIButton>();
		// ENEMY_SHIP gives "Sprite (on)" the active look and greys "Sprite (off)"; every other
		// mode swaps the two.
		if (mode == (int)BasicDefine.TargetingMode.ENEMY_SHIP) {
			spriteEnemyBase = button.transform.FindChild("Sprite (on)").gameObject;
			spriteEnemyShip = button.transform.FindChild("Sprite (off)").gameObject;
		} else {
			spriteEnemyShip = button.transform.FindChild("Sprite (on)").gameObject;
			spriteEnemyBase = button.transform.FindChild("Sprite (off)").gameObject;
		}
		updateCapitalModeButton(spriteEnemyBase, true);
		updateCapitalModeButton(spriteEnemyShip, false);
	}
}
