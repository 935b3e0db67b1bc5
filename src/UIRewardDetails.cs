/*
 * Popup for a found dispatch reward whose OK button stays disabled until reward data is assigned
 * through rewardData. Both the OK and close buttons destroy the popup.
 */
using UnityEngine;

public class UIRewardDetails : MonoBehaviour {

	private UIButton okButton;
	/// <summary>
	/// This keeps an assignment made before Start, when okButton is still null, so that Start can
	/// apply it.
	/// </summary>
	private bool rewardAssigned;

	/// <summary>
	/// 빈 문자열 대신 NULL을 쓰면 다른 스크립트에서 처리가 복잡해진다.
	///  1) NULL이냐 !=NULL이냐를 판단하는 과정이 필요하다.
	///  2) NULL인 경우는 null-checking예외
	///   
	/// </summary>
	public SimpleJSON.JSONNode _rewardData = string.Empty;

	void Start(){
		okButton = transform.FindChild("Button (ok)").gameObject.GetComponent<UIButton>();
		// This applies any reward that was assigned before Start ran.
		okButton.isEnabled = rewardAssigned;

		EventDelegate.Set(transform.FindChild("Button (close)").gameObject.GetComponent<UIButton>().onClick 
			, closeClickHandler);

		EventDelegate.Set(okButton.onClick, closeClickHandler);

		transform.FindChild("Label (title)").GetComponent<UILabel>().text = Localizable.parse("MSG_TITLE_DISPATCH_FOUND");
		transform.FindChild("Label (message)").GetComponent<UILabel>().text = Localizable.parse("MSG_DISPATCH_FOUND");
	}

	private void closeClickHandler(){
		Destroy(gameObject);
	}

	private void refresh(){
		rewardAssigned = true;
		// okButton is null before Start; in that case only the flag is set, and Start enables the
		// button later.
		if(okButton != null) okButton.isEnabled = true;
	}

	public SimpleJSON.JSONNode rewardData{
		get{ return _rewardData; }
		// Only this setter enables the OK button; writing _rewardData directly does not.
		set{
			_rewardData = value;
			refresh();
		}
	}
}
