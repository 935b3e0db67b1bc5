using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class UISettingsSystem : MonoBehaviour {

		public UIButton[] tabs;
		public GameObject settingsPanel;
		public GameObject languagePanel;
		public GameObject creditPanel;
		public UIButton languageButtonBase;

		public GameObject newsPanel;
		public GameObject socialPanel;
		public GameObject newDetailsPanel;

		public GameObject news;
		public GameObject newDetails;
		public GameObject newsListItem;

		public JSONNode newsData;
		public BadgeDisplayable newsBadge;
		public GameObject forumDiamondText;
		public GameObject fbDiamondText;

		public GameObject backButton;

		public List<GameObject> buttons = new List<GameObject>();

		// 表示するパネルの状態
		public int phase;

		private const int PHASE_NONE = -1;
		private const int PHASE_SETTINGS = 0;
		private const int PHASE_NEWS = 1;
		private const int PHASE_SOCIAL = 2;

		private static Dictionary<string, int> ags; 

		void Start () {
			string path = "Assets/AssetBundles/Data/LICENSE.txt";
			TextAsset asset = (TextAsset)SceneSystem.ASSET.loadBundleAsset(path, typeof(TextAsset));
			Transform creditShow = creditPanel.transform.FindChild("GameObject (container)/GameObject (scrollView)/Label (content)");
			creditShow.GetComponent<UILabel>().text = asset.text;

			newsListItem.SetActive (false);

			languagePanel.SetActive (false);
			creditPanel.SetActive(false);
			settingsPanel.SetActive(true);
			
			// タブにイベントハンドラを登録する
			foreach (UIButton b in tabs) {
				EventDelegate.Set (b.onClick,buttonClickHandler);
			}

			// 全てのボタンを取得する
			UIButton[] uiButtons = this.GetComponentsInChildren<UIButton>();
			
			// ボタンイベントハンドラ設定
			foreach(UIButton b in uiButtons){
				if (b.name.Contains("Button") && b.name != "Button (closeSettings)") {
					buttons.Add(b.gameObject);
				}
				EventDelegate.Set(b.onClick, buttonClickHandler);	
			}

			EventDelegate.Set (backButton.GetComponent<UIButton> ().onClick, buttonClickHandler);

			// 設定画面の情報を表示する
			floodSettings();
			createLanguageButton ();
		}

		void Update(){
			if (newDetailsPanel.activeSelf || languagePanel.activeSelf || creditPanel.activeSelf) {
				backButton.SetActive (true);
			} else {
				backButton.SetActive (false);
			}
		}

		private void newsItemClickHandler(){
			UIButton currentButton = UIButton.current;
			updateUINewsDisplay(int.Parse(currentButton.name));

		}

		// 言語選択ボタンを作成する
		private void createLanguageButton(){
	
			Transform buttonContainer = this.languageButtonBase.transform.parent;

			// アクティブ言語の数だけボタンを作成する
			foreach(SystemLanguage activeLanguage in Localizable.activeLanguages){
				UIButton temp = (UIButton)Instantiate( this.languageButtonBase );
				// EventHandlerを設定
				EventDelegate.Set(temp.onClick, languageClickHandler);
				// クローンの参照を取得
				Transform child = temp.transform;
				// 言語表記
				child.FindChild<UILabel>("Label (languageName)").text = Localizable.getLanguageName(activeLanguage);
				// 選択中を示すイメージ
				GameObject nowSelecting = child.FindChild<UISprite>("Sprite (now)").gameObject;
				if(LocalSaveData.settingsLocalize == activeLanguage.ToString()) nowSelecting.SetActive(true);
				else                                                            nowSelecting.SetActive(false);
				// アクティブに需要なステータスをセットする
				child.parent = buttonContainer;
				child.ResetLocalRTS();
				// 言語コードをボタン名とする。
				temp.name = activeLanguage.ToString();
			}

			// 元ボタンを隠す
			this.languageButtonBase.gameObject.SetActive (false);
			// グリッドを再配置する
			buttonContainer.GetComponent<UIGrid> ().repositionNow = true;

		}

		// 言語ボタンを押した際のイベント
		public void languageClickHandler(){
			// 押されたボタンを取得する
			UIButton button = UIButton.current;
			// 言語コードを取得する
			string lang = button.name;
			// 現在と違う言語が押されたら
			if(LocalSaveData.settingsLocalize != lang){
				UICommonConfirm dialog = UICommonConfirm.create();
				// タイトルとメッセージを設定する
				dialog.title = Localizable.parse("LANGUAGE_SETTINGS_WINDOW_TITLE");
				dialog.message = Localizable.parse("MSG_TITLE_CHANGE_LANGUAGE");
				dialog.yesButtonText = Localizable.parse("BUTTON_CHANGE");
				dialog.onClickButton += delegate(int result){
					// [はい]なら
					if( result == 0 ) {
						LocalSaveData.settingsLocalize = lang;
						// 言語設定を再読込する
						SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
					}
				};
			}
		}

		/*
		 * お知らせ詳細表示用
		 */
		private void updateUINewsDisplay(int index){
			news.SetActive(false);
			newDetailsPanel.SetActive(true);
			if (newsData == null) {
				Debug.Log ("No data");
				return;
			} else {
				if (newsData [index] == null) {
					Debug.Log (newsData [index]);
					Debug.Log ("No index");
					return;
				}
			}

			if (newsData [index] ["body"][Localizable.SELECTED_LANGUAGE] != null) {
				Transform detailsContent = newDetailsPanel.transform.FindChild ("GameObject (container)/GameObject (scrollView)/Label (content)");
				detailsContent.GetComponent<UILabel>().text = (string)newsData [index] ["body"][Localizable.SELECTED_LANGUAGE];
				Transform detailsTitle = newDetailsPanel.transform.FindChild ("Label (title)");
				detailsTitle.GetComponent<UILabel>().text = (string)newsData [index] ["title"][Localizable.SELECTED_LANGUAGE];
				Transform detailsSprite = newDetailsPanel.transform.FindChild ("Sprite (icon)");

				Transform detailsDate = newDetailsPanel.transform.FindChild ("Label (date)");
				string renderDate = TimeSystem.timeSpanToTime(TimeSystem.stringDateToTimeSpan(newsData[index]["date"].ToString()), false);
				if(renderDate!= string.Empty) renderDate = Localizable.parse("TIME_AGO").Replace("<time>", renderDate);
				detailsDate.GetComponent<UILabel>().text = renderDate;

				detailsSprite.GetComponent<UISprite>().spriteName = getIconName(int.Parse((string)newsData[index]["icon"]));

				// 既読として記録する
				setOrCheckAndRemovePrefs("news",newsData,index);

				newsBadge.refresh();

				GameObject.Find("Button (settings)/GameObject (badge)").GetComponent<BadgeDisplayable>().refresh();
				newDetailsPanel.GetComponentInChildren<UIScrollView>().ResetPosition();
			} else {Debug.Log ("no body");}
		}

		/*
		 * 既読のお知らせIDを記録し、新着表示用
		 * key→"news"
		 */
		void setOrCheckAndRemovePrefs(string key, JSONNode nodeData,int index){
			if(!PlayerPrefs.HasKey(key)) PlayerPrefs.SetString(key, string.Empty);

			string strIDs = PlayerPrefs.GetString(key, string.Empty);
			string[] ids = strIDs.Split(',');

			List<string> missmatch = null;
			List<string> tempList = new List<string>();

			for(int i =0; i< ids.Length;i++){
				bool isMatched = false;
				for(int j=0;j<nodeData.Count;j++) {
					if(ids[i].ToString() == nodeData[j]["id"].ToString()) {
						isMatched = true;
					}
				}
				if(isMatched == false) {
					Debug.Log("did not find "+ids[i] +" in ids, "+ i);
					tempList.Add(ids[i]);


				}
			}


			missmatch = new List<string>(ids);
			for(int k =0; k<tempList.Count; k++) {
				missmatch.Remove(tempList[k]);
			}

			ids = missmatch.ToArray();


			strIDs = string.Empty;

			for(int i =0; i< ids.Length;i++){
				if(i>0) strIDs += ",";
				strIDs += ids[i];
			}

			if(Array.IndexOf(ids,nodeData[index]["id"].ToString()) == -1){
				if(strIDs != string.Empty) strIDs = strIDs + "," +nodeData[index]["id"].ToString();
				else strIDs = nodeData[index]["id"].ToString();
			}

			PlayerPrefs.SetString(key, strIDs);
		}

		private void displayLanguage() {
			settingsPanel.SetActive(false);
			languagePanel.SetActive(true);
		}

		private void displayCredit() {
			settingsPanel.SetActive(false);
			creditPanel.SetActive(true);
		}

		/// <summary>
		///   お知らせ画面を表示する
		///   Displays the news.
		/// </summary>
		public void displayNews(){
			if( phase == PHASE_NEWS ) return;

			//表示中タブの色を変更する
			foreach (UIButton b in tabs) {
				//お知らせボタンなら
				if (b.name == "Button (tabNews)") {
					b.transform.Find ("Background").GetComponent<UISprite>().spriteName = "Shop_Button_On_Tab";
					b.transform.Find ("Sprite (arrow)").gameObject.SetActive (true);
				}
				else {
					b.transform.Find ("Background").GetComponent<UISprite>().spriteName = "Shop_Button_Off_Tab";
					b.transform.Find ("Sprite (arrow)").gameObject.SetActive (false);
				}
			}
			newsData = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings]["news"];
			if (phase == PHASE_NEWS && !newDetailsPanel.activeSelf){
				Debug.Log("return");
				return;
			}

			// いったん全て非表示に
			closeAllPanels ();
			newsPanel.SetActive (true);
			phase = PHASE_NEWS;
			newsListItem.SetActive (true);

			// Create items
			foreach (Transform item in newsListItem.transform.parent.transform) {
				if (item.gameObject != newsListItem) {
					Destroy (item.gameObject);
				}
			}
		
			for (int _i = 0; _i < newsData.Count; _i++) {
				GameObject _listItem = createListItem (newsListItem);
				_listItem.transform.localPosition = newsListItem.transform.localPosition + new Vector3 (0, -_i * 100, 0);
				string renderDate = TimeSystem.timeSpanToTime(TimeSystem.stringDateToTimeSpan(newsData[_i]["date"].ToString()), false);
				if(renderDate!= string.Empty) renderDate = Localizable.parse("TIME_AGO").Replace("<time>", renderDate);
				updateUIDisplay(_listItem, (string)newsData[_i]["title"][Localizable.SELECTED_LANGUAGE], renderDate, _i,int.Parse((string)newsData[_i]["icon"]), Array.IndexOf(PlayerPrefs.GetString("news",string.Empty).Split(','),newsData[_i]["id"].ToString())==-1?true:false );
				_listItem.name = string.Empty + _i;
				EventDelegate.Set( _listItem.GetComponent<UIButton>().onClick ,newsItemClickHandler);
			}
			newsListItem.SetActive (false);
		}


		/*
		 * お知らせ項目作成がメイン
		 */
		GameObject createListItem(GameObject cloneItem) {

			GameObject newGO = UnityEngine.Object.Instantiate(cloneItem);
			newGO.transform.parent = cloneItem.transform.parent.transform;
			newGO.transform.localPosition = Vector3.zero;
			newGO.transform.localScale = Vector3.one;
			newGO.transform.localEulerAngles = newGO.transform.localEulerAngles;
			newGO.name = "GameObject (listItem)";
			return newGO;

		}

		private void updateUIDisplay(GameObject go, string title, string date, int index, int icon, bool isNew = false){

			Transform goTitle = go.transform.FindChild ("Label (buttonTitle)");
			goTitle.gameObject.GetComponent<UILabel>().text = title;

			Transform goDate = go.transform.FindChild ("Label (date)");
			goDate.gameObject.GetComponent<UILabel>().text = date;

			Transform goSprite = go.transform.FindChild ("Sprite (icon)");
			goSprite.gameObject.GetComponent<UISprite>().spriteName = getIconName(icon);

			// 未読のお知らせに新着マークを表示する
			go.transform.FindChild ("Sprite (new)").gameObject.SetActive (isNew);

			// 行ごとに背景色を交互に切り替える
			if(index % 2 == 0){
				go.transform.FindChild<UISprite>("Sprite (base)").color = new Color(0.023f, 0.176f, 0.212f);
			} else {
				go.transform.FindChild<UISprite>("Sprite (base)").color = new Color(0.027f, 0.204f, 0.243f);
			}
		}

		private string getIconName(int type){
			string iconName = string.Empty;
			switch (type) {
				case 1:
					iconName = "Common_Icon_News_Mail";
					break;
				case 2:
					iconName = "Common_Icon_News_Maintenance";
					break;
				default:
					iconName = "Common_Icon_News_Mail";
					break;
			}
			return iconName;
		}

		/// <summary>
		///   すべてのボタンのイベントハンドラ
		/// </summary>
		private void buttonClickHandler(){
			UIButton currentButton = UIButton.current;

			switch (currentButton.name){
				case "Button (tabSettings)":
					displaySettings();
					break;
				case "Button (tabNews)":
					displayNews ();
					break;
				case "Button (tabSNS)":
					displaySocial ();
					break;
				case "Button (backSettings)":
					if (phase == PHASE_NEWS) {
						phase = PHASE_NONE;
						newDetailsPanel.SetActive (false);
						displayNews();
					} else if (phase == PHASE_SETTINGS) {
						phase = PHASE_NONE;
						languagePanel.SetActive (false);
						creditPanel.SetActive (false);
						displaySettings();
					}
					break;
				case "Button (facebook)":
					SceneSystem.facebookSystem.connect();
					break;
				case "Button (music)":
					LocalSaveData.settingsMusic = (LocalSaveData.settingsMusic == "On") ? "Off" : "On";
					break;
				case "Button (soundEffects)":
					LocalSaveData.settingsSE = (LocalSaveData.settingsSE == "On") ? "Off" : "On";
					break;
				case "Button (language)":
					displayLanguage();
					break;
				case "Button (credit)":
					displayCredit();
					break;
				case "Button (closeSettings)":
					if (newDetailsPanel.activeSelf) {
						phase = PHASE_NONE;
						newDetailsPanel.SetActive(false);
						displayNews ();
					} else {
						UISystem.popBlockingUI();
						GameObject.Find ("Panel (uiElements)").GetComponent<UISystem> ().panelSettings.SetActive (false);
					}
					break;
				case "Button (help)":
					openHelp();
					break;
				case "Button (forum)":
					openForum();
					break;
				case "Button (support)":
					openSupport();
					break;
				case "Button (tutorialReplay)":
					TutorialSystem.replay = true;
					UISystem.PHASE = UISystem.PHASE_NONE;
					SceneSystem.SCENE = SceneSystem.SCENE_HOME;
					break;
				default:
					break;
			}

			// 設定画面の情報を更新する
			floodSettings();
		}

		/// <summary>
		///   設定画面を更新し表示する
		/// </summary>
		public void open(){
			UISystem.PHASE = UISystem.PHASE_WINDOW_OPEN;
			this.gameObject.SetActive(true);
			phase = PHASE_NONE;
			displaySettings ();
		}

		/// <summary>
		///   特定ボタンのUILocarizableを取得
		/// </summary>
		/// <returns>The button UI localizable.</returns>
		private UILocalizable getButtonUILocalizable( string name ){
			UILocalizable localize = null;
			for(int i=0; i < buttons.Count; i++){
				if(name == buttons[i].name){
					localize = buttons[i].transform.FindChild("Label (buttonLabel)").gameObject.GetComponent<UILocalizable>();
				}
			}
			return localize;
		}

		/// <summary>
		///   設定内容をフラッシュし画面更新する
		/// </summary>
		private void floodSettings(){
			// BGMの設定
			GameObject bgmSettingButton = transform.Find("GameObject (settings)/Button (music)").gameObject;
			GameObject bgmOnLabel = bgmSettingButton.transform.Find("Label (buttonLabelOn)").gameObject;
			GameObject bgmOffLabel = bgmSettingButton.transform.Find("Label (buttonLabelOff)").gameObject;
			if(LocalSaveData.settingsMusic == "On"){
				bgmOnLabel.GetComponent<UILabel>().color = Color.white;
				bgmOffLabel.GetComponent<UILabel>().color = Color.black;
				bgmOnLabel.transform.Find("Sprite (panel)").gameObject.SetActive(true);
				bgmOffLabel.transform.Find("Sprite (panel)").gameObject.SetActive(false);
			} else {
				bgmOnLabel.GetComponent<UILabel>().color = Color.black;
				bgmOffLabel.GetComponent<UILabel>().color = Color.white;
				bgmOnLabel.transform.Find("Sprite (panel)").gameObject.SetActive(false);
				bgmOffLabel.transform.Find("Sprite (panel)").gameObject.SetActive(true);
			}
			
			// SEの設定
			GameObject SESettingButton = transform.Find("GameObject (settings)/Button (soundEffects)").gameObject;
			GameObject SEOnLabel = SESettingButton.transform.Find("Label (buttonLabelOn)").gameObject;
			GameObject SEOffLabel = SESettingButton.transform.Find("Label (buttonLabelOff)").gameObject;
			if(LocalSaveData.settingsSE == "On"){
				SEOnLabel.GetComponent<UILabel>().color = Color.white;
				SEOffLabel.GetComponent<UILabel>().color = Color.black;
				SEOnLabel.transform.Find("Sprite (panel)").gameObject.SetActive(true);
				SEOffLabel.transform.Find("Sprite (panel)").gameObject.SetActive(false);
				NGUITools.soundVolume = 1.0f;
			} else {
				SEOnLabel.GetComponent<UILabel>().color = Color.black;
				SEOffLabel.GetComponent<UILabel>().color = Color.white;
				SEOnLabel.transform.Find("Sprite (panel)").gameObject.SetActive(false);
				SEOffLabel.transform.Find("Sprite (panel)").gameObject.SetActive(true);
				NGUITools.soundVolume = 0.0f;
			}

			// 言語設定
			SystemLanguage selected = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), LocalSaveData.settingsLocalize);
			transform.FindChild<UILabel>("GameObject (settings)/Button (language)/Label (languageName)").text = Localizable.getLanguageName(selected);


			// facabook連携の変更が発生してる
			UILabel facebookText = transform.Find("GameObject (settings)/Button (facebook)/Label (buttonLabel)").gameObject.GetComponent<UILabel>();
			SceneSystem.facebookSystem.floodSetting( facebookText );

		}
		// ヘルプページを開く
		private void openHelpShift(){
		}
		
		/// <summary>
		/// すべてのパネルを非表示にする
		/// </summary>
		private void closeAllPanels(){
			this.settingsPanel.SetActive (false);
			this.languagePanel.SetActive (false);
			this.creditPanel.SetActive (false);
			this.socialPanel.SetActive (false);
			this.newsPanel.SetActive (false);
			this.newDetailsPanel.SetActive (false);
		}

		// 設定画面を表示する
		public void displaySettings(){
			if (phase == PHASE_SETTINGS)
				return;
			//表示中タブの色を変更する
			foreach (UIButton b in tabs) {
				//settingsボタンなら
				if (b.name == "Button (tabSettings)") {
					b.transform.Find ("Background").GetComponent<UISprite>().spriteName = "Shop_Button_On_Tab";
					b.transform.Find ("Sprite (arrow)").gameObject.SetActive (true);
				}
				else {
					b.transform.Find ("Background").GetComponent<UISprite>().spriteName = "Shop_Button_Off_Tab";
					b.transform.Find ("Sprite (arrow)").gameObject.SetActive (false);
				}
			}
			// いったん全て非表示に
			closeAllPanels ();
			settingsPanel.SetActive (true);
			phase = PHASE_SETTINGS;
		}

		/*
		 * SNS画面を表示する
		 */
		public void displaySocial(){
			if (phase == PHASE_SOCIAL)
				return;
			//表示中タブの色を変更する
			foreach (UIButton b in tabs) {
				//SNSボタンなら
				if (b.name == "Button (tabSNS)") {
					b.transform.Find ("Background").GetComponent<UISprite>().spriteName = "Shop_Button_On_Tab";
					b.transform.Find ("Sprite (arrow)").gameObject.SetActive (true);
				}
				else {
					b.transform.Find ("Background").GetComponent<UISprite>().spriteName = "Shop_Button_Off_Tab";
					b.transform.Find ("Sprite (arrow)").gameObject.SetActive (false);
				}
			}
		
			if(SceneSystem.DATA.snsRewardSystem.didGetReward ("forum")) {
				forumDiamondText.SetActive(false);
				
			} else {
				forumDiamondText.SetActive(true);
			}

			if(SceneSystem.DATA.snsRewardSystem.didGetReward ("fb")) {
				fbDiamondText.SetActive(false);
			} else {
				fbDiamondText.SetActive(true);
			}



			
			// いったん全て非表示に
			closeAllPanels ();
			socialPanel.SetActive (true);
			phase = PHASE_SOCIAL;

		}

		public void openFacebook(){
			StartCoroutine (SceneSystem.DATA.snsRewardSystem.openSNS ("fb"));
			fbDiamondText.SetActive (false);
		}

		private void openHelp(){
			Debug.Log ("Call openHelp");
			Application.OpenURL("http://web.game.example/help.html");
		}

		/*==================================
		 * フォーラム
		 ==================================*/
		public void openForum() {
			Debug.Log ("Call openForum");
			StartCoroutine (SceneSystem.DATA.snsRewardSystem.openSNS ("forum"));
			forumDiamondText.SetActive (false);
		}

		private void openSupport() {
			Debug.Log ("Call openSupport");
			String mailadd = Localizable.parse("SUPPORT_EMAIL_ADDRESS");
			string CRLF = "\n";
			// header
			string header2 = "------DO NOT EDIT------";
			
			string header3 = "-----------------------";
			// subject
			string subject = "Big Bang Galaxy Technical Support";

			// 機種名
			string MachineName = SystemInfo.deviceModel;

			string body = string.Empty;

			// ユーザーID;
			body += "User ID: " + (string)SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["_id"] + CRLF;
			// バージョン情報
			body += "OS: " + SystemInfo.operatingSystem +CRLF;
			body += "Build: " + SystemInfomation.BundleVesion + CRLF; 
			// タイムゾーン
			body += "Time Zone: " + System.TimeZone.CurrentTimeZone.StandardName + " (" 
				+ System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now) + ")" + CRLF;
			body += header3 + CRLF;

		
			body = System.Uri.EscapeDataString(body);
			subject = System.Uri.EscapeDataString (subject);


			Application.OpenURL("mailto:" + mailadd + "?subject=" + subject + "&body=" + body);
		}
}
