/*
 * Tracks a shop tab's enabled flag and mirrors it in the button's normal sprite and the arrow's
 * visibility.
 */
using UnityEngine;

public class UITabButton : MonoBehaviour {
	[SerializeField]
	UISprite arrow ;

	[SerializeField]
	UIButton tabBase ;

	bool _isEnable ;
	public bool isEnable {
		get {
			return _isEnable ;
		}
		set {
			// Assigning the current value does nothing; since the field starts false, setting
			// false first leaves the visuals untouched.
			if( _isEnable != value ) {
				_isEnable = value ;
				if( _isEnable ) {
					tabBase.normalSprite = "Shop_Button_On_Tab" ;
					arrow.gameObject.SetActive( true ) ;
				} else {
					tabBase.normalSprite = "Shop_Button_Off_Tab" ;
					arrow.gameObject.SetActive( false ) ;
				}
			}
		}
	}
}
