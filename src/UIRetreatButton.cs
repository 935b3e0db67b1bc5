/*
 * Retreat button that needs two clicks. The first click switches its sprite and label to a confirm
 * state. The second click retreats the player, records a replay event when recording, and disables
 * the button.
 */
using UnityEngine;

public class UIRetreatButton : MonoBehaviour {

	[SerializeField]
	private UISprite sprite = null;

	[SerializeField]
	private UIButton button = null;

	[SerializeField]
	private UILocalizable label = null;

	private int step = 0;

	public void clickHandler(){
		++step;
		// The retreat happens only on the second click; the button is disabled after that, so it
		// cannot fire again.
		if(step >= 2){
			SceneSystem.WORLD.GetComponent<BattleSystem>().RetreatPlayer();
			if(ReplaySystem.isRecordingEvents()){ ReplaySystem.recordRetreatEvent(); }
		}
		changeView();
	}//

	private void changeView(){
		switch(step){
		case 1:
			sprite.spriteName = "Common_Button_03";
			button.normalSprite = "Common_Button_03";

			label.variable = "BUTTON_RETREAT_CONFIRM";
			label.refresh();
			break;
		case 2:
			button.isEnabled = false;
			break;
		}
	}//
}
