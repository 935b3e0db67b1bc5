/*
 * Shows the root object only while the monthly pass reward can be claimed. It checks every frame
 * and toggles only on a change, and clicking opens the claim window.
 */
using UnityEngine;

public class UIMonthlyPassButton : MonoBehaviour {

	[SerializeField] GameObject root;

	private bool isVisible = false;

	void Awake() {
		isVisible = SceneSystem.DATA.monthlyPassSystem.canClaimReward();
		root.SetActive(isVisible);
	}

	void Update() {
		var canClaim = SceneSystem.DATA.monthlyPassSystem.canClaimReward();
		if(isVisible != canClaim) {
			isVisible = canClaim;
			root.SetActive(isVisible);
		}
	}

	public void onClick() {
		UIClaimMonthlyPass.open();
	}
}
