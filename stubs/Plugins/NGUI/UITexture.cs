// Replaces NGUI (the engine's UI library): UITexture, a widget showing a whole texture; nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	// Sizes the widget to the texture's pixels.
	public override void MakePixelPerfect()
	{
		if (mTexture != null)
		{
			mWidth = mTexture.width;
			mHeight = mTexture.height;
		}
		base.MakePixelPerfect();
	}
}
