/*
 * Each enable hides the panel, waits one second, then fades it in over half a second.
 */
using UnityEngine;
using SimpleJSON;
using DG.Tweening;

public class UILoadingBattle : MonoBehaviour {

	[SerializeField] UIPanel panel;

	void OnEnable() {
		panel.alpha = 0.0f;
		DOTween.To((float alpha) => {
			panel.alpha = alpha;
		}, 0.0f, 1.0f, 0.5f).SetDelay(1.0f);
	}
}
