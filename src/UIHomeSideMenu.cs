/*
 * Shows the jump button only while taStatus reports an active battle. It refreshes on enable and,
 * while enabled, whenever data type 8 or 17 is set.
 */
using UnityEngine;

public class UIHomeSideMenu : MonoBehaviour {

	[SerializeField] GameObject taJumpButton;

	[SerializeField] public GameObject settingsButton;

	void OnEnable() {
		refresh();
		SceneSystem.DATA.dataList.onSetData += onDataUpdate;
	}

	void OnDisable() {
		SceneSystem.DATA.dataList.onSetData -= onDataUpdate;
	}

	void onDataUpdate(int dataType) {
		if(dataType == 8 || dataType == 17) {
			refresh();
		}
	}

	void refresh() {
		// TA Jump button
		if(SceneSystem.DATA.titanAssaultSystem.taStatus.isBattleActive) {
			taJumpButton.SetActive(true);
		}
		else {
			taJumpButton.SetActive(false);
		}
	}
}
