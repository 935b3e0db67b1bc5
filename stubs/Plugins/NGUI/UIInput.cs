// Replaces NGUI (the engine's UI library): UIInput, a text field whose value shows in its label (its default text while empty) and runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public UILabel label;
	// Most characters the value holds; 0 sets no limit.
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText;

	// The label's text as the field first found it.
	public string defaultText
	{
		get
		{
			if (mDefaultText == null && label != null) mDefaultText = label.text;
			return mDefaultText ?? "";
		}
		set { mDefaultText = value; }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			string placeholder = defaultText;
			string shown = value.Length == 0 ? placeholder : value;
			if (label != null) label.text = shown;
			if (mValue == value) return;
			mValue = value;
			UIInput prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}
