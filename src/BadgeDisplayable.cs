using System;
using UnityEngine;

/// <summary>
/// Count badge on a button: how many structures the player can newly build, all of them for
/// category 0 or those of a ShopList category. Its children show only while the count is above zero.
/// </summary>
public class BadgeDisplayable : MonoBehaviour
{
	public int category = 0;
	public UILabel label;

	void Start()
	{
		refresh();
	}

	public void refresh()
	{
		int count = 0;
		// Only the civic and military tabs sell structures.
		if (category == 0 || category == ShopList.CATEGORY_CIVIC || category == ShopList.CATEGORY_MILITARY) {
			int[] items = (category == 0) ? null : ShopList.createItemListFromCategory(category);
			foreach (int id in HomeSystem.canNewBuildTypes()) {
				if (items == null || Array.IndexOf(items, id) >= 0) {
					count++;
				}
			}
		}
		foreach (Transform child in transform) {
			child.gameObject.SetActive(count > 0);
		}
		if (label != null) {
			label.text = count.ToString();
		}
	}

	public static void refreshWithCategory(int category)
	{
		foreach (BadgeDisplayable badge in FindObjectsOfType<BadgeDisplayable>()) {
			if (badge.category == category) {
				badge.refresh();
			}
		}
	}
}
