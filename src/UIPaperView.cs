/*
 * Pages through the textures list, showing one pixel-perfect per click; a click after the last one
 * invokes onFinished and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPaperView : MonoBehaviour 
{
	public List<Texture2D> textures;

	public UITexture uiTexture;
	public event System.Action onFinished;

	public int index { get; private set; }

	IEnumerator<Texture2D> enumable;

	void Awake()
	{
		if( uiTexture == null )
		{
			uiTexture = GetComponent<UITexture>();
		}
		index = 0;
		Next();
	}

	void Next()
	{
		if( enumable == null )
		{
			enumable = textures.GetEnumerator();
		}

		if( enumable.MoveNext() )
		{
			if( uiTexture != null )
			{
				uiTexture.mainTexture = enumable.Current;
				uiTexture.MakePixelPerfect();
				// Counts the pages shown, so it is 1 after Awake for a non-empty list; it does not
				// advance while uiTexture is null.
				index ++;
			}
		}
		else
		{
			if( onFinished != null )
			{
				onFinished();
			}
			Destroy( gameObject );
		}

	}

	public void OnClick()
	{
		Next();
	}
}
