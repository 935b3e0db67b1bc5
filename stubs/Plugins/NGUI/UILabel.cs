// Replaces NGUI (the engine's UI library): UILabel, a widget holding text and its alignment; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

	public string text { get { return mText; } set { mText = value; } }

	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
}
