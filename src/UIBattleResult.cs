/*
 * Builds and animates the post-battle result panel. A caller creates it with createInstance and
 * then calls setResultData. That call stops the BGM, fills the message text, clones reward rows
 * from template rows, sets the header and the capital ship health, and spawns the victory or
 * defeat animation. The panel stays invisible until that animation sends the "show_window" user
 * data, which reveals it and runs startUIAnimation. That coroutine fades the panel in, counts up
 * the reward numbers, grows the health bar to the value updateCapitalHealthUI stored, and finally
 * scales in the end button.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIBattleResult : MonoBehaviour {

	/// <summary>
	/// setResultData treats only WIN as victory; LOSE and any other value take the defeat branch.
	/// </summary>
	public const int LOSE = 0;
	public const int WIN = 1;

	/// <summary>
	/// Resources path that createInstance loads the panel prefab from.
	/// </summary>
	public const string PREFAB_PATH = "Prefabs/ui/Panel (battleResultUI)";

	[SerializeField]
	private GameObject uiResource;
	[SerializeField]
	private Transform ssRoot;
	[SerializeField]
	private UIPanel topPanel;
	/// <summary>
	/// These three are looked up by child name in Awake, not serialized.
	/// </summary>
	private UILabel resultLabel;
	private GameObject decorationVictory;
	private GameObject decorationDefeat;

	[SerializeField]
	private UILabel textLabel;

	private static readonly Color COLOR_VICTORY_TEXT = Color.white;
	private static readonly Color COLOR_DEFEAT_TEXT = new Color(0.71f, 0.31f, 0.3f);

	/// <summary>
	/// Preloads the victory and defeat animation prefabs one after the other; instantiateAnimation
	/// later asks for the same paths built from the result prefix.
	/// </summary>
	IEnumerator Start() {
		yield return SceneSystem.ASSET.preLoadAssetAsync("Other/SpriteStudio/Victory/Prefab/Vectory_2", typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
		yield return SceneSystem.ASSET.preLoadAssetAsync("Other/SpriteStudio/Victory/Prefab/Defeat_2", typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
	}

	/// <summary>
	/// Overwrites the serialized references by child-name lookup. It sets the panel alpha to 0 so
	/// nothing shows until callBackUserData sets it to 1.
	/// </summary>
	void Awake () {
		this.uiResource = transform.FindChild("GameObject (resources)").gameObject;
		this.ssRoot = transform.FindChild("SpriteStudioRoot");

		this.topPanel = GetComponent<UIPanel>();
		topPanel.alpha = 0;

		Transform headerTf = transform.FindChild("GameObject (header)");
		resultLabel = headerTf.FindChild<UILabel>("Label (result)");
		decorationVictory = headerTf.FindChild("GameObject (decoVictory)").gameObject;
		decorationDefeat = headerTf.FindChild("GameObject (decoDefeat)").gameObject;
	}

	public void setResultData(int result, SimpleJSON.JSONNode retData) {
		SoundSystem soundSystem = FindObjectOfType<SoundSystem>();
		if ( soundSystem != null) {
			soundSystem.stopBGM();
		}

		String prefix = string.Empty;

		// Only WIN (1) picks sound 2 and the "Victory" prefix; every other value picks sound 1 and
		// "Defeat".
		switch(result) {
			case WIN:
				SoundSystem.playSE(2);
				prefix = "Victory";
				break;
			default:
				SoundSystem.playSE(1);
				prefix = "Defeat";
				break;
		}
		
		GameObject root = this.gameObject;
		UITable resourceTable = uiResource.transform.FindChild<UITable>("Table (resource)");
		UITable otherTable = uiResource.transform.FindChild<UITable>("Table (other)");


		print("targetType:" + retData["targetType"].AsInt);
		// A targetType outside 0 to 3 leaves textLabel as it was.
		switch (retData["targetType"].AsInt) {
			//防衛失敗
			case 0:
				//ここには来ない認識
				textLabel.text = string.Empty;
				break;
			//拠点攻撃
			case 1:
				textLabel.text = Localizable.parse("MSG_VICTORY_BASE");
				break;
			//艦船攻撃
			case 2:
				textLabel.text = Localizable.parse("MSG_VICTORY_SHIP");
				break;
			//タイタンアルトアイセン攻撃
			case 3:
				textLabel.text = Localizable.parse("MSG_VICTORY_TA");
				break;
		}

		// Colors are read by fixed slot below, up to slot 6, so the asset needs at least seven
		// entries.
		ColorSetting colorSetting = SceneSystem.ASSET.preLoadAsset<ColorSetting>("Other/data/ResourceColorSetting", AssetSystem.LoadAssetMode.RESOURCES);
		root.transform.FindChild("GameObject (resources)/Label (none)").gameObject.SetActive(false);
		resourceTable.gameObject.SetActive(true);

		// Both template rows must still be active here, because Instantiate copies the template's
		// active state; they are hidden only after all clones exist.
		GameObject baseNode = resourceTable.transform.FindChild("GameObject (reward)").gameObject;
		GameObject secondNode = otherTable.transform.FindChild("GameObject (reward)").gameObject;

		// Titan assault shows only the point row. Otherwise the victory point row always appears,
		// and intel and each stolen resource appear only when above zero.
		if (SceneSystem.isTitanAssault) {
			createResourceItem(0, retData["point"].AsInt, "Common_Icon_Resource_05", "REWARD_DETAIL_RESOURCE_ASSAULT_POINT", baseNode, colorSetting.colors[6]);

		} else {
			createResourceItem(0, retData["trophies"].AsInt, "Common_Icon_VicotyPoint", "REWARD_DETAIL_VICTORY_POINT", baseNode, colorSetting.colors[4]);
			if (retData["intel"].AsInt > 0) {
				// Intel takes index 1 in the other table, so the quartz rows added after it are
				// named from 02_ onward.
				createResourceItem(1, retData["intel"].AsInt, "Common_Icon_Resource_06", "REWARD_DETAIL_RESOURCE_RECON", secondNode, colorSetting.colors[5]);
			}

			//奪ったリソース
			if (retData["stolen"]["resource1"].AsInt > 0) {
				createResourceItem(3, retData["stolen"]["resource1"].AsInt, "Common_Icon_Resource_01", "REWARD_DETAIL_RESOURCE_1", baseNode, colorSetting.colors[0]);
			}
			if (retData["stolen"]["resource2"].AsInt > 0) {
				createResourceItem(4, retData["stolen"]["resource2"].AsInt, "Common_Icon_Resource_02", "REWARD_DETAIL_RESOURCE_2", baseNode, colorSetting.colors[1]);
			}
			if (retData["stolen"]["resource3"].AsInt > 0) {
				createResourceItem(5, retData["stolen"]["resource3"].AsInt, "Common_Icon_Resource_03", "REWARD_DETAIL_RESOURCE_3", baseNode, colorSetting.colors[2]);
			}
		}
		// The first two characters of each key are spliced into the icon name: key "12" gives
		// "Common_Icon_Quartz_1_2". A key shorter than two characters makes Substring throw.
		if (retData["quartzes"].AsObject != null) {
			int n = 2;
			foreach (KeyValuePair<System.String, SimpleJSON.JSONNode> itr in retData["quartzes"].AsObject) {
				String type=itr.Key.Substring(0,1);
				String rare=itr.Key.Substring(1,1);
				createResourceItem(n, itr.Value.AsInt,
								   String.Format("Common_Icon_Quartz_{0}_{1}", type,rare), "REWARD_DETAIL_RESOURCE_QUARTZ", secondNode, colorSetting.colors[2]);
				n++;
			}
		}

		secondNode.SetActive(false);//感謝スタンプは非表示
		baseNode.SetActive(false);//outpostのリソースは非表示
		//画面を再構成させる
		resourceTable.Reposition();
		otherTable.Reposition();

		this.updateHeader(result);
		// The animation is spawned last; its "show_window" event starts the visible part of the
		// result.
		this.createResultAnimation(prefix);


		//艦ヘルス更新
		float beforeHP = retData["beforeShipHP"].AsFloat;
		float currentHP = retData["currentShipHP"].AsFloat;
		int spot = retData["selectShipID"].AsInt;
		// Stores the final and before fill amounts now; startUIAnimation reads them later to
		// animate from the before value to the final one.
		updateCapitalHealthUI(base.transform.FindChild("Panel (capitalHealthUI)/GameObject (capitalHealth)"),
		                      spot,
		                      currentHP,
		                      beforeHP);
	}

	/// <summary>
	/// The prefix picks the prefab: "Defeat" gives "Other/SpriteStudio/Victory/Prefab/Defeat_2",
	/// one of the paths Start preloaded. The animation goes under the back view.
	/// </summary>
	private void createResultAnimation(String prefix) {
		Transform parent = this.ssRoot.FindChild("SpriteStudioView (back)");
		this.instantiateAnimation("Other/SpriteStudio/Victory/Prefab/" + prefix + "_2", parent);
	}

	/// <summary>
	/// Receives the animation's user data strings. Only "show_window" reveals the panel; an
	/// animation that never sends it leaves the panel at alpha 0.
	/// </summary>
	private void callBackUserData(String text) {
		if (text == "show_window") {
			this.topPanel.alpha = 1;
			this.StartCoroutine(this.startUIAnimation());
		}
	}

	/// <summary>
	/// Saves the final bar fill, resets the bar to the before fill, and hides the label and the
	/// button (x scale 0) so each can be animated in afterwards.
	/// </summary>
	private IEnumerator startUIAnimation(){
		var buttonHome = base.transform.FindChild ("Button (endResult)");
		var capitalHealthUI = base.transform.FindChild ("Panel (capitalHealthUI)/GameObject (capitalHealth)");
		var capitalHealthLabel = capitalHealthUI.transform.FindChild<UILabel> ("GameObject (health)/Label (percent)");
		var capitalHealthBar = capitalHealthUI.transform.FindChild<UISprite> ("GameObject (health)/Sprite (healthBar)");
		var capitalHealthBarBefore = capitalHealthUI.transform.FindChild<UISprite> ("GameObject (health)/Sprite (healthBarBefore)");
		var to = capitalHealthBar.fillAmount;
		capitalHealthBar.fillAmount = capitalHealthBarBefore.fillAmount;
		capitalHealthLabel.alpha = 0;
		buttonHome.localScale = new Vector3 (0f, 1f, 1f);
		var ta=TweenAlpha.Begin (topPanel.gameObject, 0.5f, 1);
		bool taFinish = false;
		ta.AddOnFinished (() => taFinish = true);
		// Polls once per frame until the tween's finish callback flips the flag.
		while (!taFinish) {
			yield return null;
		}
		// Every GainNumberTextEffect under the panel starts at once, including the cloned reward
		// rows, and the loop waits until all of them report finished.
		var numberEffects = GetComponentsInChildren<GainNumberTextEffect> ();
		foreach (var e in numberEffects) {
			e.StartAnimation ();
		}
		while (!numberEffects.All(e => e.isFinished)) {
			yield return null;
		}
		var ta2 = TweenAlpha.Begin (capitalHealthLabel.gameObject, 0.1f, 1);
		var tfa=TweenFillAmount.Begin(capitalHealthBar.gameObject,0.5f, to);
		// count reaches 2 only after both the label fade and the bar fill finish; the end button
		// grows in only then.
		int count = 0;
		ta2.AddOnFinished (()=>count++);
		tfa.AddOnFinished (()=>count++);
		while (count<2) {
			yield return null;
		}
		TweenScale.Begin (buttonHome.gameObject, 0.1f, Vector3.one);


	}

	/// <summary>
	/// Loads the prefab synchronously and parents it at unit scale and zero offset. It copies the
	/// parent's layer onto the whole hierarchy so the parent's camera draws it, and routes its user
	/// data events to callBackUserData.
	/// </summary>
	private void instantiateAnimation(String path, Transform parent) {
		GameObject prefab = SceneSystem.ASSET.preLoadAsset<GameObject>(path, AssetSystem.LoadAssetMode.RESOURCES);
		GameObject obj = Instantiate(prefab) as GameObject;
		obj.transform.parent = parent;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		NGUITools.SetLayer(obj, parent.gameObject.layer);
		obj.GetComponent<Script_SpriteStudio_PartsRoot>().CountLoopRemain = 0;
		obj.AddComponent<SpriteStudioCallbackWrapper>().onUserDataSimple += this.callBackUserData;

	}

	/// <summary>
	/// Clones the template as a sibling in the same table, then sets the count text the number
	/// effect shows, the icon and the decoration color. The name uses a two-digit index, so index 3
	/// gives "03_GameObject (reward)".
	/// </summary>
	private void createResourceItem(int index, int value, String spriteName, String localizeKey, GameObject cloneItem, Color color) {
		GameObject instance = GameObject.Instantiate(cloneItem) as GameObject;
		Transform instanceTransform = instance.transform;
		instanceTransform.parent = cloneItem.transform.parent;
		instanceTransform.localScale = Vector3.one;
		GainNumberTextEffect label = instanceTransform.FindChild<GainNumberTextEffect>("Label (value)");
		label.lastString = value + "";
		instanceTransform.FindChild<UISprite>("Sprite (icon)").spriteName = spriteName;
		instanceTransform.FindChild<UISprite>("Sprite (deco)").color = color;
		instance.name = String.Format("{0:00}_{1}", index, cloneItem.name);

		instanceTransform.GetComponent<UISubDescription> ().localizeKey = localizeKey;
	}

	private Scrollable addScrollable() {
		Scrollable scroll = GameObject.Find("GameObject (units)/Panel (unitScroll)/GameObject (container)").gameObject.AddComponent<Scrollable>();
		scroll.allowX = true;
		scroll.allowY = false;
		return scroll;
	}

	/// <summary>
	/// Waits for the asynchronous preload, then takes the texture from the asset system's loaded
	/// cache, so the icon changes on a later frame.
	/// </summary>
	private IEnumerator changePattern(UITexture texture, string imageNmae) {
		string path = "UITextures/Img_L/" + imageNmae;
		yield return StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(path, typeof(Texture), AssetSystem.LoadAssetMode.RESOURCES));
		texture.mainTexture = SceneSystem.ASSET.getLoadedAsset(path) as Texture;
	}

	/// <summary>
	/// HP values are percentages and are divided by 100 for fill. The shown HP is the lower of
	/// current and before, or 0 with forceZero. Before 80.4 and current 65.6 gives "66%←80%" with
	/// fills 0.656 and 0.804. Current 90 with before 80 is clamped to 80, rounds equal, and shows
	/// the no-damage message.
	/// </summary>
	private void updateCapitalHealthUI(Transform capitalHealthUI, int selectShipID, float currentHP, float beforeHP, bool forceZero = false) {
		// 艦船UIの更新
		int id = selectShipID;
		if (capitalHealthUI != null) {
			//モデル
			String imageName = String.Empty;
			// Only IDs 100, 101 and 102 set an image name.
			switch (id) {
			case 100:
				imageName = "Common_Img_Model_CapicalShip_01_L";
				break;
			case 101:
				imageName = "Common_Img_Model_CapicalShip_02_L";		
				break;
			case 102:
				imageName = "Common_Img_Model_CapicalShip_03_L";		
				break;
			}

			UITexture icon = capitalHealthUI.transform.FindChild<UITexture> ("Sprite (icon)");
			this.StartCoroutine(changePattern(icon, imageName));

			//テキスト
			UILabel healthPercetLabel = capitalHealthUI.transform.FindChild<UILabel> ("GameObject (health)/Label (percent)");
			UISprite healthBar = capitalHealthUI.transform.FindChild<UISprite> ("GameObject (health)/Sprite (healthBar)");
			UISprite healthBarBefore = capitalHealthUI.transform.FindChild<UISprite> ("GameObject (health)/Sprite (healthBarBefore)");

			float hp = 0;

			if (forceZero) {
				hp = 0;
			} else {
				hp = currentHP;
				if (beforeHP < hp) {
					hp = beforeHP;
				}
			}

			if (Mathf.Round (beforeHP) > Mathf.Round (hp)) {
				healthPercetLabel.text = string.Format ("{0:F0}%←{1:F0}%", hp, beforeHP);
			} else {
				healthPercetLabel.text = Localizable.parse ("MSG_NO_DAMAGE");
			}

			healthBar.fillAmount = (hp) / 100f;
			healthBarBefore.fillAmount = (beforeHP) / 100f;
		}
	}

	/// <summary>
	/// Only LOSE means defeat here; any other value shows victory.
	/// </summary>
	public void updateHeader(int result) {
		if (result == BattleResultSystem.LOSE) {
			resultLabel.text = Localizable.parse("DEFEAT_TITLE");
			resultLabel.color = COLOR_DEFEAT_TEXT;
			decorationDefeat.SetActive(true);
			decorationVictory.SetActive(false);
		} else {
			resultLabel.text = Localizable.parse("VICTORY_TITLE");
			resultLabel.color = COLOR_VICTORY_TEXT;
			decorationDefeat.SetActive(false);
			decorationVictory.SetActive(true);
		}
	}

	/// <summary>
	/// Loads the panel prefab from Resources, places it under the parent and returns its
	/// UIBattleResult component; setResultData is meant to follow.
	/// </summary>
	public static UIBattleResult createInstance(Transform parent) {
		GameObject create = Resources.Load(PREFAB_PATH) as GameObject;
		GameObject instance = Instantiate(create) as GameObject;
		instance.transform.parent = parent;
		// Assigning parent keeps the world transform, so local scale and position are reset from
		// the prefab's values.
		instance.transform.localScale = create.transform.localScale;
		instance.transform.localPosition = create.transform.localPosition;
		NGUITools.SetLayer(instance, parent.gameObject.layer);//EditorサイドからLayerを設定
		// Restores the prefab's name, dropping the "(Clone)" suffix that Instantiate adds.
		instance.name = create.name;
		return instance.GetComponent<UIBattleResult>();
	}
}
