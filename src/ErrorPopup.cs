/*
 * Creates and controls the error, maintenance, attack-warning and update popups. Each static
 * display method loads its prefab through instantiatePanel, which places it under the scene's UI
 * root and adds a fresh ErrorPopup whose Awake routes every child button to buttonClickHandler.
 * The display method then fills labels or renames buttons. A button's behaviour is chosen by its
 * name at click time, and the attack warning also runs a countdown in Update that returns the
 * client to the boot scene when it runs out.
 */
using UnityEngine;

public class ErrorPopup : MonoBehaviour
{
    private const string errorPanelPrefab = "Prefabs/ui/Panel (error)";
    private const string maintenancePrefab = "Prefabs/ui/Panel (maintenance)";
    private const string maintenanceWarningPrefab = "Prefabs/ui/Panel (maintenanceWarning)";
    private const string attackWarningPrefab = "Prefabs/ui/Panel (attackWarning)";
    private const string infoPrefab = "Prefabs/ui/Panel (info)";
    
    /// <summary>
    /// Set only by displayAttackWarning; while true, Update counts reloadTime down in seconds.
    /// </summary>
    public bool isReloadable;
    public float reloadTime;
    
    /// <summary>
    /// Runs inside AddComponent in instantiatePanel when the panel is active, so the buttons are
    /// wired before the display method renames them or edits their labels.
    /// </summary>
    void Awake()
    {
        this.setButtonCallback(this.gameObject);
    }
    
    void Update()
    {
        if (this.isReloadable)
        {
            this.reloadTime -= Time.deltaTime;
            
            // The cast truncates toward zero, so 90.7 seconds left is shown as 90 in the localized
            // countdown text.
            this.gameObject.transform.FindChild("Label (time)").GetComponent<UILabel>().text = Localizable.parse("MSG_WS_CLOSE_ATTACKED_TIME").Replace("<time>", TimeSystem.secondsToTime((int)this.reloadTime));
            
            // Once the countdown passes below zero, the UI phase is cleared and the boot scene is
            // selected.
            if (this.reloadTime < 0f)
            {
                UISystem.PHASE = UISystem.PHASE_NONE;
                SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
            }
        }
    }
    
    public void buttonClickHandler()
    {
        // UIButton.current is the NGUI button whose click is being dispatched, so renaming a
        // button in a display method changes which branch it takes.
        GameObject go = UIButton.current.gameObject;

        switch (go.name)
        {
            case "Button (reboot)":
                UISystem.PHASE = UISystem.PHASE_NONE;
                SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
                break;

            case "Button (exit)":
                Application.Quit();
                break;

            case "Button (retry)":
                WebSocketSystem.retry();
                // Only retry removes the popup; reboot and exit leave it in place.
                Destroy(this.gameObject);
                break;
                
            default:
                Debug.Log(go.name);
                break;
        }
    }
    
    // Private methods

