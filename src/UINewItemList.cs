/*
 * Builds a horizontal row of item views from a list of string pairs. On first use it loads a
 * prefab under this object and finds its table and the two hidden template rows. setDisplayItem
 * then deletes the old rows and clones the plain template for each entry, or the plus template
 * when the entry's second string is "+". Finally it lays out the table and pins the scroll view
 * left or centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class UINewItemList : MonoBehaviour
{
	private const string PREFAB_PATH = "Prefabs/ui/subParts/Panel (newItemList)";

	private UITable table;
	private UIScrollView scrollView;
	private GameObject cloneBase;
	private GameObject cloneBasePlus;
	private GameObject itemObjRoot;
	/// <summary>
	/// Each entry needs at least two strings: [0] is the sprite name and [1] is the label text, or
	/// "+" for a plus marker.
	/// </summary>
	private List<string[]> listItem = new List<string[]>();
	private bool initialized = false;

	private void initialize()
	{
		// Later calls reuse the prefab copy already added, so repeated updates never stack
		// duplicate panels.
		if (!initialized)
		{
			GameObject randomListObj = Resources.Load(PREFAB_PATH) as GameObject;
			itemObjRoot = NGUITools.AddChild(gameObject, randomListObj);
			itemObjRoot.name = "GameObject (newItemList)";

			table = itemObjRoot.transform.FindChild<UITable>("Grid");

			cloneBase = table.transform.FindChild("NewItemViewBase").gameObject;
			// The templates stay inside the table as hidden rows, so the layout skips them.
			cloneBase.SetActive(false);
			
			cloneBasePlus = table.transform.FindChild("Plus").gameObject;
			cloneBasePlus.SetActive(false);

			scrollView = itemObjRoot.GetComponent<UIScrollView>();

			initialized = true;
		}
	}

	public void setDisplayItem(List<string[]> item)
	{
		initialize();
		listItem = item;

		// 見た目も更新
		foreach (Transform obj in table.transform)
		{
			//  テンプレートはまだ消してはいけません
			if (cloneBase != obj.gameObject && cloneBasePlus != obj.gameObject)
			{
				obj.gameObject.SetActive(false);
				// Destroy takes effect only after the current frame, so deactivating first hides
				// the old rows at once.
				Destroy(obj.gameObject);
			}
		}
		
		// Instantiate copies the active state, so the templates are shown briefly to make the
		// clones start active.
		cloneBase.SetActive(true);
		cloneBasePlus.SetActive(true);

		for (int i = 0; i < listItem.Count; ++i)
		{
			GameObject clone = null;
			if (listItem[i][1] != "+")
			{
				clone = GameObject.Instantiate (cloneBase) as GameObject;
				updateStatusView(clone, listItem[i][0], listItem[i][1]);
			}
			else
			{
				clone = GameObject.Instantiate (cloneBasePlus) as GameObject;
			}
			clone.transform.parent = cloneBase.transform.parent;
			// This is only a first position; table.Reposition below sets the final layout.
			clone.transform.localPosition = new Vector3 (i * 1, 0, 0);
			clone.transform.localScale = Vector3.one;
			// Two-digit names, e.g. i = 3 gives "content03".
			clone.name = string.Format("content{0:00}", i);
		}
		
		cloneBase.SetActive(false);
		cloneBasePlus.SetActive(false);
		
		table.Reposition();
		scrollView.InvalidateBounds();
		// If the content is wider than the view, it starts at the left edge; otherwise it is
		// centred.
		if (scrollView.shouldMoveHorizontally)
		{
			scrollView.contentPivot = UIWidget.Pivot.Left;
		}
		else
		{
			scrollView.contentPivot = UIWidget.Pivot.Center;
		}
		scrollView.ResetPosition();
		NGUITools.AddWidgetCollider(table.gameObject);
	}

	private void updateStatusView(GameObject item, string spriteName, string text)
	{
		item.transform.FindChild ("Sprite").GetComponent<UISprite>().spriteName = spriteName;
		item.transform.FindChild ("Label").GetComponentInChildren<UILabel>().text = text;
	}
}
