/*
 * Talks to the login server over HTTP to check the app version, create a player, log in by
 * Facebook ID and authenticate, and runs a debug panel for looking up and switching accounts. The
 * player's _id, hash and playerType are kept in EncryptedPlayerPrefs under keys ending in
 * idPostFix, so each game mode keeps its own saved account. Each request goes through
 * WWWSystem.wrapAndSend with a callback, and each callback first passes the reply to checkError,
 * stopping when it returns true. Awake sets idPostFix and url before calling checkVersion, because
 * the version check and every later request use that url.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class LoginSystem : MonoBehaviour
{
	/// <summary>
	/// Values of the "code" field inside a reply's "maint" object, as compared in checkError.
	/// </summary>
	public const int STATUS_NORMAL = 0;
	public const int STATUS_PRE_MAINTENANCE = 1;
	public const int STATUS_UNDER_MAINTENANCE = 2;
	public const int STATUS_SERVER_STOPPED = 3;
	
	/// <summary>
	/// Player-name input label, set by showCreatePlayerPanel or loginWithObjectID, or looked up by
	/// path when it is still null.
	/// </summary>
	private UILabel label;
	/// <summary>
	/// Set to the component that awoke last; Awake destroys the earlier component (not its
	/// GameObject) before replacing it.
	/// </summary>
	public static LoginSystem instance;
	private string protocol = "http://";
	/// <summary>
	/// Kept only when GAME_MODE matches no case in switchGameMode; checkVersionCallback can replace
	/// it later.
	/// </summary>
	private string url = "develop.gameserver.example:4000"; // develop

	/// <summary>
	/// Empty for modes missing from Awake's switch, such as 0, so those modes read the plain key
	/// "_id", while mode 10 reads "_id_STAGING".
	/// </summary>
	public static string idPostFix = string.Empty;
	
	public static string STATIC_OBJECT_ID = string.Empty;

	/// <summary>
	/// Returns an empty string when nothing is saved; every set writes to disk at once through
	/// Save.
	/// </summary>
	public static string _id {
		get {
			return EncryptedPlayerPrefs.GetString("_id" + idPostFix, string.Empty);
		}
		private set {
			EncryptedPlayerPrefs.SetString("_id" + idPostFix, value);
			EncryptedPlayerPrefs.Save();
		}
	}
	public static string hash {
		get {
			return EncryptedPlayerPrefs.GetString("hash" + idPostFix, string.Empty);
		}
		private set {
			EncryptedPlayerPrefs.SetString("hash" + idPostFix, value);
			EncryptedPlayerPrefs.Save();
		}
	}
	/// <summary>
	/// Chooses between loginByTitanArea, loginByNPC and login in loginWithObjectID.
	/// </summary>
	public static string playerType {
		get {
			return EncryptedPlayerPrefs.GetString("playerType" + idPostFix, string.Empty);
		}
		private set {
			EncryptedPlayerPrefs.SetString("playerType" + idPostFix, value);
			EncryptedPlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Host and port only; requests join protocol, host and path, for example protocol + url +
	/// PATH_LOGIN.
	/// </summary>
	private static string URL_PRODUCTION { get { return "login.gameserver.example:8000"; } }
	private static string URL_STAGING { get { return "staging.login.gameserver.example:8001"; } }
	private static string URL_REVIEW { get { return "review.gameserver.example:4000"; } }
	private static string URL_REVIEW2 { get { return "review.gameserver.example:4001"; } }
	private static string PATH_LOGIN { get { return "/login"; } }
	private static string PATH_CREATE_PLAYER { get { return "/createPlayer"; } }
	private static string PATH_CHECK_VERSION { get { return "/checkVersion"; } }
	private static string PATH_FB_LOGIN { get { return "/fbLogin"; } }
	
	private void Awake()
	{
		if (instance != null) {
			Destroy(instance);
		}
		instance = this;
		
		// Modes 20 and 30 share one postfix, so both read the same saved account.
		switch (SceneSystem.GAME_MODE) {
		case 20:
		case 30:
			idPostFix = "_DEVELOPMENT";
			break;
		case 10:
			idPostFix = "_STAGING";
			break;
		case 40:
			idPostFix = "_BALANCE";
			break;
		}
		
		switchGameMode();
		checkVersion();
	}

	private void switchGameMode()
	{
		// Only modes 0, 2 and 10 change the url; all other modes keep the field's default.
		switch (SceneSystem.GAME_MODE) {
		case 0:
			url = URL_PRODUCTION;
			break;
		case 2:
			url = URL_REVIEW2;
			break;
		case 10:
			url = URL_STAGING;
			break;
		default:
			break;
		}
	}
	
	public void showCreatePlayerPanel()
	{
		SceneTransition.wipeOut();
		
		GameObject uiElements = UISystem.instance.gameObject;
		foreach (Transform ui in uiElements.transform) {
			// Every sibling except the panel with exactly this name is hidden, so renaming that
			// panel would hide it too.
			if (ui.name != "Panel (createPlayerData)") {
				ui.gameObject.SetActive(false);
			}
		}
		
		UISystem.instance.panelCreatePlayerData.SetActive(true);
		
		// The language is set before the labels refresh, so they show text in the system language.
		Localizable.initializeLanguageFromSystemLanguage(true);
		UILocalizable[] uiLocalizables = UISystem.instance.panelCreatePlayerData.GetComponentsInChildren<UILocalizable>();
		foreach (UILocalizable uiLocalizable in uiLocalizables) {
			uiLocalizable.refresh();
		}

		EventDelegate.Set(UISystem.instance.panelCreatePlayerData.transform.FindChild("Button (createPlayerData)").GetComponent<UIButton>().onClick, createPlayerButtonClickHandler);
		// Caches the input label that createPlayerButtonClickHandler reads.
		this.label = UISystem.instance.panelCreatePlayerData.transform.FindChild("Input/Label (input)").GetComponent<UILabel>();
	}

	public void createPlayerButtonClickHandler()
	{
		UIButton button = UIButton.current;
		if (this.label == null) {
			Debug.LogWarning("label is null");
			return;
		}
		
		string name = this.label.text;
		
		if (button.name == "Button (createPlayerData)") {
			// Text equal to the localized placeholder means no name was typed, so nothing is sent.
			if (name == Localizable.parse("MSG_ENTERY_FIELD_PLAYER_NAME")) {
				return;
			}
			
			// Skipped while a request is in flight, so repeated clicks do not create two players.
			if (!WWWSystem.isTransmitting()) {
				createPlayer(name);
			}
		}
	}

	/// <summary>
	/// Shared by the login button, the enter button and the per-player buttons built in
	/// findByNameCallback; those per-player buttons carry the account _id as their name and land in
	/// the last branch.
	/// </summary>
	public void buttonClickHandler()
	{
		UIButton button = UIButton.current;
		if (this.label == null) {
			this.label = GameObject.Find("Input/Label").GetComponent<UILabel>();
		}
		
		string name = this.label.text;
		// Placeholder texts count as empty input.
		if (name == "Enter Name" || name == "Enter Password") {
			return;
		}
		
		if (button.name == "Button (login)") {
			string type = GameObject.Find("Button (changeUserType)").GetComponent<UIPopupList>().value;
			
			if (type == "TitanArea" || type == "TitanArea(Attack)") {
				SceneSystem.DATA.getTitanAreasByName(name);
			} else if (type == "NPC") {
				SceneSystem.DATA.getNPCsByName(name);
			} else {
				SceneSystem.DATA.getPlayersByName(name);
			}
		} else if (button.name == "Button (enter)") {
			if (name == "Qwrt") {
				loginWithStaticObjectID();
			} else {
				this.label.text = string.Empty;
			}
		} else {
			string type = GameObject.Find("Button (changeUserType)").GetComponent<UIPopupList>().value;
			if (type == "TitanArea(Attack)") {
				// Attacking needs a scene beyond SCENE_INITIAL, meaning a login has happened.
				if (SceneSystem.SCENE <= SceneSystem.SCENE_INITIAL) {
					Debug.LogError("Please login");
					return;
				}
				SceneSystem.DATA.getDebugTitanAreaByUid(button.name, 10);
			} else {
				// Switching accounts saves the new _id, type and hash, then closes the socket and
				// sets the scene to SCENE_BOOT so the game boots again with that account.
				_id = button.name.ToString();
				playerType = type;
				hash = createHash(button.name.ToString());
				WebSocketSystem.instance.closeSocket();
				SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
			}
		}
	}

	/// <summary>
	/// Runs the same search again with the current text whenever the type picker changes.
	/// </summary>
	public void popupListOnChange()
	{
		if (this.label == null) {
			this.label = GameObject.Find("Input/Label").GetComponent<UILabel>();
		}
		
		string name = this.label.text;
		
		string type = UIPopupList.current.value;
		if (type == "TitanArea" || type == "TitanArea(Attack)") {
			SceneSystem.DATA.getTitanAreasByName(name);
		} else if (type == "NPC") {
			SceneSystem.DATA.getNPCsByName(name);
		} else {
			SceneSystem.DATA.getPlayersByName(name);
		}
	}

	/// <summary>
	/// The debug panel's look-ups go to the login server, as the socket opens only after a login:
	/// reply {players: [{_id, name}]}, shown as one button a player, named by its _id.
	/// </summary>
	public void findByName(string cmd, string name)
	{
		Dictionary<string, object> sendVals = new Dictionary<string, object>();
		sendVals.Add("name", name);
		WWWSystem.wrapAndSend(protocol + url + "/" + cmd, sendVals, findByNameCallback);
	}

	public void findByNameCallback(Dictionary<string, object> data)
	{
		if (checkError(data)) {
			return;
		}
		// Old result buttons are destroyed before new ones are added, so the grid shows only the
		// latest search.
		GameObject grid = GameObject.Find("Panel (playerLogin)/Grid (players)");
		foreach (Transform found in grid.transform) {
			Destroy(found.gameObject);
		}
		foreach (Dictionary<string, object> player in (List<object>)data["players"]) {
			GameObject button = NGUITools.AddChild(grid, (GameObject)Resources.Load("Prefabs/ui/Button (debugPlayer)"));
			// The button name carries the _id that buttonClickHandler reads back when the button
			// is clicked.
			button.name = player["_id"].ToString();
			button.GetComponentInChildren<UILabel>().text = player["name"].ToString();
			EventDelegate.Set(button.GetComponent<UIButton>().onClick, buttonClickHandler);
		}
		grid.GetComponent<UIGrid>().Reposition();
	}

	private void loginWithStaticObjectID()
	{
	}

	private void loginWithObjectID()
	{
		// A saved _id for this mode means a returning player, logged in by the type saved with it.
		if (EncryptedPlayerPrefs.HasKey("_id" + idPostFix)) {
			if (playerType == "TitanArea") {
				SceneSystem.DATA.loginByTitanArea(_id, hash);
			} else if (playerType == "NPC") {
				SceneSystem.DATA.loginByNPC(_id, hash);
			} else {
				SceneSystem.DATA.login(_id, hash);
			}
		} else {
			// Modes 30 and above (30 and 40 among those named in Awake) build the debug panel
			// instead of logging in.
			if (SceneSystem.GAME_MODE >= 30) {
				Destroy(GameObject.Find("Panel (titleScreen)"));
				GameObject uiElements = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Panel (uiElements)"));
				uiElements.transform.parent = GameObject.Find("UI").transform;
				uiElements.transform.localPosition = Vector3.zero;
				uiElements.transform.localScale = Vector3.one;
				uiElements.name = "Panel (uiElements)";
				
				foreach (Transform ui in uiElements.transform) {
					if (ui.name != "Panel (debugSettings)") {
						ui.gameObject.SetActive(false);
					}
				}
				
				UISystem uisystem = uiElements.GetComponent<UISystem>();
				
				uisystem.panelDebugSettings.SetActive(true);
				EventDelegate.Set(GameObject.Find("Button (login)").GetComponent<UIButton>().onClick, buttonClickHandler);
				
				// Points the label at the debug search field used by buttonClickHandler and
				// popupListOnChange.
				this.label = GameObject.Find("Panel (playerLogin)/Input/Label").GetComponent<UILabel>();
			} else {
				Debug.LogAssertion("Logout?");
			}
		}
	}

	public void login()
	{
		loginWithObjectID();
	}

	public void auth()
	{
		// Sends the saved credentials; a good reply goes to WebSocketSystem.afterLogin.
		Dictionary<string, object> sendVals = new Dictionary<string, object>();
		sendVals.Add("_id", _id);
		sendVals.Add("hash", hash);
		string targetURL = protocol + url + PATH_LOGIN;
		WWWSystem.wrapAndSend(targetURL, sendVals, authCallback);
	}
	
	public void authCallback(Dictionary<string, object> data)
	{
		if (checkError(data)) {
			return;
		}
		WebSocketSystem.instance.afterLogin(data);
	}
	
	public void createPlayer(string name)
	{
		Dictionary<string, object> sendVals = new Dictionary<string, object>();
		sendVals.Add("name", name);
		sendVals.Add("osInfo", SystemInfo.operatingSystem);
		
		WWWSystem.wrapAndSend(protocol + url + PATH_CREATE_PLAYER, sendVals, createPlayerCallback);
		// Covers the screen while waiting; createPlayerCallback uncovers it only on error, since
		// success goes on to the socket login.
		SceneTransition.wipeIn();
	}
	
	public void createPlayerCallback(Dictionary<string, object> data)
	{
		if (checkError(data)) {
			SceneTransition.wipeOut();
			return;
		}
		
		// The server issues the new account's _id and hash, which are saved for later logins by
		// auth and loginWithObjectID.
		_id = data["_id"].ToString();
		hash = data["hash"].ToString();
		
		EncryptedPlayerPrefs.SetInt("PHASE_RESUME", -2);
		EncryptedPlayerPrefs.Save();

		// A new player starts in the tutorial phase.
		SceneSystem.PHASE = SceneSystem.PHASE_TUTORIAL;
		
		WebSocketSystem.instance.login();
	}
	
	public void checkVersion()
	{
		// 開発モードはスキップ
		if (SceneSystem.GAME_MODE >= 30) {
			// Modes 30 and above skip the version check and go straight to loading assets.
			SceneSystem.SCENE = SceneSystem.SCENE_LOAD_ASSETS;
			return;
		}
		
		Dictionary<string, object> sendVals = new Dictionary<string, object>();
		sendVals.Add("version", SystemInfomation.BundleVesion);
		
		string targetURL = protocol + url + PATH_CHECK_VERSION;
		WWWSystem.wrapAndSend(protocol + url + PATH_CHECK_VERSION, sendVals, checkVersionCallback);
	}
		
	public void checkVersionCallback(Dictionary<string, object> data)
	{
		if (checkError(data)) {
			return;
		}
		
		// Keys are checked in this order: redirect, then update, then valid. A redirect points url
		// at the review host and sends the version check again there.
		if (data.ContainsKey("redirect")) {
			Debug.Log("redirect staging");
			url = URL_REVIEW;
			checkVersion();
		} else if (data.ContainsKey("update")) {
			Debug.Log("redirect store");
			ErrorPopup.displayUpdateWarning(data["update"].ToString());
		} else if (data.ContainsKey("valid")) {
			Debug.Log("allow login");
			SceneSystem.SCENE = SceneSystem.SCENE_LOAD_ASSETS;
		} else {
			Debug.LogWarning("Invalid response data");
			ErrorPopup.displayError();
		}
	}
	
	public void fbLogin(string fb_id)
	{
		Dictionary<string, object> sendVals = new Dictionary<string, object>();
		sendVals.Add("fb_id", fb_id);
		sendVals.Add("osInfo", SystemInfo.operatingSystem);
		
		WWWSystem.wrapAndSend(protocol + url + PATH_FB_LOGIN, sendVals, fbLoginCallback);
		SceneTransition.wipeIn();
	}
	
	public void fbLoginCallback(Dictionary<string, object> data)
	{
		if (checkError(data)) {
			return;
		}
		
		// An empty _id or hash means no player is linked to this Facebook ID, so the player is
		// sent back to the initial scene.
		if (string.IsNullOrEmpty(data["_id"].ToString()) || string.IsNullOrEmpty(data["hash"].ToString())) {
			UICommonConfirm confirm =  UICommonConfirm.create();
			confirm.enableNoButton = false;
			confirm.message = string.Empty;
			confirm.title = Localizable.parse("MSG_NO_PLAYER_DATA_FOUND");
			SceneSystem.SCENE = SceneSystem.SCENE_INITIAL;
			SceneTransition.wipeOut();
			return;
		}
		
		_id = data["_id"].ToString();
		hash = data["hash"].ToString();
		
		UIRecommendAlliance.resetPref();
		EncryptedPlayerPrefs.Save();
		
		// Saved credentials and SCENE_BOOT restart the boot flow with the linked account.
		SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
		SceneTransition.wipeOut();
	}

	/// <summary>
	/// Returns true when the caller must stop. An "error" key wins over "maint"; error 26 shows a
	/// name-word notice, and any other error shows the generic popup. For example,
	/// {"maint":{"code":2,"msg":M}} shows M under the maintenance title and returns true.
	/// </summary>
	private bool checkError(Dictionary<string, object> data)
	{
		if (data.ContainsKey("error")) {
			if (int.Parse(data["error"].ToString()) == 26) {
				UISystem.displayAnnouncement(Localizable.parse("MSG_NGWORD_IN_NAME"));
			} else {
				Debug.LogWarning(data["error"].ToString());
				ErrorPopup.displayError();
			}
			return true;
		}
		
		if (data.ContainsKey("maint")) {
			if (((Dictionary<string, object>)data["maint"]).ContainsKey("code")) {
				string msg = string.Empty;
				switch (int.Parse(((Dictionary<string, object>)data["maint"])["code"].ToString())) {
				// Pre-maintenance still lets the request go on, so the caller continues with its
				// own handling.
				case STATUS_PRE_MAINTENANCE:
					return false;
				case STATUS_UNDER_MAINTENANCE:
					msg = ((Dictionary<string, object>)data["maint"])["msg"].ToString();
					ErrorPopup.displayMaintenance(Localizable.parse("MSG_UNDER_MAINTENANCE_TITLE"), msg);
					break;
				case STATUS_SERVER_STOPPED:
					ErrorPopup.displayMaintenance(Localizable.parse("MSG_UNDER_MAINTENANCE_TITLE"), Localizable.parse("MSG_UNDER_MAINTENANCE"));
					break;
				default:
					// Unknown codes are handled the same way as STATUS_SERVER_STOPPED.
					ErrorPopup.displayMaintenance(Localizable.parse("MSG_UNDER_MAINTENANCE_TITLE"), Localizable.parse("MSG_UNDER_MAINTENANCE"));
					break;
				}
			} else {
				// A "maint" entry without a code counts as a generic error.
				Debug.LogWarning(data["maint"].ToString());
				ErrorPopup.displayError();
			}
			return true;
		}
		
		return false;
	}

	public static string createHash(string baseString)
	{
		return string.Empty;
	}
}
