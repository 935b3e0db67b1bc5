/*
 * Drives the reinforcement request window. open checks alliance membership, the request cooldown
 * and the received-reinforcement limit before showing the window. openTutorial shows it with the
 * input and close button disabled. close either advances the tutorial or resets the UI phase.
 * submit sends the help message label's text. OnChange cleans typed input.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Globalization;




public class UISosRequest : MonoBehaviour {

	public UIInput inputHelp;
	public UILabel helpMessage;

	public GameObject closeButton;
	private bool tutorial;

	public void OnChange() { 
		/*
		 * 絵文字入力対策
		 */
		string _str = inputHelp.value;

		StringInfo stringInfo = new StringInfo (_str);
		// Fewer text elements than UTF-16 characters means surrogate pairs or combining marks are
		// present, so the whole input is cleared rather than trimmed.
		if (stringInfo.LengthInTextElements < _str.Length) {
			inputHelp.value = string.Empty;
		}

		// 改行
		inputHelp.value = inputHelp.value.Replace ("\n", "");
		inputHelp.value = inputHelp.value.Replace ("\r", "");
		
		inputHelp.value = inputHelp.value.SubstringInByte (inputHelp.characterLimit);

		// Removes NGUI markup symbols from the value, then copies the result to the visible label.
		inputHelp.value = NGUIText.StripSymbols (inputHelp.value);
		inputHelp.label.text = inputHelp.value;


	}

	/// <summary>
	/// Raises the window by 128 while the input is focused; OnDeselect puts it back at the origin.
	/// </summary>
	public void OnSelect() {
		transform.localPosition = new Vector3(0,128,0);
	}
	
	public void OnDeselect() {

		transform.localPosition = new Vector3(0,0,0);
	}

	/// <summary>
	///   ウインドウを開く
	/// </summary>
	public void open(){

		// Each failed check shows a message and resets the UI phase before returning, so the
		// window stays hidden.
		if(!UIAllianceSystem.checkIsInAlliance()){
			UISystem.displayAnnouncement(Localizable.parse("MSG_JOIN_ALLIANCE_FIRST"));
			UISystem.PHASE = UISystem.PHASE_NONE;
			return;
		}
		// リクエスト可能か判定する
		if(!checkRequestPossible()){
			UISystem.displayAnnouncement(Localizable.parse("MSG_WAIT_BEFORE_NEXT_REQUEST"));
			UISystem.PHASE = UISystem.PHASE_NONE;
			return;

		}

		// 受けれる支援の数を越えていないか判定する
		if(!checkResponseCount()){
			UISystem.displayAnnouncement(Localizable.parse("MSG_RECEIVED_REINFORCEMENT_MAX"));
			UISystem.PHASE = UISystem.PHASE_NONE;
			return;
		}

		tutorial = false;


		inputHelp.gameObject.GetComponent<Collider>().enabled = true;

		closeButton.SetActive (true);

		inputHelp.value = string.Empty;
		helpMessage.text = Localizable.parse("MSG_SEND_REINFORCEMENT_REQUEST");
		gameObject.SetActive (true);
	}

	public void openTutorial() {
		tutorial = true;

		inputHelp.gameObject.GetComponent<Collider>().enabled = false;

		closeButton.SetActive (false);
		
		inputHelp.value = string.Empty;
		helpMessage.text = Localizable.parse("MSG_SEND_REINFORCEMENT_REQUEST");
		gameObject.SetActive (true);
	}


	/// <summary>
	///   支援リクエストが可能かを判定する
	/// </summary>
	/// <returns><c>true</c>, if request possible was checked, <c>false</c> otherwise.</returns>
	public static bool checkRequestPossible() {
		// リクエスト不可なら
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["sos"]["requestDate"] != null 
		    && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["sos"]["requestDate"].ToString() != string.Empty 
		    && !TimeSystem.timeInPast ((string)SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["sos"]["requestDate"])) {
			// A request is blocked only when a non-empty requestDate exists and is not yet in the
			// past; a missing or empty date allows one.
			return false;
		}

		return true;
	}

	/// <summary>
	///   受けている支援数が上限に達していないかを判定する
	/// </summary>
	/// <returns><c>true</c>, if the received count is below the limit, <c>false</c> otherwise.</returns>
	public static bool checkResponseCount() {
		// ユーザーが現在受けている支援数がマスターデータで設定された値以上なら
		if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["aliment"].Count >= SceneSystem.DATA.dataList[(int)DataSystem.DataType.Settings] ["alliance"] ["alimentReceiveLimit"].AsInt) {
			// For example, a limit of 3 with 3 received entries returns false.
			return false;
		}
		
		return true;
	}


	/// <summary>
	///   受けている支援の数を返す
	/// </summary>
	/// <returns>The number of received reinforcements.</returns>
	public static int getResponseCount() {
		return SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player] [0] ["aliment"].Count;
	}

	/// <summary>
	///   リクエスト送信する
	/// </summary>
	public void submit(){
		SceneSystem.DATA.requestSOS(helpMessage.text);
		this.close();
	}

	public void close(){
		// The tutorial flag is set by whichever opener ran last, so it decides between tutorial
		// advancement and a phase reset.
		if (tutorial) {
			AdvancedTutorialSystem.incrementPhase();
		} else {
			UISystem.PHASE = UISystem.PHASE_NONE;
		}

		this.gameObject.SetActive(false);
	}
}
