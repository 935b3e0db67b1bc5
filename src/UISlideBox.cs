/*
 * Shows one string from itemList in a label and steps through the list with wraparound at both
 * ends. The index setter refreshes the label only when the value changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISlideBox : MonoBehaviour {
	public List<string> itemList = new List<string>();
	public UILabel label;
	private int _index;
	
	public int index{
		get{return _index;}
		set{
			if(_index != value)
			{
				_index = value;
				refresh();
			}
		}
	}


	public void Start()
	{
		refresh();
	}

	public void prev(){
		_index--;
		// Stepping back from 0 wraps to the last item, so with 3 items the index becomes 2.
		if(_index < 0) _index = itemList.Count - 1;
		refresh ();
	}
	
	public void next(){
		_index = (_index+1) % itemList.Count;
		refresh ();
	}

	public string getSelectValue(){
		return itemList [_index];
	}

	private void refresh(){
		label.text = itemList [index];
	}
}
