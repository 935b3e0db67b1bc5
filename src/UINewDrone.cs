/*
 * Shows an unlock announcement panel for a drone, a capital ship or a skill. The static Open
 * instantiates the panel prefab through SceneSystem and hands the type code to initData. initData
 * resolves the child widgets by path, hides or collapses them, fills the labels and starts loading
 * the large image, then plays a timed sequence of NGUI tweens. close reads the type code stored in
 * unlockType, the only state initData and close share, to decide whether to add
 * AdvancedTutorialSystem before closing through UIClosable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class UINewDrone : MonoBehaviour {

	GameObject panel;
	GameObject decoRing1;
	GameObject decoRing2;
	GameObject unitImage;
	GameObject unitBG1;
	GameObject unitBG2;
	GameObject unitCircle;
	GameObject unitEffect;

	GameObject levelTitle;
	GameObject levelTitle2;
	GameObject titleEffect;
	GameObject closeButton;
	GameObject guideName;
	GameObject guideDisc;

	/// <summary>
	/// Type code passed to Open; it stays 0 until initData runs and is read again in close.
	/// </summary>
	int unlockType = 0;


	public static void Open( int type )
	{
		Debug.Log("New Drone Open");
		//generate instance
		GameObject instance = SceneSystem.WORLD.GetComponent<SceneSystem>()
			.instanceUI( "ui/Panel (newDrone)" );

		// initData is reached only from here, and every widget field stays null until it has run.
		UINewDrone tutorialSystem = instance.GetComponent<UINewDrone>();
		tutorialSystem.initData( type );
	}

	/// <summary>
	/// ui close request
	/// </summary>
	public void close()
	{
		// The advanced tutorial is attached only for the second capital ship, and only while
		// isExecTutorial(1005) returns false, so it is not added again once that tutorial is
		// reported as run.
		if( unlockType == Status.ID_CAPITAL_2 && !AdvancedTutorialSystem.isExecTutorial(1005))
		{
			SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>();
		}
		
		// Closing goes through the UIClosable component on the same object, which must be present
		// on the prefab.
		GetComponent<UIClosable>().Close();
	}

	void initData( int type )
	{
		this.unlockType = type;
		// FindChild returns null for a missing path, and the following .gameObject then throws, so
		// every path here must match the prefab hierarchy; closeButton alone is looked up on the
		// panel itself rather than under root.
		panel   = transform.FindChild("root").gameObject;

		decoRing1 = panel.transform.FindChild ("GameObject (modelBase)/Sprite (decoRing01)").gameObject;
		decoRing2 = panel.transform.FindChild ("GameObject (modelBase)/Sprite (decoRing02)").gameObject;
		unitBG1 = panel.transform.FindChild ("GameObject (modelBase)/Panel (bg)/Sprite1").gameObject;
		unitBG2 = panel.transform.FindChild ("GameObject (modelBase)/Panel (bg)/Sprite2").gameObject;
		unitCircle = panel.transform.FindChild ("GameObject (modelBase)/Sprite (circle)").gameObject;
		unitImage = panel.transform.FindChild ("GameObject (modelBase)/Texture (unitImage)").gameObject;
		unitEffect = panel.transform.FindChild ("GameObject (modelBase)/Sprite (effect)").gameObject;

		levelTitle = panel.transform.FindChild ("Label (title)").gameObject;
		levelTitle2 = panel.transform.FindChild ("Label (title2)").gameObject;
		titleEffect = panel.transform.FindChild ("Sprite (titleEffect)").gameObject;
		guideName = panel.transform.FindChild ("Label (name)").gameObject;
		guideDisc = panel.transform.FindChild ("Label (disc)").gameObject;

		closeButton = transform.FindChild ("Button (close)").gameObject;

		//init
		levelTitle.GetComponent<UILabel>().alpha = 0;
		levelTitle2.GetComponent<UILabel>().alpha = 0;
		titleEffect.GetComponent<UISprite> ().alpha = 0.5f;
		titleEffect.transform.localScale = new Vector3(0,0,1);
		decoRing1.GetComponent<UISprite> ().alpha = 0;
		decoRing2.GetComponent<UISprite> ().alpha = 0;
		unitBG1.GetComponent<UISprite> ().alpha = 0;
		unitBG2.GetComponent<UISprite> ().alpha = 0;
		unitCircle.GetComponent<UISprite> ().alpha = 0;
		unitCircle.transform.localScale = new Vector3(0,0,1);
		unitEffect.transform.localScale = new Vector3(0,0,1);
		unitImage.GetComponent<UITexture> ().alpha = 0;
		unitImage.transform.localScale = new Vector3(0,0,1);
		guideName.transform.localScale = new Vector3(1,0,1);
		guideDisc.transform.localScale = new Vector3(1,0,1);

		// There is no default case, so a type not listed below leaves every label empty.
		string title = string.Empty, imageName = string.Empty, name = string.Empty, disc = string.Empty;
		switch (this.unlockType)
		{
		// The drone cases share the UNLOCKED_DRONE_TITLE title and differ only in image name and
		// the name and message keys.
		case Status.ID_DRONE_2://02
			title = Localizable.parse ("UNLOCKED_DRONE_TITLE");
			imageName = "Home_img_Drone_02";
			name = Localizable.parse ("STRUCTURE_NAME_DRONE_ROCKET");
			disc = Localizable.parse ("MSG_UNLOCK_DRONE_02");
			break;
		case Status.ID_DRONE_3://03
			title = Localizable.parse ("UNLOCKED_DRONE_TITLE");
			imageName = "Home_img_Drone_03";
			name = Localizable.parse ("STRUCTURE_NAME_DRONE_HEAVY");
			disc = Localizable.parse ("MSG_UNLOCK_DRONE_03");
			break;
			
		case Status.ID_DRONE_7://7
			title = Localizable.parse ("UNLOCKED_DRONE_TITLE");
			imageName = "Home_img_Drone_07";
			name = Localizable.parse ("STRUCTURE_NAME_DRONE_SAUCER");
			disc = Localizable.parse ("MSG_UNLOCK_DRONE_07");
			break;
		case Status.ID_DRONE_8://08
			title = Localizable.parse ("UNLOCKED_DRONE_TITLE");
			imageName = "Home_img_Drone_08";
			name = Localizable.parse ("STRUCTURE_NAME_DRONE_MINE");
			disc = Localizable.parse ("MSG_UNLOCK_DRONE_08");
			break;
		case Status.ID_DRONE_9://09
			title = Localizable.parse ("UNLOCKED_DRONE_TITLE");
			imageName = "Home_img_Drone_09";
			name = Localizable.parse ("STRUCTURE_NAME_DRONE_MISSILE");
			disc = Localizable.parse ("MSG_UNLOCK_DRONE_09");
			break;
		case Status.ID_DRONE_10://10
			title = Localizable.parse ("UNLOCKED_DRONE_TITLE");
			imageName = "Home_img_Drone_10";
			name = Localizable.parse ("STRUCTURE_NAME_DRONE_SLASH");
			disc = Localizable.parse ("MSG_UNLOCK_DRONE_10");
			break;
		case Status.ID_DRONE_11://11
			title = Localizable.parse ("UNLOCKED_DRONE_TITLE");
			imageName = "Home_img_Drone_11";
			name = Localizable.parse ("STRUCTURE_NAME_DRONE_NINJA");
			disc = Localizable.parse ("MSG_UNLOCK_DRONE_11");
			break;
		// Capital ship cases use the UNLOCKED_CS_TITLE title instead of the drone title.
		case Status.ID_CAPITAL_2:
			title = Localizable.parse ("UNLOCKED_CS_TITLE");
			imageName = "Common_Img_Model_CapicalShip_02_L";
			name = Localizable.parse ("STRUCTURE_NAME_CAPITAL_2");
			disc = Localizable.parse ("MSG_UNLOCK_CAPITAL_SHIP_02");
			break;
		case Status.ID_CAPITAL_3:
			title = Localizable.parse ("UNLOCKED_CS_TITLE");
			imageName = "Common_Img_Model_CapicalShip_03_L";
			name = Localizable.parse ("STRUCTURE_NAME_CAPITAL_3");
			disc = Localizable.parse ("MSG_UNLOCK_CAPITAL_SHIP_03");
			break;
		// Skill unlocks are matched by raw numbers rather than Status constants; each maps to its
		// own image and keys, for example 311 uses Battle_Icon_Skill_12_L and SKILL_NAME_12.
		case 300:
			title = Localizable.parse ("UNLOCKED_SKILL_TITLE");
			imageName = "Battle_Icon_Skill_01_L";
			name = Localizable.parse ("SKILL_NAME_1");
			disc = Localizable.parse ("MSG_UNLOCK_SKILL_01");
			break;
		case 311:
			title = Localizable.parse ("UNLOCKED_SKILL_TITLE");
			imageName = "Battle_Icon_Skill_12_L";
			name = Localizable.parse ("SKILL_NAME_12");
			disc = Localizable.parse ("MSG_UNLOCK_SKILL_12");
			break;
		case 302:
			title = Localizable.parse ("UNLOCKED_SKILL_TITLE");
			imageName = "Battle_Icon_Skill_03_L";
			name = Localizable.parse ("SKILL_NAME_3");
			disc = Localizable.parse ("MSG_UNLOCK_SKILL_03");
			break;
		case 314:
			title = Localizable.parse ("UNLOCKED_SKILL_TITLE");
			imageName = "Battle_Icon_Skill_15_L";
			name = Localizable.parse ("SKILL_NAME_15");
			disc = Localizable.parse ("MSG_UNLOCK_SKILL_15");
			break;
		case 303:
			title = Localizable.parse ("UNLOCKED_SKILL_TITLE");
			imageName = "Battle_Icon_Skill_04_L";
			name = Localizable.parse ("SKILL_NAME_4");
			disc = Localizable.parse ("MSG_UNLOCK_SKILL_04");
			break;
		case 312:
			title = Localizable.parse ("UNLOCKED_SKILL_TITLE");
			imageName = "Battle_Icon_Skill_14_L";
			name = Localizable.parse ("SKILL_NAME_14");
			disc = Localizable.parse ("MSG_UNLOCK_SKILL_14");
			break;

		}
		// Both title labels get the same text; levelTitle2 is the copy that flashes out behind the
		// main title when its scale tween ends.
		levelTitle.GetComponent<UILabel>().text = title;
		levelTitle2.GetComponent<UILabel>().text = title;

		// The image loads asynchronously, so its fade and scale tweens may run before the texture
		// is assigned.
		StartCoroutine (changePattern (unitImage.GetComponent<UITexture> (), imageName));

		guideName.GetComponent<UILabel>().text = name;
		guideDisc.GetComponent<UILabel>().text = disc;

		// Execute animation
		TweenAlpha.Begin (decoRing1, 0.2f, 1f);
		TweenAlpha.Begin (decoRing2, 0.2f, 1f);
		TweenAlpha.Begin (unitImage, 0.2f, 1f);
		TweenAlpha.Begin (unitCircle, 0.2f, 1f);
		TweenPosition.Begin (decoRing2, 0.3f, new Vector3 (0, 94, 0));
		TweenScale.Begin (unitImage, 0.3f, new Vector3 (1, 1, 1));
		TweenScale.Begin (unitCircle, 0.3f, new Vector3 (1, 1, 1));
		TweenAlpha.Begin (unitBG1, 0.3f, 1f);
		TweenAlpha.Begin (unitBG2, 0.3f, 1f);
		TweenAlpha.Begin (unitEffect, 0.3f, 0f).delay = 0.2f;
		TweenScale.Begin (unitEffect, 0.3f, new Vector3 (3.5f, 3.5f, 1)).delay = 0.2f;

		TweenScale.Begin (titleEffect, 0.5f, new Vector3 (10, 1, 1)).delay = 0.5f;
		TweenAlpha.Begin (titleEffect, 1, 0).delay = 0.5f;

		TweenAlpha.Begin (levelTitle, 0.2f, 1f).delay = 0.5f;
		// The tween is kept in tss so a finish callback can be attached; EventDelegate.Set
		// replaces any callbacks already on onFinished.
		TweenScale tss = TweenScale.Begin (levelTitle, 0.2f, new Vector3 (1.3f, 1.3f, 1));
		tss.delay = 0.5f;
		EventDelegate.Set (tss.onFinished, delegate {
			// When the 1.3 overshoot ends at 0.7 s, the title snaps back to normal size, and the
			// copy appears at full alpha, then fades out while growing to 1.6.
			levelTitle.transform.localScale = new Vector3 (1, 1, 1);
			levelTitle2.GetComponent<UILabel> ().alpha = 1;
			TweenAlpha.Begin (levelTitle2, 0.5f, 0f);
			TweenScale.Begin (levelTitle2, 0.5f, new Vector3 (1.6f, 1.6f, 1));
		});

		TweenScale.Begin (guideName, 0.1f, new Vector3 (1, 1.5f, 1)).delay = 0.9f;
		// Only guideDisc's tween carries the callback; both label tweens share the 0.9 s delay and
		// 0.1 s duration, so at 1.0 s it resets both labels from 1.5 to normal height.
		tss = TweenScale.Begin (guideDisc, 0.1f, new Vector3 (1, 1.5f, 1));
		tss.delay = 0.9f;
		EventDelegate.Set (tss.onFinished, delegate {
			guideName.transform.localScale = new Vector3 (1, 1, 1);
			guideDisc.transform.localScale = new Vector3 (1, 1, 1);
		});
	}

	/// <summary>
	/// Waits for the asset system's async preload to finish, then reads the loaded asset by the
	/// same path; the as cast assigns null if the asset is not a Texture.
	/// </summary>
	IEnumerator changePattern( UITexture texture , string imageNmae )
	{
		string path = "UITextures/Img_L/" + imageNmae;
		
		yield return StartCoroutine( SceneSystem.ASSET.preLoadAssetAsync( path ,
		                                                                 typeof(Texture) ,
		                                                                 AssetSystem.LoadAssetMode.RESOURCES ) );
		
		texture.mainTexture = SceneSystem.ASSET.getLoadedAsset ( path ) as Texture;
	}
}
