/*
 * Popup offering a choice of rewards from taRewardSystem, one slot per entry of selectLabel. Start
 * fills each slot from rewardType: types 0 to 3 are resources shown with a sprite and amount, and
 * type 4 is a quartz whose texture loads asynchronously. A claim button's name picks the slot; the
 * claim is sent and the popup closes. Update also closes the popup once rewardID is null.
 */
using UnityEngine;
using System.Collections;

public class UIClaimTAReward : MonoBehaviour {

	private const string PREFAB_PATH	= "Prefabs/ui/Panel (taRewardClaim)";

	[SerializeField] UILabel[] selectLabel;
	[SerializeField] UISprite[] selectIcon;
	[SerializeField] UITexture[]  selectIconTexture;

	private int		seqid = -1;

	void Start()
	{
		var data = SceneSystem.DATA.taRewardSystem;
		// Slots index selectLabel, selectIcon, selectIconTexture and the reward arrays in
		// parallel, so each of those must be at least as long as selectLabel.
		for(int i = 0; i < selectLabel.Length; i++)
		{
			string text = string.Empty;
			switch(data.rewardType[i])
			{
			case 0:
				selectIcon[i].spriteName = "Common_Img_Diamond";
				text = Localizable.parse ("RESOURCE_NAME_DIAMOND");
				text = text + "\n" + data.rewardAmount[i];
				selectIcon[i].gameObject.SetActive(true);
				selectIconTexture[i].gameObject.SetActive(false);
				break;
			case 1:
				selectIcon[i].spriteName = "Common_Img_Coin";
				text = Localizable.parse ("RESOURCE_NAME_01");
				text = text + "\n" + data.rewardAmount[i];
				selectIcon[i].gameObject.SetActive(true);
				selectIconTexture[i].gameObject.SetActive(false);
				break;
			case 2:
				selectIcon[i].spriteName = "Common_Img_Metal";
				text = Localizable.parse ("RESOURCE_NAME_02");
				text = text + "\n" + data.rewardAmount[i];
				selectIcon[i].gameObject.SetActive(true);
				selectIconTexture[i].gameObject.SetActive(false);
				break;
			case 3:
				selectIcon[i].spriteName = "Common_Img_Antimatter";
				text = Localizable.parse ("RESOURCE_NAME_03");
				text = text + "\n" + data.rewardAmount[i];
				selectIcon[i].gameObject.SetActive(true);
				selectIconTexture[i].gameObject.SetActive(false);
				break;
			case 4:
				// info[0] is a color code (r, b or g) that picks the localized name, info[1] is a
				// level used for <level> and the texture path, and info[2] becomes the second
				// line.
				string[] info = data.getQuartzValue(i);
				StartCoroutine(changePattern(ElementSystem.getQuartzTexturePath(info[0], int.Parse(info[1])), selectIconTexture[i]));
				if(info[0] == "r")	text = Localizable.parse("QUARTZ_RED");
				else if(info[0] == "b") text = Localizable.parse("QUARTZ_BLUE");
				else if(info[0] == "g") text = Localizable.parse("QUARTZ_GREEN");
				text = text.Replace("<level>", info[1]);
				text = text + "\n" + info[2];
				selectIcon[i].gameObject.SetActive(false);
				break;
			}

			selectLabel[i].text = text;
		}
	}

	/// <summary>
	/// Waits for the async preload, then assigns the texture and only then shows its object.
	/// </summary>
	IEnumerator changePattern(string path, UITexture texture)
	{
		yield return StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(path, typeof(Texture), AssetSystem.LoadAssetMode.RESOURCES));
		texture.mainTexture = SceneSystem.ASSET.getLoadedAsset(path) as Texture;
		texture.gameObject.SetActive(true);
	}

	void Update()
	{
		var data = SceneSystem.DATA.taRewardSystem;
		if(data.rewardID == null)
		{
			close();
		}
	}

	public void close()
	{
		Destroy(gameObject);
	}

	public void claim()
	{
		bool flag	= false;
		// With a request outstanding, a new claim is made only once WebSocketSystem reports the
		// previous one sent.
		if(seqid != -1)
		{
			if(WebSocketSystem.isSent(seqid))
			{
				flag = true;
				seqid = -1;
			}
		}else { flag = true; }

		if(!flag) return;

		GameObject go = UIButton.current.gameObject;
		// Button names are claimN with N counting from 1; for example, "claim2" claims index 1.
		seqid = SceneSystem.DATA.claimTAReward(int.Parse(go.name.Replace("claim","")) - 1);
		close();
	}

	public static void open()
	{
		var ret = SceneSystem.ASSET.preLoadAsset<Transform>(PREFAB_PATH, AssetSystem.LoadAssetMode.RESOURCES);
		var obj = Instantiate(ret) as Transform;
		obj.parent = UISystem.instance.transform;
		obj.ResetLocalRTS();
	}
}
