/*
 * Drives a list of tab Transforms as a single-selection group. Awake binds each tab's UIButton
 * click to one shared handler, a click resolves to a list index, and changeIndex redraws every tab
 * when the selection moves. Nothing is selected at start, so all tabs first render unselected.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITabControlable : MonoBehaviour 
{
	private const int NON_CATEGORY = -1;

	public List<Transform> tabs = new List<Transform>();

	public bool disableOtherTabs;

	private int currentIndex = NON_CATEGORY;


	public void Awake ()
	{
		foreach(Transform tab in tabs)
		{
			EventDelegate.Set(tab.GetComponent<UIButton>().onClick,buttonClickHandler);
		}

		updateTabDisplay ();
	}

	private void buttonClickHandler()
	{
		// UIButton.current is the button that fired; IndexOf returns -1, equal to NON_CATEGORY,
		// for a button not in the list, and that click is ignored.
		int index = tabs.IndexOf (UIButton.current.transform);
		if(index == NON_CATEGORY)
		{
			return ;
		}
		changeIndex (index);
	}

	//index配列外だったら何もしないので確認する前に呼ぶのはあり
	public void changeIndex(int index)
	{
		// A negative index passes this check and leaves every tab unselected.
		if(index >= tabs.Count)
		{
			return;
		}

		if(index == currentIndex)
		{
			return;
		}

		currentIndex = index;
		updateTabDisplay ();
	}
	
	
	private void updateTabDisplay()
	{
		for(int i=0;i < tabs.Count;i++)
		{
			Transform tab = tabs[i];
			UISprite sprite = tab.FindChild<UISprite>("Sprite (tab)");
			GameObject arrow = tab.FindChild("Sprite (tab)/Sprite (tabArrow)").gameObject;
			UILabel label = tab.FindChild<UILabel>("Sprite (tab)/Label");
			UIButton button = tab.GetComponent<UIButton>();

			// The selected tab sits at depth 14 over unselected ones at 11 and stays clickable;
			// with disableOtherTabs the rest are grayed and disabled.
			if(i == currentIndex)
			{
					sprite.spriteName = "Shop_Button_On_Tab";
					sprite.depth = 14;
					label.color = Color.white;
					button.isEnabled = true;
					arrow.SetActive (true);
			}else{                    
				sprite.spriteName = "Shop_Button_Off_Tab";
				sprite.depth = 11;
				if(disableOtherTabs)
				{
					label.color = Color.gray;
					button.isEnabled = false;
				}
				else
				{
					label.color = Color.white;
					button.isEnabled = true;
				}
				arrow.SetActive (false);
			}

		}
	}
}
