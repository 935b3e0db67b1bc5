/*
 * Generic yes/no dialog. create loads the prefab under the UI root, counts it in
 * SceneSystem.POPUP_COUNT and sets OK/Cancel labels. Callers then set the title, the message,
 * which button is positive and whether No is shown, and they listen to onClickButton. Either
 * button raises the event with YES or NO and destroys the dialog; OnDestroy clears listeners and
 * decrements the count.
 */
using UnityEngine;
using System;

public class UICommonConfirm : MonoBehaviour {
	const string POSITIVE_BUTTON_SPRITE = "Common_Button_01";
	const string NEGATIVE_BUTTON_SPRITE = "Common_Button_03";

    const string PREFAB_PATH = "Prefabs/ui/Panel (commonConfirm)";

    public const int YES = 0;
    public const int NO = 1;

    [SerializeField] UILabel titleLabel;
    [SerializeField] UILabel messageLabel;

    [SerializeField] UISprite yesButtonSprite;
    [SerializeField] UILabel yesButtonLabel;

    [SerializeField] UISprite noButtonSprite;
    [SerializeField] UILabel noButtonLabel;

    [SerializeField] UIGrid buttonGrid;
    [SerializeField] GameObject noButtonGameObject;

    public event Action<int> onClickButton;

    public string title {
        get { return titleLabel.text; }
        set { titleLabel.text = value; }
    }

    public string message {
        get { return messageLabel.text; }
        set { messageLabel.text = value; }
    }
    public string yesButtonText {
        get { return yesButtonLabel.text; }
        set { yesButtonLabel.text = value; }
    }

    public string noButtonText {
        get { return noButtonLabel.text; }
        set { noButtonLabel.text = value; }
    }

    /// <summary>
    /// Starts at YES, so setting YES on a fresh dialog leaves the prefab's sprites untouched. Any
    /// value other than YES or NO is turned into YES through a recursive set.
    /// </summary>
    int _positive = 0;
    public int positive {
	    set {
			if(_positive == value) return;
			_positive = value;
			if(_positive == YES)
			{
                yesButtonSprite.spriteName = POSITIVE_BUTTON_SPRITE;
                noButtonSprite.spriteName = NEGATIVE_BUTTON_SPRITE;
            }else if(_positive == NO)
			{
                noButtonSprite.spriteName = POSITIVE_BUTTON_SPRITE;
                yesButtonSprite.spriteName = NEGATIVE_BUTTON_SPRITE;
            }else {
                this.positive = YES;
            }
		}
    }

    bool _enableNoButton = true;
    public bool enableNoButton {
        get { return _enableNoButton; }
        set {
            if (_enableNoButton != value) {
                _enableNoButton = value;
                noButtonGameObject.SetActive(_enableNoButton);
                // Repositions the grid so the layout follows the buttons still visible.
                buttonGrid.Reposition();
            }
        }
    }

    void OnDestroy() {
		onClickButton = null;
        // Pairs with the increment in create, so each destroyed dialog lowers the count once.
        SceneSystem.POPUP_COUNT--;
    }

    public void onYes() {
        if (onClickButton != null) {
            // Listeners run before the dialog is destroyed.
            onClickButton(YES);
		}
        close();
    }

    public void onNo() {
        if (onClickButton != null) {
            onClickButton(NO);
		}
        close();
    }

    public void close() {
        Destroy(gameObject);
    }

    public static UICommonConfirm create() {
        SceneSystem.POPUP_COUNT++;

        GameObject baseObject = Resources.Load<GameObject>(PREFAB_PATH);
        GameObject userInfoPanel = Instantiate(baseObject) as GameObject;
        userInfoPanel.transform.parent = UISystem.instance.transform;
        userInfoPanel.transform.localPosition = Vector3.zero;
        userInfoPanel.transform.localScale = Vector3.one;

        UICommonConfirm panel = userInfoPanel.GetComponent<UICommonConfirm>();
        panel.yesButtonText = Localizable.parse("BUTTON_OK");
        panel.noButtonText = Localizable.parse("BUTTON_CANCEL");

        return panel;
    }

}
