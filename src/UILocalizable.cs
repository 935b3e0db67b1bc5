/*
 * On each enable, replaces the attached label's text with the localized string for variable,
 * caching the label after the first lookup.
 */
using UnityEngine;
using DG.Tweening;
using SimpleJSON;

public class UILocalizable : MonoBehaviour {

	UILabel label = null;
	public string variable = string.Empty;

	void OnEnable() {
		refresh();
	}

	public void refresh() {
		if(label == null) {
			label = this.GetComponent<UILabel>();
		}

		if(label != null) {
			label.text = Localizable.parse(variable);
		}
	}
}
