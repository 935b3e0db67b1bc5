/*
 * Opens a panel that requests ranking data and lists it in a table. open instantiates the prefab
 * under UISystem, pushes a blocking UI and starts getData; close pops it and destroys the panel,
 * so each open needs one close to keep push and pop balanced. getData shows a spinner until the
 * request is sent, then builds one row per entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class UINewsAndMessagesSystem : MonoBehaviour 
{
	[SerializeField]
	GameObject spinObject;
	[SerializeField]
	GameObject messageRoot;
	[SerializeField]
	UITable table;
	[SerializeField]
	Transform cloneItem;
	
	public static void open( )
	{
		Transform wobj = SceneSystem.ASSET.preLoadAsset<Transform>("Prefabs/ui/Panel (newsAndMessage)", AssetSystem.LoadAssetMode.RESOURCES);
		Transform uiobj = (Transform)GameObject.Instantiate(wobj);
		uiobj.parent = UISystem.instance.transform;
		uiobj.localScale = Vector3.one;
		uiobj.localPosition = Vector3.zero;
		UINewsAndMessagesSystem obj = uiobj.GetComponent<UINewsAndMessagesSystem>();
		UISystem.pushBlockingUI();
		obj.StartCoroutine( obj.getData() );
	}
	
	/// <summary>
	/// ui close request
	/// </summary>
	public void close()
	{
		UISystem.popBlockingUI();
		GameObject.Destroy( gameObject );
	}
	
	IEnumerator getData()
	{
		spinObject.SetActive(true);
		messageRoot.SetActive(false);
		int seqID = SceneSystem.DATA.getRanking(1);
		// Polls once per frame; if isSent never returns true, the spinner stays up.
		while(!WebSocketSystem.isSent(seqID))
		{
			yield return null;
		}
		spinObject.SetActive(false);
		messageRoot.SetActive(true);
		
		// Reads the entries stored under key "1", matching the getRanking(1) request.
		JSONNode rank_information = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Ranking]["1"]["ranking"];
		// The template is made active so the clones start active, then hidden again once cloning
		// is done.
		cloneItem.gameObject.SetActive(true);
		for(int i=0;i<rank_information.Count;i++)
		{
			JSONNode content = rank_information[i];
			Transform column = GameObject.Instantiate( cloneItem ) as Transform;
			
			column.parent = table.transform;
			column.localScale = Vector3.one;
			column.name = "messageColumn" + i.ToString("000");
			column.FindChild<UILabel>("Label (buttonTitle)").text = content["name"].ToString();
			UISprite spriteBg = column.FindChild("Sprite (bg)").GetComponent<UISprite>();
			// Rows alternate background colours: rows 0 and 2 use 0E2737, and rows 1 and 3 use
			// 0D131C.
			if(i % 2 == 0)
			{
				spriteBg.color = "0E2737".SetFromHexString();
			}
			else
			{
				spriteBg.color = "0D131C".SetFromHexString();
			}
		}
		cloneItem.gameObject.SetActive(false);
		table.Reposition();
		NGUITools.AddWidgetCollider(table.gameObject);
	}
}
