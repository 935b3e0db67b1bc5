/*
 * Switches the icon between the diamond sprite, set at Start by setCanClaim, and the monthly pass
 * sprite set by setStay.
 */
using UnityEngine;
using SimpleJSON;
using DG.Tweening;

public class UIMonthlyRoboDisplay : MonoBehaviour {

	[SerializeField] UISprite icon;

	// Use this for initialization
	void Start () {
		setCanClaim();
	}

	public void setCanClaim() {
		icon.spriteName = "Common_Icon_Resource_Diamond";
	}

	public void setStay() {
		icon.spriteName = "Icon_MonthlyPass";
	}
}
