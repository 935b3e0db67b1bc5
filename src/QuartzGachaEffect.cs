/*
 * Plays a quartz purchase animation as a coroutine: it loads a box texture and a quartz texture,
 * shows the box, fades a glow in, then swaps to particles and the quartz image. It shows a
 * localized name and hides everything on a click. Call the setters before playEffect, since the
 * coroutine reads their fields once it runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class QuartzGachaEffect : MonoBehaviour {

	/// <summary>
	/// When true, the end of the sequence sets isLastGachaEnd; nothing here ever clears either
	/// flag.
	/// </summary>
	public bool isLastGacha;
	public bool isLastGachaEnd;
	
	public GameObject spriteBg;
	public GameObject textureBox;
	public GameObject textureBright;
	public GameObject textureQuartz;
	public GameObject labelQuartz;
	public GameObject Eff_Home_Quartz_Buy;
	
	private Texture boxImage;
	private Texture quartzImage;
	private int imageType_ = 1;
	private string buyQuartzType_ = "r1";

	public void setTextureBoxImageType (int imageType) {
		imageType_ = imageType;
	}

	public void setBuyQuartzType (string buyQuartzType) {
		buyQuartzType_ = buyQuartzType;
	}

	public void playEffect () {
		StartCoroutine(playEffect_());
	}
	
	private IEnumerator playEffect_ () {

		//画像読み込み
		string boxImagePath = "UITextures/quartz/Element_Img_Box_" + (2 + imageType_);
		Debug.Log (boxImagePath);
		// The load must finish before getLoadedAsset is called; with the default imageType_ of 1
		// the path ends in Element_Img_Box_3.
		yield return StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(boxImagePath, typeof(Texture), AssetSystem.LoadAssetMode.RESOURCES));
		this.boxImage = SceneSystem.ASSET.getLoadedAsset(boxImagePath) as Texture;

		// The type code is read by position; the default "r1" gives color "r" and level "1", so
		// the path ends in _r_1.
		string buyQuartzColor = this.buyQuartzType_.Substring(0, 1);
		string buyQuartzLevel = this.buyQuartzType_.Substring(1, 1);
		string quartzImagePath = "UITextures/quartz/Element_img_Quartz_" + buyQuartzColor + "_" + buyQuartzLevel;
		Debug.Log (quartzImagePath);
		yield return StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(quartzImagePath, typeof(Texture), AssetSystem.LoadAssetMode.RESOURCES));
		this.quartzImage = SceneSystem.ASSET.getLoadedAsset(quartzImagePath) as Texture;

		//SE
		SoundSystem.playSE(18);
		
		//boxの表示
		spriteBg.SetActive (true);
		textureBox.SetActive (true);
		textureBox.GetComponent<UITexture>().mainTexture = this.boxImage;
		
		//光を徐々に表示
		yield return new WaitForSeconds(0.5f);
		textureBright.SetActive (true);

		float time = 0.0f;
		// Alpha follows elapsed time, so the fade lasts about one second at any frame rate; the
		// loop's last value is below 1, hence the clamp after it.
		while (time < 1.0f) {
			textureBright.GetComponent<UITexture>().alpha = time;
			yield return null;
			time += Time.deltaTime;
		}
		textureBright.GetComponent<UITexture>().alpha = 1.0f;

		//boxと光を非表示にする
		textureBox.SetActive (false);
		textureBright.SetActive (false);
		
		//Effectの再生
		Eff_Home_Quartz_Buy.SetActive (true);
		foreach (ParticleSystem particleSystem in Eff_Home_Quartz_Buy.GetComponentsInChildren<ParticleSystem>()) {
			particleSystem.Play();
		}

		//Quartz絵の表示
		textureQuartz.GetComponent<UITexture>().mainTexture = this.quartzImage;
		textureQuartz.SetActive (true);
		
		//絵が出た時のSE
		SoundSystem.playSE(40);
		
		//quartzが出現した時の演出
		yield return new WaitForSeconds(1.0f);

		//名前表示
		SoundSystem.playSE(2);
		string color = null;
		// Only r, b and g map to a label; its <level> placeholder is replaced with the level
		// character.
		if (buyQuartzColor == "r") {
			color = Localizable.parse("QUARTZ_RED");
		}else if (buyQuartzColor == "b") {
			color = Localizable.parse("QUARTZ_BLUE");
		}else if (buyQuartzColor == "g") {
			color = Localizable.parse("QUARTZ_GREEN");
		}

		labelQuartz.SetActive (true);
		labelQuartz.GetComponent<UILabel>().text = color.Replace("<level>", buyQuartzLevel);
		
		//クリックしたら終了
		yield return new WaitForSeconds (1.0f);
		// The prior wait stops an early click from skipping the name; GetMouseButtonUp is true
		// only in the frame the left button is released.
		while (!Input.GetMouseButtonUp(0)) {
			yield return null;
		}
		//ガチャ演出の終了
		spriteBg.SetActive (false);
		foreach (ParticleSystem particleSystem in Eff_Home_Quartz_Buy.GetComponentsInChildren<ParticleSystem>()) {
			particleSystem.Stop();
		}
		Eff_Home_Quartz_Buy.SetActive (false);
		textureQuartz.SetActive (false);
		labelQuartz.SetActive (false);
		if (isLastGacha) {
			isLastGachaEnd = true;
		}
	}	
}
