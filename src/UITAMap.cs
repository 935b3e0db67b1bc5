using UnityEngine;

/// <summary>
/// The titan assault map (scene 12): a row for each area of the operation, with its name, points and health. A click
/// on an area that is neither destroyed nor under another player's attack starts its battle.
/// </summary>
public class UITAMap : MonoBehaviour
{
	[SerializeField]
	private GameObject areaItem;

	public static UITAMap create()
	{
		return SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/TitanAssault/Panel (TAMap)").GetComponent<UITAMap>();
	}

	void Start()
	{
		TitanAssaultSystem titanAssault = SceneSystem.DATA.titanAssaultSystem;
		// The explosion of the area the last battle destroyed has no effect in the code.
		titanAssault.requestCurrentAreaExplosion = false;

		// Rows are named with the area's index, which onClickArea reads back.
		foreach (TAAreaData area in titanAssault.taStatus.areas) {
			GameObject item = NGUITools.AddChild(areaItem.transform.parent.gameObject, areaItem);
			item.name = area.index.ToString("D2");
			item.transform.FindChild<UILabel>("Label (name)").text = area.getAreaName();
			item.transform.FindChild<UILabel>("Label (point)").text = area.currentPoint + " / " + area.point;
			item.transform.FindChild<UISprite>("Sprite (health)").fillAmount = area.healthPercent / 100f;
		}
		areaItem.SetActive(false);
		areaItem.transform.parent.GetComponent<UITable>().repositionNow = true;
	}

	public void onClickArea()
	{
		TAAreaData area = SceneSystem.DATA.titanAssaultSystem.taStatus.areas[int.Parse(UIButton.current.name)];
		if (area.destroyed || area.isAttacking) {
			return;
		}
		SceneTransition.wipeIn();
		SceneSystem.DATA.getDebugTitanAreaByUid(area.areaID, SceneSystem.SCENE_TA_BATTLE);
	}
}
