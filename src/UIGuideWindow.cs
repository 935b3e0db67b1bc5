/*
 * Opens a guide window on the UI root that fades in with localized text, optionally with a
 * bouncing arrow pointing at a target object. A static reference to the newest window lets isOpend
 * report whether one is showing. Each frame, the window destroys itself when the scene differs
 * from the one it was opened in, when a scene wipe overlaps, or when a sub menu is visible.
 * Closing fades out before destroying, and destruction also removes the arrow.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class UIGuideWindow : MonoBehaviour {

	public const string PREFAB_NAME = "Prefabs/ui/Panel (guideWindow)";

	// 閉じるボタンを押した時のコールバック
	public event System.Action onCloseButton = (() => {});

	[SerializeField] UIWidget widget;
	[SerializeField] UILabel label;
	GameObject boundArrow;

	int createScene;

	static UIGuideWindow instance = null;
	public static bool isOpend {
		get { return instance != null; }
	}


	void Awake() {
		// A newer window replaces the earlier reference here. OnDestroy clears it only if it still
		// points to this window.
		instance = this;
		widget.alpha = 0.0f;
	}

	void Start() {
		StartCoroutine(fadeIn());
	}

	void Update() {
		if(SceneSystem.SCENE != createScene) {
			Destroy(gameObject);
		}

		else if(SceneTransition.getWipeState() == SceneTransition.WipeState.OVERLAPPED) {
			Destroy(gameObject);
		}

		// Destroy when quest menu is open
		else if(UISubMenuSystem.visibleUI) {
			Destroy(gameObject);
		}
	}

	void setLocalizeKey(string key) {
		label.text = Localizable.parse(key);
	}

	void setBoundArrow(GameObject go) {
		if(go == null) {
			return;
		}

		int layer = go.layer;

		// 非表示のオブジェクトは無視
		if(go.activeInHierarchy == false){
			return;
		}
		// Targets whose squared scale is under 0.1 are skipped; a uniform 0.1 scale gives 0.03.
		// Layer 8 is judged by local scale, every other layer by world scale.
		if(layer == 8) {
			// scaleの計算値が0的なやつは無視
			if(go.transform.localScale.sqrMagnitude < 0.1f) {
				return;
			}
		}
		else {
			if(go.transform.lossyScale.sqrMagnitude < 0.1f) {
				return;
			}
		}

		boundArrow = (GameObject)Instantiate(Resources.Load("Prefabs/tutorial/Panel (bouncingArrow)"));

		// Layer 8 parents the arrow to the target, 80 units above it. Layer 9 puts it on the UI
		// root and follows the target with a 5 unit offset. Any other layer leaves the arrow
		// unparented.
		switch(go.layer)
		{
		case 8:
			boundArrow.transform.parent = go.transform;
			boundArrow.transform.localPosition = new Vector3(0, 80, 0); break;
		case 9:
			boundArrow.transform.parent = UISystem.instance.transform;
			WorldObjectTrackable track = boundArrow.AddComponent<WorldObjectTrackable>();
			track.target = go.transform;
			track.offset = new Vector3(0, 5, 0); break;
		}

		boundArrow.transform.localScale = Vector3.one;
		boundArrow.name = "Panel (bouncingArrow)";
		boundArrow.transform.GetChild(0).gameObject.AddComponent<Bouncable>();
		boundArrow.GetComponent<UIPanel>().depth = 5;
	}

	// 閉じるボタンで消す(コールバック付き)
	public void onClose() {
		StartCoroutine(fadeOut());
		// The callback fires at once, before the fade out finishes.
		onCloseButton.Invoke();
	}

	// 閉じる(遷移でクエスト画面に戻したい時ようのメソッド)
	public void close() {
		StartCoroutine(fadeOut());
	}

	IEnumerator fadeIn()
	{
		yield return DOTween.To((float f) => {widget.alpha = f;},
			0.0f, 1.0f, 0.3f).WaitForCompletion();
	}

	IEnumerator fadeOut()
	{
		yield return DOTween.To((float f) => {widget.alpha = f;},
			1.0f, 0.0f, 0.3f).WaitForCompletion();

		Destroy(gameObject);
	}

	public void OnDestroy() {
		if(boundArrow != null) {
			Destroy(boundArrow);
		}

		if(instance == this) {
			instance = null;
		}

		onCloseButton = null;
	}



	/// <summary>
	/// prefab(ガイド表示ウィンドウ)を元に
	/// インスタンスを生成する関数
	/// </summary>
	/// <returns>生成したインスタンス</returns>
	/// <param name="arrowTarget">説明する対象. nullの場合は矢印なし.</param>
	public static UIGuideWindow open(string localizeKey, GameObject arrowTarget) {
		// 生成
		Transform prefab = SceneSystem.ASSET.preLoadAsset<Transform>(PREFAB_NAME, AssetSystem.LoadAssetMode.RESOURCES);
		Transform guideWindowTransform = (Transform)UnityEngine.Object.Instantiate(prefab);

		// UIRootに追加
		guideWindowTransform.parent = UISystem.instance.transform;
		guideWindowTransform.ResetLocalRTS();

		UIGuideWindow guideWindow = guideWindowTransform.GetComponent<UIGuideWindow>();

		// Anchored to the UI root, so the window's widget follows the root's size.
		guideWindow.widget.SetAnchor(guideWindowTransform.parent);

		// ラベルの設定
		guideWindow.setLocalizeKey(localizeKey);

		// arrowオブジェクトの指定があれば
		if(arrowTarget != null) {
			guideWindow.setBoundArrow(arrowTarget);
		}

		// 生成されたシーン情報を記録しておく
		guideWindow.createScene = SceneSystem.SCENE;


		return guideWindow;	
	}
	// 引数少なめのやーつの便宜
	public static void open(string localizeKey) {
		open(localizeKey, null);
	}
}
