/*
 * Shows the star command level-up panel. Open builds the panel from its prefab. initData caches
 * the child objects, builds a grid of unlock tiles from the structure table and the drone unlock
 * table, and schedules a timed run of tweens that reveals each element. A coroutine loads the
 * model image for the current level band. close either plays an exit sweep and hands over to the
 * new-drone screen, or queues a tutorial at level 2 and then closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class UISCLevelUp : MonoBehaviour
{
	/// <summary>
	/// The "root" child: most other references are found beneath it, and close slides it off to the
	/// right.
	/// </summary>
	private GameObject panel;
	private GameObject dots1;
	private GameObject dots2;
	private GameObject decoRing1;
	private GameObject decoRing2;
	private GameObject unitImage;
	private GameObject effect2;
	private GameObject levelTitle;
	private GameObject levelTitle2;
	private GameObject titleEffect;
	private GameObject levelLabel;
	private GameObject levelDeco1;
	private GameObject levelDeco2;
	private GameObject unlockLabel;
	private GameObject newItemViewBase;
	private GameObject closeButton;
	private static Action ago;
	/// <summary>
	/// The panel is set up as soon as it is instantiated. Above level 3 (for example at level 4,
	/// but not at 3), a review window is chained to run after the panel closes.
	/// </summary>
	public static void Open()
	{
		GameObject gameObject = SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/Panel (scLevelUp)");
		gameObject.GetComponent<UISCLevelUp>().initData();
		int starCommandLevel = SceneSystem.DATA.getStarCommandLevel(0);
		if (starCommandLevel > 3)
		{
			UIClosable closable = gameObject.GetComponent<UIClosable>();
			closable.postProcess += new Action(delegate
			{
				UIOpenReview.openWindow("STAR_COMMAND_LEVELUP");
			});
		}
	}
	/// <summary>
	/// dronesUnlocked for the current level picks the path: nonzero plays the exit sweep, zero
	/// closes at once.
	/// </summary>
	public void close()
	{
		StructureLevel level = StructureMap.getLevel(0, SceneSystem.DATA.getStarCommandLevel(0));
		int num = (int)level.dronesUnlocked;
		if (num != 0)
		{
			// Hiding the button stops a second close while the exit tweens run.
			this.closeButton.SetActive(false);
			// The dots are reset to the left so they can sweep across again.
			this.dots1.transform.localPosition = new Vector3(-650f, 0f, 0f);
			this.dots2.transform.localPosition = new Vector3(-700f, 0f, 0f);
			this.dots2.transform.localScale = new Vector3(1f, 1f, 1f);
			TweenPosition.Begin(this.dots1, 0.5f, new Vector3(870f, 0f, 0f));
			TweenPosition.Begin(this.dots2, 0.5f, new Vector3(870f, 0f, 0f));
			TweenScale.Begin(this.dots2, 0.2f, new Vector3(3f, 1f, 1f));
			TweenPosition tweenPosition = TweenPosition.Begin(this.panel, 0.5f, new Vector3(1420f, 0f, 0f));
			// The panel starts leaving 0.4s after the dots, so it finishes at about 0.9s.
			tweenPosition.delay = 0.4f;
			// The drone screen opens with the unlocked count before this panel is closed.
			EventDelegate.Set(tweenPosition.onFinished, delegate
			{
				UINewDrone.Open(num);
				base.GetComponent<UIClosable>().Close();
			});
		}
		else
		{
			// Queues tutorial 1007 only at level 2, and only if it has not yet run.
			if (SceneSystem.DATA.getStarCommandLevel(0) == 2 && !AdvancedTutorialSystem.isExecTutorial(1007))
			{
				AdvancedTutorialSystem component = SceneSystem.WORLD.GetComponent<AdvancedTutorialSystem>();
				// The tutorial system is added to WORLD if absent; if it is present and running
				// 1006, that tutorial is moved to its next phase.
				if (component == null)
				{
					SceneSystem.WORLD.AddComponent<AdvancedTutorialSystem>().tutorialQueue.Enqueue(1007);
				}
				else
				{
					component.tutorialQueue.Enqueue(1007);
					if (AdvancedTutorialSystem.TYPE == 1006)
					{
						AdvancedTutorialSystem.incrementPhase();
					}
				}
			}
			base.GetComponent<UIClosable>().Close();
		}
	}
	private void initData()
	{
		// Each lookup assumes the child exists; a missing path gives a null Transform, and reading
		// .gameObject then throws.
		this.panel = base.transform.FindChild("root").gameObject;
		this.dots1 = base.transform.FindChild("Sprite (dots1)").gameObject;
		this.dots2 = base.transform.FindChild("Sprite (dots2)").gameObject;
		this.decoRing1 = this.panel.transform.FindChild("GameObject (modelBase)/Sprite (decoRing01)").gameObject;
		this.decoRing2 = this.panel.transform.FindChild("GameObject (modelBase)/Sprite (decoRing02)").gameObject;
		this.unitImage = this.panel.transform.FindChild("GameObject (modelBase)/Texture (unitImage)").gameObject;
		this.effect2 = this.panel.transform.FindChild("GameObject (modelBase)/Sprite (effect2)").gameObject;
		this.levelTitle = this.panel.transform.FindChild("Label (title)").gameObject;
		this.levelTitle2 = this.panel.transform.FindChild("Label (title2)").gameObject;
		this.titleEffect = this.panel.transform.FindChild("Sprite (titleEffect)").gameObject;
		this.levelLabel = this.panel.transform.FindChild("GameObject (level)/Label (level)").gameObject;
		this.levelDeco1 = this.panel.transform.FindChild("GameObject (level)/Sprite (decorate1)").gameObject;
		this.levelDeco2 = this.panel.transform.FindChild("GameObject (level)/Sprite (decorate2)").gameObject;
		this.unlockLabel = this.panel.transform.FindChild("Label (unlockMessage)").gameObject;
		this.newItemViewBase = this.panel.transform.FindChild("NewItemRoot/NewItemViewBase").gameObject;
		this.closeButton = base.transform.FindChild("Button (close)").gameObject;
		// The image stays at alpha 0 until the tween at 0.4s, so it may appear before the texture
		// has loaded.
		base.StartCoroutine(this.changePattern(this.unitImage.GetComponent<UITexture>()));
		List<string[]> list = new List<string[]>();
		List<GameObject> list2 = new List<GameObject>();
		int starCommandLevel = SceneSystem.DATA.getStarCommandLevel(0);
		// For each non-researchable structure, every level whose reqScLvforQty equals the current
		// level adds a tile. A structure can add several tiles.
		foreach (StructureStatus current in StructureMap.getItems())
		{
			if (!Status.isResearchable((int)current.id))
			{
				for (int i = 0; i < current.levels.Length; i++)
				{
					if (current.levels[i].reqScLvforQty == starCommandLevel)
					{
						// Index 0 means the structure first becomes available, so the tile reads
						// "NEW".
						if (i == 0)
						{
							list.Add(new string[]
							{
								UISystem.structureIconFromID((int)current.id),
								"NEW"
							});
						}
						else
						{
							// Otherwise the tile shows the gain in quantity over the previous
							// level, e.g. 3 to 5 gives "x2". No gain adds no tile.
							int num = (int)current.levels[i].quantity - (int)current.levels[i - 1].quantity;
							if (num > 0)
							{
								list.Add(new string[]
								{
									UISystem.structureIconFromID((int)current.id),
									"x" + num.ToString()
								});
							}
						}
					}
				}
			}
		}
		UnlockDroneTableData unlockDroneTable = SceneSystem.DATA.getUnlockDroneTable(0);
		int unlockDroneIDFromSCLevel = unlockDroneTable.getUnlockDroneIDFromSCLevel(starCommandLevel);
		// A result of -1 means this level unlocks no drone.
		if (unlockDroneIDFromSCLevel != -1)
		{
			list.Add(new string[]
			{
				UISystem.structureIconFromID(unlockDroneIDFromSCLevel),
				"NEW"
			});
		}
		for (int j = 0; j < list.Count; j++)
		{
			GameObject gameObject;
			if (list[j][1] != "+")
			{
				// Each tile is a clone of the template with its icon and text filled in.
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.newItemViewBase);
				gameObject.transform.FindChild("Sprite").GetComponent<UISprite>().spriteName = list[j][0];
				gameObject.transform.FindChild("Label").GetComponentInChildren<UILabel>().text = list[j][1];
			}
			else
			{
				gameObject = UnityEngine.Object.Instantiate<GameObject>(this.newItemViewBase);
			}
			gameObject.transform.parent = this.newItemViewBase.transform.parent;
			// Lays tiles out in rows of five, 90 apart, with each row 120 lower. For j=7: column
			// 7-5=2 gives x+180, and row 1 gives y-120.
			gameObject.transform.localPosition = this.newItemViewBase.transform.localPosition + new Vector3((j - Mathf.FloorToInt(j / 5) * 5) * 90f, (Mathf.FloorToInt(j / 5) * 120 * -1), 0f);
			gameObject.transform.localScale = Vector3.one;
			// Clones are named content00, content01 and so on, by index.
			gameObject.name = string.Format("content{0:00}", j);
			list2.Add(gameObject);
		}
		// The template is hidden only after cloning, so the clones keep their active state and the
		// template itself never shows as a tile.
		this.newItemViewBase.SetActive(false);
		// Fills the level number into the "<level>" placeholder of the localized message.
		this.levelLabel.GetComponent<UILabel>().text = Localizable.parse("MSG_UNLOCKED_SC_LEVEL").Replace("<level>", starCommandLevel.ToString());
		// Sets the hidden start state for the tweens below. Scales of zero on x or y make those
		// elements grow in along one axis.
		this.levelTitle.GetComponent<UILabel>().alpha = 0f;
		this.levelTitle2.GetComponent<UILabel>().alpha = 0f;
		this.titleEffect.GetComponent<UISprite>().alpha = 0.5f;
		this.titleEffect.transform.localScale = new Vector3(0f, 0f, 1f);
		this.decoRing1.GetComponent<UISprite>().alpha = 0f;
		this.decoRing2.GetComponent<UISprite>().alpha = 0f;
		this.unitImage.GetComponent<UITexture>().alpha = 0f;
		this.unitImage.transform.localScale = new Vector3(1f, 0f, 1f);
		this.effect2.GetComponent<UISprite>().alpha = 0f;
		this.levelLabel.transform.localScale = new Vector3(0f, 1f, 1f);
		this.levelDeco1.GetComponent<UISprite>().alpha = 0f;
		this.levelDeco2.GetComponent<UISprite>().alpha = 0f;
		this.unlockLabel.transform.localScale = new Vector3(0f, 1f, 1f);
		// The reveal timeline: the title flash at 0s, the dots at 0.3s, the rings and image
		// fade-in at 0.4s, the ring, effect and image growth at 0.6s, and the labels and
		// decorations at 0.7s.
		TweenScale.Begin(this.titleEffect, 0.5f, new Vector3(10f, 1f, 1f));
		TweenAlpha.Begin(this.titleEffect, 1f, 0f);
		TweenAlpha.Begin(this.levelTitle, 0.2f, 1f);
		TweenScale tweenScale = TweenScale.Begin(this.levelTitle, 0.2f, new Vector3(1.3f, 1.3f, 1f));
		// After the title's pop to 1.3, it snaps back to 1 while title2 flashes outward and fades.
		EventDelegate.Set(tweenScale.onFinished, delegate
		{
			this.levelTitle.transform.localScale = new Vector3(1f, 1f, 1f);
			this.levelTitle2.GetComponent<UILabel>().alpha = 1f;
			TweenAlpha.Begin(this.levelTitle2, 0.5f, 0f);
			TweenScale.Begin(this.levelTitle2, 0.5f, new Vector3(1.6f, 1.6f, 1f));
		});
		TweenPosition tweenPosition = TweenPosition.Begin(this.dots1, 0.7f, new Vector3(870f, 0f, 0f));
		tweenPosition.delay = 0.3f;
		TweenPosition tweenPosition2 = TweenPosition.Begin(this.dots2, 0.7f, new Vector3(870f, 0f, 0f));
		tweenPosition2.delay = 0.3f;
		TweenScale tweenScale2 = TweenScale.Begin(this.dots2, 0.3f, new Vector3(3f, 1f, 1f));
		tweenScale2.delay = 0.3f;
		TweenAlpha tweenAlpha = TweenAlpha.Begin(this.decoRing1, 0.2f, 1f);
		tweenAlpha.delay = 0.4f;
		TweenAlpha tweenAlpha2 = TweenAlpha.Begin(this.decoRing2, 0.2f, 1f);
		tweenAlpha2.delay = 0.4f;
		TweenAlpha tweenAlpha3 = TweenAlpha.Begin(this.unitImage, 0.2f, 1f);
		tweenAlpha3.delay = 0.4f;
		TweenPosition tweenPosition3 = TweenPosition.Begin(this.decoRing2, 0.3f, new Vector3(0f, 94f, 0f));
		tweenPosition3.delay = 0.6f;
		TweenPosition tweenPosition4 = TweenPosition.Begin(this.effect2, 0.8f, new Vector3(0f, 94f, 0f));
		tweenPosition4.delay = 0.6f;
		// Add keeps any existing finish handlers. effect2 is hidden once its slide ends, at 1.4s.
		EventDelegate.Add(tweenPosition4.onFinished, delegate
		{
			this.effect2.GetComponent<UISprite>().alpha = 0f;
		});
		TweenScale tweenScale3 = TweenScale.Begin(this.unitImage, 0.3f, new Vector3(1f, 1f, 1f));
		tweenScale3.delay = 0.6f;
		TweenScale tweenScale4 = TweenScale.Begin(this.levelLabel, 0.1f, new Vector3(1f, 1f, 1f));
		tweenScale4.delay = 0.7f;
		TweenScale tweenScale5 = TweenScale.Begin(this.unlockLabel, 0.1f, new Vector3(1f, 1f, 1f));
		tweenScale5.delay = 0.7f;
		TweenAlpha tweenAlpha4 = TweenAlpha.Begin(this.levelDeco1, 0.1f, 1f);
		tweenAlpha4.delay = 0.7f;
		TweenAlpha tweenAlpha5 = TweenAlpha.Begin(this.levelDeco2, 0.1f, 1f);
		tweenAlpha5.delay = 0.7f;
		// Each tile starts 10 right and 50 up, turned 90 degrees about Y so it is edge-on. It then
		// flips flat and drops into its slot. Starts are staggered 0.05s apart, so tile 3 begins
		// at 0.85s.
		for (int k = 0; k < list2.Count; k++)
		{
			GameObject gameObject2 = list2[k];
			Vector3 localPosition = gameObject2.transform.localPosition;
			gameObject2.transform.localPosition = new Vector3(localPosition.x + 10f, localPosition.y + 50f, localPosition.z);
			gameObject2.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.up);
			TweenRotation tweenRotation = TweenRotation.Begin(gameObject2, 0.2f, Quaternion.AngleAxis(0f, Vector3.up));
			tweenRotation.delay = 0.7f + k * 0.05f;
			TweenPosition tweenPosition5 = TweenPosition.Begin(gameObject2, 0.2f, localPosition);
			tweenPosition5.delay = 0.7f + k * 0.05f;
		}
	}
	/// <summary>
	/// Picks the model image by level band: below 5 gives 01, 5 to 9 gives 02, and 10 or more gives
	/// 03 (level 7 gives 02). It waits for the asynchronous preload before assigning the texture.
	/// </summary>
	private IEnumerator changePattern(UITexture texture)
	{
		string text = "UITextures/Img_L/";
		int starCommandLevel = SceneSystem.DATA.getStarCommandLevel(0);
		if (starCommandLevel < 5)
		{
			text += "Common_Img_Model_StarCommand_01_L";
		}
		else
		{
			if (starCommandLevel < 10)
			{
				text += "Common_Img_Model_StarCommand_02_L";
			}
			else
			{
				text += "Common_Img_Model_StarCommand_03_L";
			}
		}
		yield return base.StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(text, typeof(Texture), AssetSystem.LoadAssetMode.RESOURCES));
		texture.mainTexture = (SceneSystem.ASSET.getLoadedAsset(text) as Texture);
	}
}
