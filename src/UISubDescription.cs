/*
 * A click opens a description popup under anchor. When blockingUI is set, the popup opens only
 * while no UI is blocking. The text comes from localizeKey. For PlayerLevel, the <exp> and <level>
 * placeholders are filled from player info 0. The popup's Closer trigger destroys that popup.
 */
using UnityEngine;
using System;


public class UISubDescription : MonoBehaviour {
	private const string PREFAB_PATH = "Prefabs/ui/Panel (subDescription)";
	
	public enum Type {
		Other = 0,		
		PlayerLevel,
	}
	
	public Type type;
	public Transform anchor;
	public string localizeKey = string.Empty;
	public bool blockingUI = true; 
	
	GameObject instance;
	
	public void onClick()
	{
		if(UISystem.blockingUICount <= 0 || ! blockingUI)
		{
			createInstance();
		}
	}
	
	void createInstance()
	{
		instance = Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>(PREFAB_PATH, AssetSystem.LoadAssetMode.RESOURCES)) as GameObject;
		instance.transform.parent = anchor;
		instance.transform.localScale = Vector3.one;
		instance.transform.localPosition = Vector3.zero;
		
		var closerET = instance.transform.FindChild<UIEventTrigger>("Closer");
		var descL = instance.transform.FindChild<UILabel>("Label (text)");
		
		var descText = replaceText(Localizable.parse(localizeKey));
		descL.text = descText;
		
		// The lambda captures this particular popup, so each Closer destroys only its own popup.
		// The field is cleared only if it still points to that popup, which leaves a newer one
		// tracked.
		var created = instance;
		EventDelegate.Add(closerET.onClick, () => { Destroy(created); if(instance == created) instance = null; });
	}
	
	string replaceText( string text )
	{
		var newText = text;
		
		if(type == Type.PlayerLevel)
		{
			var playerInfoData = SceneSystem.DATA.getPlayerInfoData(0);
			
			newText = newText.Replace( "<exp>", playerInfoData.restExp.ToString() );
			newText = newText.Replace( "<level>", playerInfoData.level.ToString() );
		}
		
		return newText;
	}
	
	void destroyInstance()
	{
		Destroy(instance);
		instance = null;
	}
}
