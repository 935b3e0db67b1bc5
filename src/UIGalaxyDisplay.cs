/*
 * Shows a galaxy-map marker for one star. create() puts a prefab copy under the 3D map UI
 * container, and callers pin it to a world transform and fill in the name, level and label text.
 * refreshWithStarData picks one icon number from the star's type and flags. That number then
 * drives the sprite name, the widget colors, the badge, the level base and the extra label.
 * Visibility is kept in widget alpha, and the color refresh preserves it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class UIGalaxyDisplay : MonoBehaviour {

	private const string PREFAB_PATH = "Prefabs/ui/Panel (galaxyDisplay)";

	[SerializeField] WorldObjectTrackable worldTrackable;
	[SerializeField] UIWidget[] widgets;
	[SerializeField] UIWidgetColorChange[] widgetColors;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel levelLabel;
	[SerializeField] UISprite iconSprite;
	[SerializeField] GameObject levelBaseSprite;
	[SerializeField] GameObject badge;
	[SerializeField] UILabel taLabel;

	// Table of name of type and number of sprites for icon
	Dictionary<string, int> typeToNumber = new Dictionary<string, int>() {
		{"boss", 9}, {"galaxyDiamonds", 3}, {"attention", 4},
		{"player", 5}, {"own", 6}, {"npc", 7}, {"event1", 8},
		{"titan", 10}, {"noise", 11}
	};

	// Private
	private static ColorSetting colorSetting = null;
	private bool _visible = true;

	//Public
	public bool visible {
		get { return _visible; }
		// Only a real change writes to the widgets. Instances start visible without any alpha
		// being written.
		set { 
			if(_visible != value) {
				_visible = value;
				setVisible();
			}
		}
	}

	// Lifecycle
	void Awake() {
		// Loaded by the first Awake only, then shared by every instance through the static field.
		if(colorSetting == null) {
			colorSetting = SceneSystem.ASSET.preLoadAsset<ColorSetting>("Other/data/GalaxyDisplayColorSetting", AssetSystem.LoadAssetMode.RESOURCES);
		}
	}

	// Method
	private void setVisible() {
		if(visible) {
			Array.ForEach(widgets, w => { w.alpha = 1f; });
		}
		else {
			Array.ForEach(widgets, w => { w.alpha = 0f; });
		}
	}

	public void setTrackTarget(Transform target) {
		worldTrackable.target = target;
	}

	public void setName(string playerName) {
		nameLabel.text = playerName;
	}

	public void setLevel(int level) {
		levelLabel.text = level.ToString();
		// Zero or below hides the level base. refreshWithStarData shows it again for every type
		// except galaxyDiamonds, so the order of calls decides the result.
		if(level <= 0) {
			levelBaseSprite.SetActive(false);
		} else {
			levelBaseSprite.SetActive(true);
		}
	}

	public void setTaLabel(string text) {
		taLabel.text = text;
	}

	public void forceOwnDisplay() {
		// This is the sprite the "own" entry (6) would give, but the widget colors are left as
		// they were.
		iconSprite.spriteName = "GalaxyMap_Icon_Off_Map_06";
		badge.SetActive(false);
		taLabel.gameObject.SetActive(false);
	}

	public void refreshWithStarData(GalaxyStar star) {

		string type = star.type;

		// isAttention is checked last, so a star that is both player and attention is shown as
		// attention.
		if(star.isPlayer)
			type = "player";
		if(star.isAttention)
			type = "attention";

		// The number is the sprite suffix and, minus one, the color index: "boss" gives
		// "GalaxyMap_Icon_Off_Map_09" and index 8. A type missing from the table throws here.
		int number = typeToNumber[type];

		if(iconSprite != null) {
			iconSprite.spriteName = "GalaxyMap_Icon_Off_Map_" + number.ToString("00");
		}
		else {
			Debug.Log("Sprite was null");
		}

		foreach(var wcolor in widgetColors) {
			// Alpha is saved and restored around the color change, so hidden or faded widgets stay
			// that way.
			float a = wcolor.widget.alpha;
			wcolor.index = number - 1;
			wcolor.changeColor();
			wcolor.widget.alpha = a;
		}


		if(type == "galaxyDiamonds") {
			levelBaseSprite.SetActive(false);
		}
		else {
			levelBaseSprite.SetActive(true);
		}

		if(star.isCanFindNew) {
			badge.SetActive(true);
		} else {
			badge.SetActive(false);
		}

		// Titan
		if(type == "titan" || type == "noise") {
			taLabel.gameObject.SetActive(true);
		}
		else {
			taLabel.gameObject.SetActive(false);
		}
	}

	// Static methods
	public static UIGalaxyDisplay create() {
		// Setting the parent keeps the world transform, so local position and scale are reset
		// afterwards to place the marker at the container origin at unit size.
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>(PREFAB_PATH, AssetSystem.LoadAssetMode.RESOURCES);
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		Transform t = go.transform;
		t.parent = UISystem.instance.galaxyMap3DUIContainer.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		go.name = "GameObject (displayObject)";

		return go.GetComponent<UIGalaxyDisplay>();
	}
}