    /// <summary>
    /// 해당 게임오브젝트 자식 중 버튼들을 핸들러에 연결한다.
    /// </summary>
    /// <param name="go">GameObject</param>
    private void setButtonCallback(GameObject go)
    {
        UIButton[] buttons = go.GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            EventDelegate.Set(button.onClick, buttonClickHandler);
        }
    }

    /// <summary>
    /// 패널을 생성한 후 기본적인 위치 지정, 스크립트 추가 작업을 한다.
    /// </summary>
    /// <param name="path">Resources 폴더에서 .prefab에 해당하는 경로.</param>
    private static GameObject instantiatePanel(string path)
    {
        // Resets local position and scale after parenting, so the panel sits at the UI origin at
        // unit size whatever the prefab's own transform; each panel gets its own ErrorPopup.
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(path));
        go.transform.parent     = SceneSystem.UI.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale    = Vector3.one;
        go.AddComponent<ErrorPopup>();
        return go;
    }
    
    // Static methods
    
    /// <summary>
    /// 오류 패널을 생성하여 띄운다.
    /// </summary>
    public static void displayError()
    {
        GameObject go = ErrorPopup.instantiatePanel(ErrorPopup.errorPanelPrefab);
        go.name = "Panel (error)";
    }
    
    /// <summary>
    /// 점검 경고 패널을 생성하여 띄운다.
    /// </summary>
    public static void displayMaintenanceWarning(string title = "", string description = "", bool retryable = false)
    {
        Debug.Log("displayMaintenanceWarning");
        
        GameObject go = ErrorPopup.instantiatePanel(ErrorPopup.maintenanceWarningPrefab);
        go.name = "Panel (maintenanceWarning)";

        // Empty strings keep the title and description text already in the prefab.
        if (title != string.Empty)
        {
            go.transform.FindChild("Label (title)").GetComponent<UILabel>().text = title;
        }
        
        if (description != string.Empty)
        {
            go.transform.FindChild("Label (description)").GetComponent<UILabel>().text = description;
        }
        
        // 바로 접근할 수 있는 서버가 있으면
        if (retryable)
        {
            // With the name "Button (retry)", buttonClickHandler calls WebSocketSystem.retry and
            // closes the popup instead of rebooting.
            GameObject button = go.transform.FindChild("Button (reboot)").gameObject;
            button.name = "Button (retry)";
            button.GetComponentInChildren<UILabel>().text = Localizable.parse("BUTTON_RECONNECT");
        }
    }

    /// <summary>
    /// 점검 패널을 생성하여 띄운다.
    /// </summary>
    public static void displayMaintenance(string title = "", string description = "")
    {
        GameObject go = ErrorPopup.instantiatePanel(ErrorPopup.maintenancePrefab);
        go.name = "Panel (maintenance)";
        
        if (title != string.Empty)
        {
            go.transform.FindChild("Label (title)").GetComponent<UILabel>().text = title;
        }
        
        // Unlike the title, the speech text is written even when description is empty, so an empty
        // description clears it.
        go.transform.FindChild("Panel (speechBubble)/Label (speech)").GetComponent<UILabel>().text = description;
    }

    /// <summary>
    /// 공격 경고 패널을 생성하여 띄운다.
    /// </summary>
    /// <param name="time">종료 예상 시간. DateTime에 호환되는 문자열.</param>
    public static void displayAttackWarning(string time = "")
    {
        GameObject go = ErrorPopup.instantiatePanel(ErrorPopup.attackWarningPrefab);
        go.name = "Panel (attackWarning)";

        // TimeSystem turns the expected end time into a remaining span, and its total seconds seed
        // the countdown in Update.
        go.GetComponent<ErrorPopup>().reloadTime = ((float)TimeSystem.stringDateToTimeSpan(time).TotalSeconds);
        go.GetComponent<ErrorPopup>().isReloadable = true;

        go.transform.FindChild("Label (title)").GetComponent<UILabel>().text = Localizable.parse("MSG_WS_CLOSE_ATTACKED_TITLE");
        go.transform.FindChild("Label (description)").GetComponent<UILabel>().text = Localizable.parse("MSG_WS_CLOSE_ATTACKED");
    }

    /// <summary>
    /// 업데이트 알림 패널을 생성하여 띄운다.
    /// </summary>
    /// <param name="url">클라이언트(앱) 배포 링크</param>
    public static void displayUpdateWarning(string url = "")
    {
        // Reuses the maintenance prefab, so the same title, speech label and reboot button are
        // there to fill.
        GameObject go = ErrorPopup.instantiatePanel(ErrorPopup.maintenancePrefab);
        go.name = "Panel (updateWarning)";

        go.transform.FindChild("Label (title)").GetComponent<UILabel>().text = Localizable.parse("MSG_NEW_VERSION_TITLE");
        go.transform.FindChild("Panel (speechBubble)/Label (speech)").GetComponent<UILabel>().text = Localizable.parse("MSG_NEW_VERSION");

        GameObject button = go.transform.FindChild("Button (reboot)").gameObject;
        button.name = "Button (openStore)";
        button.transform.FindChild("Label").GetComponent<UILabel>().text = Localizable.parse("BUTTON_NEW_VERSION");

        // EventDelegate.Set replaces the buttonClickHandler delegate added in Awake, so this
        // button only opens url.
        EventDelegate.Set(button.GetComponent<UIButton>().onClick, () => { Application.OpenURL(url); });
    }
}
