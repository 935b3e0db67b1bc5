// Replaces NGUI (the engine's UI library): UIFont, a font that labels share; a replacement font stands in for it wherever it is used.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] UIFont mReplacement;

	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = value == this ? null : value; }
	}
}
