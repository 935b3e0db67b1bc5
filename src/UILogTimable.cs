/*
 * Once a second, rewrites the label with how long ago date was, putting the time text into the
 * localized template at "<time>".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class UILogTimable : MonoBehaviour
{

	public UILabel uiLabel;
	public string date = string.Empty;
	public string agoText = string.Empty;

	void Start()
	{
		uiLabel = this.gameObject.GetComponent<UILabel>();
		agoText = Localizable.parse("TIME_AGO");
		StartCoroutine(updateLabel());
	}

	IEnumerator updateLabel()
	{
		while(true) {
			yield return new WaitForSeconds(1);
			if(date == string.Empty) {
				Debug.LogWarning("(UILogTimable) No valid data");
				continue;
			}
			if(uiLabel == null) {
				continue;
			}
			string timeString = TimeSystem.timeSpanToTime(TimeSystem.stringDateToTimeSpan(date), false);
			// An empty time text leaves the label empty, without the template.
			if(timeString != string.Empty) {
				timeString = agoText.Replace("<time>", timeString);
			}
			uiLabel.text = timeString;
		}
	}
}
