using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cost display with one row per resource, each child named after its key ("resource1" ...)
/// with a UILabel: rows of the given costs show the amount, red when the player has less; the
/// others are hidden.
/// </summary>
public class ResourceCostList : MonoBehaviour
{
	public void updateView(Dictionary<string, int> costs)
	{
		SimpleJSON.JSONNode player = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0];
		foreach (Transform row in transform) {
			int cost;
			bool shown = costs.TryGetValue(row.name, out cost);
			row.gameObject.SetActive(shown);
			if (!shown) {
				continue;
			}
			UILabel label = row.GetComponentInChildren<UILabel>();
			label.text = cost.ToString();
			label.color = player[row.name].AsInt < cost ? Color.red : Color.white;
		}
	}
}
