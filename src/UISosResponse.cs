/*
 * Builds a panel that lists the player's unlocked capital ships as buttons for answering an SOS
 * aimed at target_id. open() instantiates the prefab under the UI root and stores the target, and
 * Start() then fills the list from the player's "layout" data. Each ship button is cloned from a
 * template child, which Awake() finds. Ships that are low on health, already selected, or still
 * dispatched are shown but cannot be clicked. A click sends the target and the ship id through
 * responseSOS, then closes this panel and the chat panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Sockets;
using SimpleJSON;

public class UISosResponse : MonoBehaviour {
	public string target_id;
	JSONArray shipList;
	
	/// <summary>
	/// Template button that is cloned once per listed ship. It is re-activated only while cloning,
	/// so the copies start active while the template itself stays hidden.
	/// </summary>
	[SerializeField] GameObject cloneItem;
	/// <summary>
	/// Pairs each cloned button with its ship id so the click handler can map the pressed object
	/// back to a ship.
	/// </summary>
	List<ShipButton> shipButtons = new List<ShipButton>();
	
	struct ShipButton {
		public GameObject gameObject;
		public int id;
	}
	
	void Awake () {
		cloneItem = transform.FindChild ("Panel (shipButtons)/Button (item)").gameObject;
	}
	
	void Start ()
	{
		destroyAndRebuild ();
		gameObject.SetActive (true);
	}
	
	/// <summary>
	/// target_id is assigned after Instantiate, so Awake has already run by then and only code
	/// running later can read it, such as the click handler.
	/// </summary>
	public static void open(string target_id) {
		var prefabPath = "Prefabs/ui/Panel (sosResponse)";
		var prefab = SceneSystem.ASSET.preLoadAsset<Transform>(prefabPath, AssetSystem.LoadAssetMode.RESOURCES);
		var uiInstance = Instantiate<Transform>(prefab);
		
		uiInstance.parent = UISystem.instance.transform;
		uiInstance.ResetLocalRTS();

		uiInstance.GetComponent<UISosResponse>().target_id = target_id;
	}
	
	void destroyAndRebuild ()
	{	
		// Clears out earlier clones so that a rebuild does not stack a second set of buttons under
		// the grid.
		foreach (var button in shipButtons) {
			button.gameObject.SetActive (false);
			Destroy (button.gameObject);
		}
		
		shipButtons.Clear ();
		
		addAvailableShipButtons ();
	}
	
	void addAvailableShipButtons ()
	{
		shipList = new JSONArray();
		
		// Keeps the layout entries whose id is a capital type and whose "locked" is 0. Any other
		// entry, including a locked capital, never gets a button.
		for (int i = 0; i < SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["layout"].Count; i++) {
			if (Status.getIDType(SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["layout"][i]["id"].AsInt) == Status.ID_TYPE_CAPITAL && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["layout"][i]["locked"].AsInt == 0) {
				
				shipList.Add (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["layout"][i]);
			}
		}
		
		cloneItem.SetActive (true);
		
		for (int j = 0; j < shipList.Count; j++) {
			var button = new ShipButton();
			
			button.gameObject = Instantiate (cloneItem) as GameObject;
			button.gameObject.transform.parent = cloneItem.transform.parent.transform;
			button.gameObject.transform.localScale = Vector3.one;
			button.gameObject.name = "Button (ship)" + j;
			button.id = shipList[j]["id"].AsInt;
			
			shipButtons.Add (button);
			
			button.gameObject.GetComponent<UISprite>().spriteName = UISystem.iconFromStatusID (shipList[j]["id"].AsInt);
			button.gameObject.transform.FindChild<UILabel> ("Label (level)").text = "LV." + shipList[j]["level"].ToString ();
			
			// The health percent is scaled to a 0–1 fill, so 75 becomes fillAmount 0.75.
			button.gameObject.transform.FindChild<UISprite> ("GameObject (health)/Sprite (healthBar)").fillAmount = CapitalRepairsSystem.getCapitalHealthPercent(shipList[j]["id"].AsInt) / 100f;
			
			button.gameObject.transform.FindChild ("Sprite (NG)").gameObject.SetActive (false);
			button.gameObject.transform.FindChild ("Label (NG)").gameObject.SetActive (false);
			
			// The three disabling checks run in order and each one overwrites the label, so the
			// last check that matches decides the text. For example, a ship below 20% health that
			// is also the selected capital shows "in use".
			if(CapitalRepairsSystem.getCapitalHealthPercent(shipList[j]["id"].AsInt) < 20f)
			{
				button.gameObject.transform.FindChild ("Sprite (NG)").gameObject.SetActive (false);
				button.gameObject.transform.FindChild<UILabel> ("Label (NG)").text = Localizable.parse ("MSG_SHIP_NOT_ENOUGH_HP");
				
				button.gameObject.GetComponent<Collider> ().enabled = false;
				
				button.gameObject.transform.FindChild ("Sprite (NG)").gameObject.SetActive (true);
				button.gameObject.transform.FindChild ("Label (NG)").gameObject.SetActive (true);
			}
			
			if(shipList[j]["id"].AsInt == ShipSelectable.SELECTED_CAPITAL)
			{
				button.gameObject.transform.FindChild ("Sprite (NG)").gameObject.SetActive (false);
				button.gameObject.transform.FindChild<UILabel> ("Label (NG)").text = Localizable.parse ("MSG_SHIP_IN_USE");
				
				button.gameObject.GetComponent<Collider> ().enabled = false;
				
				button.gameObject.transform.FindChild ("Sprite (NG)").gameObject.SetActive (true);
				button.gameObject.transform.FindChild ("Label (NG)").gameObject.SetActive (true);
			}
			
			// "aliment" holds a time. While that time is still in the future, the ship counts as
			// dispatched and its collider is turned off.
			if(shipList[j]["aliment"] != null && shipList[j]["aliment"] != string.Empty)
			{
				if( ! TimeSystem.timeInPast( shipList[j]["aliment"] ))
				{
					button.gameObject.transform.FindChild ("Sprite (NG)").gameObject.SetActive (false);
					button.gameObject.transform.FindChild<UILabel> ("Label (NG)").text = Localizable.parse ("MSG_SHIP_ALREADY_DISPATCHED");
					
					button.gameObject.GetComponent<Collider> ().enabled = false;
					
					button.gameObject.transform.FindChild ("Sprite (NG)").gameObject.SetActive (true);
					button.gameObject.transform.FindChild ("Label (NG)").gameObject.SetActive (true);
				}
			}
		}
		
		cloneItem.SetActive (false);
		
		// Lays the new children out in the grid and scrolls back to the start once all clones
		// exist.
		transform.FindChild ("Panel (shipButtons)").GetComponent<UIGrid> ().Reposition ();
		transform.FindChild ("Panel (shipButtons)").GetComponent<UIScrollView> ().ResetPosition ();
	}
	
	public void buttonClickHandler () {
		var button = UIButton.current.gameObject;
		var shipButton = shipButtons.Find (r => r.gameObject == button);
		
		SceneSystem.DATA.responseSOS(target_id, shipButton.id);
		close ();
		
		UISystem.instance.panelChat.GetComponent<UIChat>().closeChat();
	}
	
	public void close ()
	{
		Destroy (gameObject);
	}
}
