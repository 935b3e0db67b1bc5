/*
 * Each frame, shows the time elapsed since date on uiLabel and hides the object when the formatted
 * text is empty.
 */
using UnityEngine;
using System;

public class UISosTimable : MonoBehaviour {
	public UILabel uiLabel;
	public DateTime date = DateTime.MinValue;
	
	// Update is called once per frame
	void Update () {
		if(uiLabel == null)
		{
			return;
		}
		
		gameObject.SetActive(true);
		
		uiLabel.text = TimeSystem.timeSpanToTime((TimeSystem.UtcNow - date), true);
		
		if(uiLabel.text == string.Empty)
		{
			gameObject.SetActive(false);
		}
	}
}
