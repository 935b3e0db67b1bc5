using UnityEngine;
using System.Text.RegularExpressions;
using System;
using SimpleJSON;

//-----------------------------------------------------------------
// シーンシステム
//-----------------------------------------------------------------
public class SceneSystem : MonoBehaviour {
	public const int SCENE_BOOT = 0;
	public const int SCENE_VERSION_CHECK = 1;
	public const int SCENE_LOAD_ASSETS = 2;
	public const int SCENE_INITIAL = 3;
	public const int SCENE_HOME = 4;
	public const int SCENE_BATTLE = 5;
	public const int SCENE_VISIT = 6;
	public const int SCENE_REPLAY = 7;
	public const int SCENE_TUTORIAL_HOME = 8;
	public const int SCENE_TUTORIAL_BATTLE = 9;
	public const int SCENE_TA_BATTLE = 10;
	public const int SCENE_TA_REPLAY = 11;
	public const int SCENE_TA_MAP = 12;

	public const int PHASE_NONE = -1;
	public const int PHASE_SCOUT_ENEMY = 1;
	public const int PHASE_ATTACK_ENEMY = 2;
	public const int PHASE_TUTORIAL = 3;
	public const int BOSS = 4;

	public const int GAME_MODE_PRODUCTION = 0; 
	public const int GAME_MODE_STAGING = 10; 
	public const int GAME_MODE_DEBUG = 20;
	public const int GAME_MODE_DEVELOPMENT = 30; 
	public const int GAME_MODE_BALANCE = 40;
	public const int GAME_MODE_REVIEW2 = 2;


	public const float IPHONE5_VERTICAL_INCI = 1.9631902f;
	public const float IPHONE6_VERTICAL_INCI = 2.3006134f;
	public const float IPADAIR2_VERTICAL_INCI = 5.818182f;
	
	private SceneTransition transition = null;
	public int currentScene = - 1;
	public int previousScene = - 1;

	public static int PHASE = PHASE_NONE;

	public static int SCENE = 0;
	public static int GAME_MODE = GAME_MODE_DEVELOPMENT;

	public static bool BACK_TO_GALAXY;
	public static GameObject WORLD;
	public static DataSystem DATA;
	public static AssetSystem ASSET;
	public static FacebookSystem facebookSystem;
	public static PurchaseSystem PURCHASE;
	public static GameObject UI;
	public static GameObject METAPS;

	public static bool FORCE_FLAG = false;
	
	public static int POPUP_COUNT = 0;
	
    private static GameObject environmentHome;

    public static bool isHome{
        get{
            return SCENE == SCENE_HOME || SCENE == SCENE_VISIT || SCENE == SCENE_TUTORIAL_HOME;
        }
    }
    
    public static bool isBattle{
        get{
            return SCENE == SCENE_BATTLE ||
	            SCENE == SCENE_REPLAY ||
	            SCENE == SCENE_TUTORIAL_BATTLE ||
	            SCENE == SCENE_TA_BATTLE ||
	            SCENE == SCENE_TA_REPLAY;
        }
    }
    
    public static bool isTutorial{
        get{
            return SCENE == SCENE_TUTORIAL_HOME || SCENE == SCENE_TUTORIAL_BATTLE;
        }
    }
    
    public static bool isVisit{
        get{
            return SCENE == SCENE_VISIT;
        }
    }
    
    public static bool isReplay{
        get{
            return SCENE == SCENE_REPLAY || SCENE == SCENE_TA_REPLAY;
        }
    }

	public static bool isTitanAssault{
		get{
			return SCENE == SCENE_TA_BATTLE || SCENE == SCENE_TA_REPLAY;
		}
	}

    public static bool isNoise{
        get{
            if(SCENE == SCENE_BATTLE || SCENE == SCENE_REPLAY){
                int stageId = DATA.getEnamyDataEvent();
                if(stageId == (int)DataSystem.EVENT_STAGE_ID.THE_NOISE || 
                   stageId == (int)DataSystem.EVENT_STAGE_ID.THE_NOISE_HARD){
                    return true;
                }
            }
            return false;
        }
    }
    
    // Awake is called when the script instance is being loaded.
	private void Awake ()
	{
        SafeValue.corrupted = false;

        GAME_MODE = GAME_MODE_PRODUCTION;

		WORLD = GameObject.Find("World");
        UI = GameObject.Find("UI");
        
        GameObject go;
        
        go = new GameObject("GameObject (data)");
        DATA = go.AddComponent<DataSystem>();
        
        go = new GameObject("Purchase");
        PURCHASE = go.AddComponent<PurchaseSystem>();
        
        go = new GameObject("GameObject (fb)");
        facebookSystem = go.AddComponent<FacebookSystem>();
        
        METAPS = (GameObject)Instantiate(Resources.Load("Prefabs/defaults/MetapsAnalytics"));
        METAPS.transform.position = Vector3.zero;
        METAPS.transform.localScale = Vector3.one;
    }

	private void Start ()
	{
        // To prevent update error of imp signaling when debug is off.
        new MetapsAnalyticsScript.Offerwall(string.Empty).SetUseReceiver(false).SetTestMode(false).Initialize();

		transition = gameObject.AddComponent<SceneTransition>();
		transition.FADE_RETURN_EVENT += swapScene;
		transition.duration = 0.0f;
		transition.currentFade = 1.0f;
		transition.direction = 0;
		transition.play();        
	}
	
	private void LateUpdate ()
	{
		if (FORCE_FLAG == false) {
            if(currentScene == SCENE){
                return;
            }
			
	        previousScene = currentScene;
	        currentScene = SCENE;
		}

	    transition.duration = 0.0f;
	    transition.currentFade = 0.0f;
	    transition.direction = 1;
	    transition.playAndReturn();
		
		FORCE_FLAG = false;
	}

    private void Update()
    {
        if( currentScene == SCENE_LOAD_ASSETS)
        {
            AssetSystem.downloadTime += Time.deltaTime;
        }

        if( currentScene != SCENE_HOME )
        {
            return;
        }

#if UNITY_STANDALONE || UNITY_EDITOR
        
        if(UIKeyBinding.IsBound(KeyCode.Escape) == false){
            if(Input.GetKey(KeyCode.Escape) == true){
                UICommonConfirm dialog = UICommonConfirm.create();
                dialog.title = Localizable.parse("MSG_TITLE_CLOSE_GAME_WINDOW");
                dialog.message = Localizable.parse("MSG_CLOSE_GAME_WINDOW");
                
                dialog.onClickButton += (int i) =>
                {
                    if(i == 0){
                        Application.Quit();
                        Debug.Log("APPLICATION QUIT.");
                    }
                };
            }
        }
#endif
    }

   

    public void destroySceneObjects()
    {
        foreach (Transform child in gameObject.transform)
        {
            Destroy(child.gameObject);
        }

        var Eff_Bom_01 = GameObject.Find("Eff_Bom_01");
        if(Eff_Bom_01 != null){
            Destroy(Eff_Bom_01);
        }
    }
    
    public void destroySceneUIObjects(){
        GameObject rootUI = GameObject.Find("UI");
        foreach (Transform child in rootUI.transform)
        {
            //wipe用プレハブはDestroyしない.
            if(child.gameObject.tag == "Wipe")
                continue;

            Destroy(child.gameObject);
        }
    }

    public void destroyScriptObjects()
    {
        MonoBehaviour[] scripts = gameObject.GetComponents<MonoBehaviour>();
        foreach(MonoBehaviour script in scripts)
        {
            if (script.GetType()        != typeof(SceneSystem)
                && script.GetType()     != typeof(SceneTransition)
                && script.GetType()     != typeof(SoundSystem)
                && script.GetType()     != typeof(Localizable)
                && script.GetType()     != typeof(TutorialSystem)
                && script.GetType()     != typeof(PushNotificationSystem))

            {
                Destroy(script);
            }
        }
    }

    public GameObject instance(string stringName)
    {
        UnityEngine.Object prefab = ASSET.preLoadAsset("Prefabs/" + stringName, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);
        GameObject go = (GameObject) Instantiate(prefab);

        go.transform.parent = gameObject.transform;

        if(stringName.Contains("/"))
        {
            string[] lastName = stringName.Split('/');
            go.name = lastName[lastName.Length-1];
        }
        else
        {
            go.name = stringName.Replace("prefabs/", string.Empty);
        }

        return go;
    }

    public GameObject instanceUI(string stringName)
    {
        GameObject asset = ASSET.preLoadAsset<GameObject>("Prefabs/" + stringName, AssetSystem.LoadAssetMode.RESOURCES);
        GameObject go = UnityEngine.Object.Instantiate(asset) as GameObject;
        
        go.transform.parent = UI.transform;
        go.transform.position = Vector3.zero;
        go.transform.localScale = Vector3.one;

        if(stringName.Contains("/"))
        {
            string[] lastName = stringName.Split('/');
            go.name = lastName[lastName.Length-1];
        }
        else
        {
            go.name = stringName.Replace("Prefabs/", string.Empty);
        }
        
        return go;
    }

    public GameObject instanceGO(string name = "GameObject")
    {
        return new GameObject()
        {
            transform =
            {
                parent = gameObject.transform,
                localScale = Vector3.one,
                localPosition = Vector3.zero
            },
            name = name
        };
    }



	private void swapScene ()
	{


        resetCamera();
        destroySceneObjects();
        destroySceneUIObjects();

        destroyScriptObjects();

        Resources.UnloadUnusedAssets();

        switch (currentScene) {
        case SCENE_BOOT:			// 0
            addSceneBoot();
            break;
        case SCENE_VERSION_CHECK:	// 1
            addSceneVersionCheck();
            break;
        case SCENE_LOAD_ASSETS:		// 2
            addSceneLoadAssets();
            break;
        case SCENE_INITIAL:			// 3
            addSceneInitial();
            break;
        case SCENE_HOME:			// 4
            addSceneHome();
            break;
        case SCENE_BATTLE:			// 5
            addSceneBattle();
            break;
        case SCENE_VISIT:			// 6
            addSceneVisit();
            break;
        case SCENE_REPLAY:			// 7
            addSceneReplay();
            break;
        case SCENE_TUTORIAL_HOME:	// 8
            addSceneTutorialHome();
            break;
        case SCENE_TUTORIAL_BATTLE:	// 9
            addSceneTutorialBattle();
            break;
        case SCENE_TA_BATTLE:	// 10
            addSceneTitanBattle();
            break;
        case SCENE_TA_REPLAY:	// 11
            addSceneTitanReplay();
            break;
        case SCENE_TA_MAP:	// 12
            addSceneTitanMap();
            break;
        }

        if (gameObject.GetComponent<SoundSystem>() != null) {
            gameObject.GetComponent<SoundSystem>().scene = currentScene;
        }

        instanceUI("ui/Panel (uiElements)");

        UISystem.forceClearBlockingUI();
        
        POPUP_COUNT = 0;
	}
    
    private void resetCamera()
    {
        GameObject camera3D = GameObject.Find("Camera3D");
        camera3D.transform.parent = null;
        camera3D.transform.position = new Vector3(-56.0f, 100.0f, -65.0f);
        camera3D.transform.eulerAngles = new Vector3(50.39781f, 44.99999f, 0.0f);
    }
    
    private static float getScreenInci()
    {
        float widthInci = Screen.width / (float)Screen.dpi;
        float heightInci = Screen.height / (float)Screen.dpi;
        float diagonalInci = Mathf.Sqrt(widthInci * widthInci + heightInci * heightInci);
        return diagonalInci;
    }
    
    public static float getScreenVerticalInci()
    {
        float widthInci = Screen.width / (float)Screen.dpi;
        float heightInci = Screen.height / (float)Screen.dpi;
        float verticalInci = Mathf.Min(widthInci, heightInci);
        return verticalInci;
    }
    
    public static void setPinchViewSettings(int type)
    {
        // iPhone6, iPhone6Plus, iPad3rd, iPad3rd までを基準に、最低2.3インチから最大5.818181までを自動補完している。
        
        // MAXは要望通りそのまま困るのでクランプする...
        
        float minVerticalInci    = IPHONE6_VERTICAL_INCI;
        float minZoom       = 6.0f;
        float maxVerticalInci    = IPADAIR2_VERTICAL_INCI;
        float maxZoom       = 13.0f;
        
        float currentVerticalInci = Mathf.Clamp(getScreenVerticalInci(), IPHONE5_VERTICAL_INCI, IPADAIR2_VERTICAL_INCI);
        float maxValue = minZoom + (maxZoom - minZoom) * ((currentVerticalInci - minVerticalInci) / (maxVerticalInci - minVerticalInci));
        
        PinchView.MAX_ZOOM = maxValue;

        if( isTitanAssault ){
            PinchView.MIN_ZOOM = Mathf.Lerp(21.0f, 30.0f, Mathf.InverseLerp(26.0f, 66.0f, 100.0f));
        }else{
            int globalSize = DATA.getBaseAreaSize(type);
            PinchView.MIN_ZOOM = Mathf.Lerp(21.0f, 30.0f, Mathf.InverseLerp(26.0f, 66.0f, globalSize));
        }
        
        float minPerspectiveZoomSpeedPerValue = 3.0f;
        float maxPerspectiveZoomSpeedPerValue = 1.0f;
        PinchView.perspectiveZoomSpeed = minPerspectiveZoomSpeedPerValue + (maxPerspectiveZoomSpeedPerValue - minPerspectiveZoomSpeedPerValue) * ((currentVerticalInci - minVerticalInci) / (maxVerticalInci - minVerticalInci));
    }

    public static void setHomePinchViewSettings(int type)
    {
        setPinchViewSettings(type);

        float max = 13.0f;
        float min = PinchView.MIN_ZOOM;
        PinchView.DEFAULT_ZOOM = (min + max) * 0.5f;

        PinchView.ZOOM = PinchView.DEFAULT_ZOOM;
    }

    public static void setBattlePinchViewSettings(int type)
    {
        setPinchViewSettings(type);

        float max = 13.0f;
        float min = PinchView.MIN_ZOOM;
        PinchView.DEFAULT_ZOOM = (min + max) * 0.5f;

        PinchView.ZOOM = Mathf.Lerp(24.0f, 32.0f, Mathf.InverseLerp(42.0f, 78.0f, DATA.getBaseAreaSize(1)));

    }

    private void addSceneBoot()
    {
        SafeValue.corrupted = false;
        
        Destroy(GetComponent<PushNotificationSystem>());
        Localizable.changeLanguage();
        
        TutorialSystem tutorialSystem = gameObject.GetComponent<TutorialSystem>();
        if(tutorialSystem != null){
            TutorialSystem.reset();
            Destroy(tutorialSystem);
        }

        if (ASSET != null)
        {
            Destroy(ASSET.gameObject);
        }
		
		GameObject go = new GameObject("GameObject (asset)");
		ASSET = go.AddComponent<AssetSystem>();
        
        SCENE = SCENE_VERSION_CHECK;
    }
    
    private void addSceneVersionCheck()
    {
        GameObject go = GameObject.Find("GameObject (network)");
        
        if(go != null){
            Destroy(go);
            go = null;
        }
        
        go = new GameObject("GameObject (network)");
        go.AddComponent<WWWSystem>();
        go.AddComponent<LoginSystem>();
        go.AddComponent<ErrorReportSystem>();
    }
    
    private void addSceneLoadAssets()
    {
        AssetSystem.downloadTime = 0.0f;
        
        ASSET.startDownloadAssetBundles();
    }
    
    private void addSceneInitial()
    {
        Localizable.changeFont();
        
        SceneTransition.wipeIn();
        
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));

        WORLD.transform.parent = null;
		
		Destroy(DATA.gameObject.GetComponent<WebSocketSystem>());
		DATA.gameObject.AddComponent<WebSocketSystem>();

        Inputs.reset();
    }
    
    private void addSceneHome()
    {
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;
        WORLD.transform.parent = null;
        
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        addBaseArea(0);
        addBaseAreaGrid(0);
        
        LayoutSystem layout = gameObject.AddComponent<LayoutSystem>();
        layout.onLayoutFinished += () => {
            SceneTransition.wipeOut();
            
            AdvancedTutorialSystem tutorialSystem = gameObject.GetComponent<AdvancedTutorialSystem>();
            bool inTutorial = false;
            if(tutorialSystem != null && tutorialSystem.tutorialQueue.Count > 0){
                inTutorial = true;
            }
            
            if(inTutorial == false){
                if (DATA.dataList[(int)DataSystem.DataType.RecommendAlliance] != null)
                {
                    UIRecommendAlliance.open();
                }
            }
        };
        
        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<GalaxySystem>();
        gameObject.AddComponent<ShipBaySystem>();
        gameObject.AddComponent<ShipSelectable>();
        gameObject.AddComponent<TargetGrid>();
        gameObject.AddComponent<AchievementsSystem>();
        gameObject.AddComponent<InertiaPanable>();
        gameObject.AddComponent<PinchView>();
        gameObject.AddComponent<RotateView>();
        gameObject.AddComponent<DragSystem>();
        gameObject.AddComponent<MonthlyRobotSystem>();
		gameObject.AddComponent<TARewardRobotSystem>();


        if(DATA.elementSystem.existElementRefinery()){
            gameObject.AddComponent<QuartzMerchantShipSystem>();
        }
        
        gameObject.AddComponent<AdvancedTutorialSystem>();
        
        if(GetComponent<PushNotificationSystem>() == null){
            gameObject.AddComponent<PushNotificationSystem>();
        }

        UIAllianceDispatch.checkForReward();

        SceneSystem.setHomePinchViewSettings(0);
    }
    
    private void addSceneBattle()
    {
        if(PHASE == PHASE_ATTACK_ENEMY || PHASE == PHASE_SCOUT_ENEMY){
            GalaxySystem galaxySystem = WORLD.GetComponent<GalaxySystem>();
            if(galaxySystem != null){
                galaxySystem.closeGalaxy();
            }
        }
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        WORLD.transform.parent = null;
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;
        
        string playerType = DATA.dataList[(int)DataSystem.DataType.Enemy][0]["type"].ToString();
        
        if(playerType == "player")
        {
            gameObject.AddComponent<ReplaySystem>();
            ReplaySystem.instance.mode_ = ReplaySystem.Mode.RECORDER;
            ReplaySystem.recordVersion();
            ReplaySystem.recordDateTime(TimeSystem.UtcNow);
            ReplaySystem.recordPlayerData();
            ReplaySystem.recordPlayerAlimentData();
            ReplaySystem.recordEnemyData();
            ReplaySystem.recordEnemyAlimentData();
        }
        
        gameObject.AddComponent<BattleSystem>();
        addBaseArea(1);
        addBaseAreaGrid(1);
        
        LayoutSystem layout = gameObject.AddComponent<LayoutSystem>();

        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<TargetGrid>();
        gameObject.AddComponent<DamageBaseSystem>();
        gameObject.AddComponent<CameraFlashable>();



        layout.onLayoutFinished += () =>
        {
            gameObject.AddComponent<BossShipSystem>();
            SceneTransition.wipeOut();
        };

        if (PHASE != PHASE_ATTACK_ENEMY)
        {
            gameObject.AddComponent<DragSystem>();
        }

        setBattlePinchViewSettings(1);

        gameObject.AddComponent<InertiaPanable>();
        gameObject.AddComponent<PinchView>();
        gameObject.AddComponent<RotateView>();

        WORLD.AddComponent<Tween>().tween(20, 0.5f, 1.0f, 1, 9, false);
    }

    private void addSceneTitanBattle(){

        if(PHASE == PHASE_ATTACK_ENEMY || PHASE == PHASE_SCOUT_ENEMY){
            GalaxySystem galaxySystem = WORLD.GetComponent<GalaxySystem>();
            if(galaxySystem != null){
                galaxySystem.closeGalaxy();
            }
        }
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        WORLD.transform.parent = null;
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;
        
        gameObject.AddComponent<ReplaySystem>();
        ReplaySystem.instance.mode_ = ReplaySystem.Mode.RECORDER;
        ReplaySystem.recordVersion();
        ReplaySystem.recordDateTime(TimeSystem.UtcNow);

        ReplaySystem.recordTitan();
        ReplaySystem.recordPlayerData();
        ReplaySystem.recordEnemyData();

        gameObject.AddComponent<BattleSystem>();
        gameObject.AddComponent<TABattleSystem>();
        UITABattle.create();

        addBaseArea(1);
        addBaseAreaGrid(1);
        
        LayoutSystem layout = gameObject.AddComponent<LayoutSystem>();
        
        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<TargetGrid>();
        gameObject.AddComponent<DamageBaseSystem>();
        gameObject.AddComponent<CameraFlashable>();
        
        layout.onLayoutFinished += () =>
        {
            gameObject.AddComponent<BossShipSystem>();
            SceneTransition.wipeOut();
        };
        
        if (PHASE != PHASE_ATTACK_ENEMY)
        {
            gameObject.AddComponent<DragSystem>();
        }
        
        setPinchViewSettings(1);
        
        // Titan Assaultいる時の必要方向
        float max = 13.0f;
        float min = PinchView.MIN_ZOOM;
        PinchView.DEFAULT_ZOOM = (min + max) * 0.5f;
        PinchView.ZOOM = PinchView.MIN_ZOOM;
        
        gameObject.AddComponent<PinchView>();
        RotateView rotateView = gameObject.AddComponent<RotateView>();

        InertiaPanable inertiaPanable = gameObject.AddComponent<InertiaPanable>();
        inertiaPanable.position = new Vector3(0, 0, 30);
        
        rotateView.rotation = DATA.titanAssaultSystem.currentAreaCameraRotate;
        rotateView.focusPoint = inertiaPanable.focusPoint;

        WORLD.AddComponent<Tween>().tween(20, 0.5f, 1.0f, 1, 9, false);
    }
    
    private void addSceneVisit()
    {
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;
        WORLD.transform.parent = null;
        
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        addBaseArea(1);
        
        LayoutSystem layout = gameObject.AddComponent<LayoutSystem>();

        layout.onLayoutFinished += () => {
            SceneTransition.wipeOut();
        };

        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<InertiaPanable>();
        gameObject.AddComponent<PinchView>();
        gameObject.AddComponent<RotateView>();
        gameObject.AddComponent<DragSystem>();

        SceneSystem.setHomePinchViewSettings(0);
    }

    private void addSceneTitanMap()
    {
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        Destroy(GameObject.Find("GameObject (nebula)"));

        String areaID = String.Empty;
        
        areaID = "GameObject (nebulaEnemy)";

        GameObject nebula = instance("environments/" + areaID);
        
        nebula.transform.parent = null;
        nebula.name = "GameObject (nebula)";
        nebula.transform.ResetLocalRTS();
        UITAMap.create();
        
        SceneTransition.wipeOut();
    }
    
    public void addSceneReplay()
    {
        if(PHASE == PHASE_ATTACK_ENEMY || PHASE == PHASE_SCOUT_ENEMY){
            GalaxySystem galaxySystem = WORLD.GetComponent<GalaxySystem>();
            if(galaxySystem != null){
                galaxySystem.closeGalaxy();
            }
        }
        
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        WORLD.GetComponent<SoundSystem>().playBGMWithoutFade(2);
        WORLD.transform.parent = null;
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;

        gameObject.AddComponent<ReplaySystem>();
        ReplaySystem.instance.mode_ = ReplaySystem.Mode.PLAYER;
        UIReplay.create();

        gameObject.AddComponent<BattleSystem>();


        addBaseArea(1);
        addBaseAreaGrid(1);
        
        LayoutSystem layout = gameObject.AddComponent<LayoutSystem>();
        
        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<TargetGrid>();
        gameObject.AddComponent<DamageBaseSystem>();
        gameObject.AddComponent<CameraFlashable>();
        
        setBattlePinchViewSettings(1);
        
        gameObject.AddComponent<InertiaPanable>();
        gameObject.AddComponent<PinchView>();
        gameObject.AddComponent<RotateView>();


        layout.onLayoutFinished += () =>
        {
			ReplaySystem.beginPlayEvents();
            SceneTransition.wipeOut();
        };

    }

    public void addSceneTitanReplay()
    {
        if(PHASE == PHASE_ATTACK_ENEMY || PHASE == PHASE_SCOUT_ENEMY){
            GalaxySystem galaxySystem = WORLD.GetComponent<GalaxySystem>();
            if(galaxySystem != null){
                galaxySystem.closeGalaxy();
            }
        }
        
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        WORLD.GetComponent<SoundSystem>().playBGMWithoutFade(2);
        WORLD.transform.parent = null;
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;

        gameObject.AddComponent<ReplaySystem>();
        ReplaySystem.instance.mode_ = ReplaySystem.Mode.PLAYER;
        UIReplay.create();

        gameObject.AddComponent<BattleSystem>();
        gameObject.AddComponent<TABattleSystem>();
        UITABattle.create();

        addBaseArea(1);
        addBaseAreaGrid(1);
        
        LayoutSystem layout = gameObject.AddComponent<LayoutSystem>();
        
        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<TargetGrid>();
        gameObject.AddComponent<DamageBaseSystem>();
        gameObject.AddComponent<CameraFlashable>();
        
        // Titan Assaultいる時の必要方向
        setPinchViewSettings(1);
        
        float max = 13.0f;
        float min = PinchView.MIN_ZOOM;
        PinchView.DEFAULT_ZOOM = (min + max) * 0.5f;
        PinchView.ZOOM = PinchView.MIN_ZOOM;

        gameObject.AddComponent<PinchView>();
        RotateView rotateView = gameObject.AddComponent<RotateView>();
        
        InertiaPanable inertiaPanable = gameObject.AddComponent<InertiaPanable>();
        inertiaPanable.position = new Vector3(0, 0, 30);
        
        rotateView.rotation = DATA.titanAssaultSystem.currentAreaCameraRotate;
        rotateView.focusPoint = inertiaPanable.focusPoint;
        
        layout.onLayoutFinished += () =>
            {
                ReplaySystem.beginPlayEvents();
                SceneTransition.wipeOut();
            };
    }
    
    public void addSceneTutorialHome()
    {
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;
        WORLD.transform.parent = null;
        
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        TextAsset JSONfile = (TextAsset)Resources.Load("Other/text/tutorialData");
        string JSONString = Regex.Replace(JSONfile.text, "\\r\\n", "\n");
        
        if(TutorialSystem._PHASE == - 2 && EncryptedPlayerPrefs.HasKey("PHASE_RESUME"))
        {
            TutorialSystem._PHASE = TutorialSystem.resumePhase = EncryptedPlayerPrefs.GetInt("PHASE_RESUME", 0);
        }
        
        DATA.dataList[(int)DataSystem.DataType.TutorialPlayer] = JSONNode.Parse(JSONString);
        if(TutorialSystem._PHASE > 13)
        {
            DATA.dataList[(int)DataSystem.DataType.TutorialPlayer][0] = DATA.dataList[(int)DataSystem.DataType.TutorialPlayer][1];
        }
        if(TutorialSystem._PHASE > 22)
        {
            DATA.dataList[(int)DataSystem.DataType.TutorialPlayer][0] = DATA.dataList[(int)DataSystem.DataType.TutorialPlayer][2];
        }
        DATA.dataList[(int)DataSystem.DataType.TutorialPlayer][0]["name"] = DATA.dataList[(int)DataSystem.DataType.Player][0]["name"];
        DATA.dataList[(int)DataSystem.DataType.Player] = DATA.dataList[(int)DataSystem.DataType.TutorialPlayer];
        
        TextAsset JSONfile2 = (TextAsset)Resources.Load("Other/text/tutorialEnemyData");
        string JSONString2 = Regex.Replace(JSONfile2.text, "\\r\\n", "\n");
        DATA.dataList[(int)DataSystem.DataType.TutorialEnemy] = JSONNode.Parse(JSONString2);
        
        DATA.dataList[(int)DataSystem.DataType.Enemy] = DATA.dataList[(int)DataSystem.DataType.TutorialEnemy];
        
        JSONClass aliments = new JSONClass();
        DATA.dataList[(int)DataSystem.DataType.Alliance] = aliments["jane doe"];
        
        addBaseArea(0);
        addBaseAreaGrid(0);
        
        LayoutSystem layout = gameObject.AddComponent<LayoutSystem>();
        layout.isAsync = false;  // tutorialがLayoutFinishedに依存しているので同期化.

        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<GalaxySystem>();
        gameObject.AddComponent<InertiaPanable>();
        gameObject.AddComponent<PinchView>();
        gameObject.AddComponent<RotateView>();

        if( gameObject.GetComponent<TutorialSystem>() == null )
        {
            gameObject.AddComponent<TutorialSystem>();
        }

        SceneSystem.setHomePinchViewSettings(0);
    }
    
    public void addSceneTutorialBattle()
    {
        GalaxySystem galaxySystem = WORLD.GetComponent<GalaxySystem>();
        if(galaxySystem != null){
            galaxySystem.closeGalaxy();
        }
        
        WORLD.transform.parent = null;
        WORLD.transform.localPosition = Vector3.zero;
        WORLD.transform.localScale = Vector3.one;
        WORLD.transform.localEulerAngles = Vector3.zero;

        addWarBackground();
        
        gameObject.AddComponent<BattleSystem>();
        addBaseArea(1);
        addBaseAreaGrid(1);
        
        gameObject.AddComponent<LayoutSystem>();
        
        gameObject.AddComponent<Inputs>();
        gameObject.AddComponent<TargetGrid>();

        gameObject.AddComponent<TutorialBattleSystem>().uiSystem = gameObject.AddComponent<TutorialBattleUISystem>();

        setBattlePinchViewSettings(1);

        gameObject.AddComponent<InertiaPanable>();
        gameObject.AddComponent<PinchView>();
        gameObject.AddComponent<RotateView>();
        
        gameObject.transform.position = Vector3.zero;
        
        WORLD.AddComponent<Tween>().tween(20, 0.5f, 1.0f, 1, 9, false);
    }
    
    public static void addWarBackground()
    {
        if( isTitanAssault ){
            return;
        }
        
        GameObject cameraNebula = GameObject.Find("CameraNebula");
        
        GameObject warBackground = (GameObject)Instantiate(Resources.Load("Prefabs/effects/Eff_Bom_01"));
        
        warBackground.transform.SetParent(cameraNebula.transform, false);
        warBackground.name = "Eff_Bom_01";
    }
    
    private void addBaseArea (int type = 0)
    {
        GameObject nebula = GameObject.Find("GameObject (nebula)");
        
        if(nebula != null){
            Destroy(nebula);
        }
        
        environmentHome = instance("environments/GameObject (environmentHome)");
        environmentHome.transform.parent = WORLD.transform;
        environmentHome.transform.localPosition = Vector3.zero;
        environmentHome.transform.localScale = Vector3.one;
        
        if(isNoise){
            string nebulaID = "GameObject (nebulaEnemy)";
            GameObject nebulaGameObject = instance("environments/" + nebulaID);
            nebulaGameObject.transform.parent = null;
            nebulaGameObject.name = "GameObject (nebula)";
            
            string stationID = "station/Noise";
            GameObject stationGameObject = instance(stationID);
            stationGameObject.transform.parent = environmentHome.transform;
            stationGameObject.transform.localPosition = new Vector3(0.0f, -0.1f, 0.0f);
            stationGameObject.transform.localRotation = Quaternion.identity;
            stationGameObject.transform.localScale = Vector3.one;
            
        } else if( isTitanAssault || LoginSystem.playerType == "TitanArea" ){

            int areaID = DATA.titanAssaultSystem.currentAreaMapID;
            if(areaID == 0) areaID = 10;

            string stationID = "station/Titan01_Area" + areaID.ToString("D2");
            GameObject stationGameObject = instance(stationID);
            stationGameObject.transform.parent = environmentHome.transform;
            stationGameObject.transform.localPosition = new Vector3(0.0f, -0.1f, 0.0f);
            stationGameObject.transform.localRotation = Quaternion.identity;
            stationGameObject.transform.localScale = Vector3.one;

		}else{
            bool isPlayer = true;

            if(isHome || isReplay)
            {
                isPlayer = true;
            }else
            {
                isPlayer = false;
            }

            string nebulaID = String.Empty;
            if( isPlayer ){
                nebulaID = "GameObject (nebulaPlayer)";
                isPlayer = true;
            }else{
                nebulaID = "GameObject (nebulaEnemy)";
                isPlayer = false;
            }            

            GameObject nebulaGameObject = instance("environments/" + nebulaID);
            nebulaGameObject.transform.parent = null;
            nebulaGameObject.name = "GameObject (nebula)";

            string level = String.Empty;

            if(isPlayer){
                level = "GameObject (testPlanet0)";
            }
            else{
                String objectId;
                if (DATA.dataList[(int)DataSystem.DataType.Enemy][0]["id"] != null)
                {
                    objectId = DATA.dataList[(int)DataSystem.DataType.Enemy][0]["id"].ToString();
                }
                else
                {
                    objectId = DATA.dataList[(int)DataSystem.DataType.Enemy][0]["_id"].ToString();
                }

                int planetId = DataSystem.convertObjectIdToPlanetId(objectId);

                switch (planetId)
                {
                    case 1:
                        level = "GameObject (testPlanet1)"; 
                    break;
                    
                    case 2:
                        level = "GameObject (testPlanet2)"; 
                    break;
                    
                    case 3:
                        level = "GameObject (testPlanet3)"; 
                    break;
                    
                    case 4:
                        level = "GameObject (testPlanet4)"; 
                    break;
                    
                    case 5:
                        level = "GameObject (testPlanet5)"; 
                    break;
                    
                    case 6:
                        level = "GameObject (testPlanet6)"; 
                    break;
                    
                    default:
                        break;
                }
            }   

            GameObject go = instance("environments/" + level);
            
            go.transform.parent = environmentHome.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            
            int size = DATA.getBaseAreaSize(type);
            
            GameObject station = null;
            if(isPlayer){
                station = instance("station/Station_Player");
            }else{
                station = instance("station/Station_Enemy");
            }
			station.name = "StationBase";
            station.transform.parent = environmentHome.transform;
            station.transform.localPosition = new Vector3(0.0f, -0.1f, 0.0f);
            station.transform.localRotation = Quaternion.identity;
            station.transform.localScale = Vector3.one;
            
            GameObject[] stationObject = new GameObject[]{null
                                                        , station.transform.FindChild("base/Lv1").gameObject
                                                        , station.transform.FindChild("base/Lv2").gameObject
                                                        , station.transform.FindChild("base/Lv3").gameObject
                                                        , station.transform.FindChild("base/Lv4").gameObject
                                                        , station.transform.FindChild("base/Lv5").gameObject
                                                        , station.transform.FindChild("base/Lv6").gameObject
                                                        };
            int len = Mathf.Clamp(1 + Mathf.Max(0, size - 26) / 8, 1, 6);
            for(int j = 1 ; j <= 6 ; j ++){
                stationObject[j].SetActive(j <= len);
            }
            MeshCombinable combinable = station.GetComponent<MeshCombinable>();
            combinable.combineMeshes();
            
            int paulCount = 3;
            GameObject objectPaul = station.transform.FindChild("Obj_EnergyPaul").gameObject;
            objectPaul.SetActive(false);
            GameObject paul = station.transform.FindChild("paul").gameObject;
            while(paul.transform.childCount < paulCount){
                GameObject newPaul = (GameObject)Instantiate(objectPaul);
                newPaul.transform.parent = paul.transform;
                newPaul.SetActive(false);
            }
            // オブジェクトの向きの関係で一番最初のポールを270度にセット
            float angle = 270.0f;
            float angleDiff = 360.0f / 6.0f;
            for(int i = 0 ; i < paul.transform.childCount ; i ++){
                GameObject targetPaul = paul.transform.GetChild(i).gameObject;
                if(i < paulCount){
                    Quaternion rotation = Quaternion.AngleAxis (angle, Vector3.up);
                    Vector3 position = rotation * (Vector3.forward * (4+size/2));
                    targetPaul.transform.localPosition = position;
                    position.x = -position.x;
                    position.z = -position.z;
                    targetPaul.transform.localRotation = Quaternion.LookRotation(position);
                    targetPaul.SetActive(true);
                }else{
                    targetPaul.SetActive(false);
                }
                angle += angleDiff;
            }
        }
    }
    
    public static void resizeStationBase(int type)
    {
        int size = DATA.getBaseAreaSize(type);

        GameObject station = environmentHome.transform.FindChild("StationBase").gameObject;

        GameObject[] stationObject = new GameObject[]{null
            , station.transform.FindChild("base/Lv1").gameObject
            , station.transform.FindChild("base/Lv2").gameObject
            , station.transform.FindChild("base/Lv3").gameObject
            , station.transform.FindChild("base/Lv4").gameObject
            , station.transform.FindChild("base/Lv5").gameObject
            , station.transform.FindChild("base/Lv6").gameObject
        };
        int len = Mathf.Clamp(1 + Mathf.Max(0, size - 26) / 8, 1, 6);
        int i;
        for(i = 1 ; i <= 6 ; i ++){
            stationObject[i].SetActive(i <= len);
        }

        var paulCount = 3;
        GameObject objectPaul = station.transform.FindChild("Obj_EnergyPaul").gameObject;
        objectPaul.SetActive(false);
        GameObject paul = station.transform.FindChild("paul").gameObject;

        while(paul.transform.childCount < paulCount){
            GameObject newPaul = (GameObject)Instantiate(objectPaul);
            newPaul.transform.parent = paul.transform;
            newPaul.SetActive(false);
        }

        float angle = 270.0f;
        float angleDiff = 360.0f / 6.0f;

        for(i = 0 ; i < paul.transform.childCount ; i ++){
            GameObject targetPaul = paul.transform.GetChild(i).gameObject;
            if(i < paulCount){
                Quaternion rotation = Quaternion.AngleAxis (angle, Vector3.up);
                Vector3 position = rotation * (Vector3.forward * (4+size/2));
                targetPaul.transform.localPosition = position;
                targetPaul.transform.localRotation = Quaternion.LookRotation(position);
                targetPaul.SetActive(true);
            }else{
                targetPaul.SetActive(false);
            }
            angle += angleDiff;
        }

        // restructure StructureShipBay after the size of StationBase
        var shipBays = FindObjectsOfType<Status>();
        foreach(var shipBay in shipBays)
        {
            if(shipBay.id != 6)
                continue;
            
            ShipBayLayoutable.relocationShipBay(shipBay.gameObject);
            break;
        }

        // restructure DockPositionable after the size of StationBase
        foreach(var s in shipBays)
        {
            if(s.idType != Status.ID_TYPE_CAPITAL)
                continue;
            
            s.gameObject.GetComponent<DockPositionable>().reposition();
        }
    }


    private void addBaseAreaGrid (int type)
    {
        int size = DATA.getBaseAreaSize(type);
        
        GameObject go = instance("effects/GameObject (baseAreaGrid)");

        go.transform.parent = environmentHome.transform;
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<BaseAreaGrid>().girdSize = size;
        go.GetComponent<BaseAreaGrid>().visible = false;
        
        PatternedDropPerimeter patternedPerimeter = environmentHome.AddComponent<PatternedDropPerimeter>();
    }
    
    
    public void addGalaxyViewForBeta()
    {
        Destroy(GameObject.Find("GameObject (environmentGalaxy)"));
        
        GameObject environmentGalaxy = new GameObject();
        environmentGalaxy.name = "GameObject (environmentGalaxy)";
        environmentGalaxy.transform.position = gameObject.transform.position;
        environmentGalaxy.transform.localScale = Vector3.one;
        
        GameObject galaxyEnv = (GameObject)ASSET.preLoadAsset<GameObject>("Prefabs/environments/GameObject (galaxy)", AssetSystem.LoadAssetMode.RESOURCES);
        GameObject galaxyEnvObject = (GameObject)GameObject.Instantiate(galaxyEnv);
        galaxyEnvObject.transform.parent = environmentGalaxy.transform;
        galaxyEnvObject.transform.localPosition = Vector3.zero;
        galaxyEnvObject.transform.localScale = Vector3.one;
        galaxyEnvObject.name = "GameObject (galaxy)";
        
        GameObject galaxyStar = (GameObject)ASSET.preLoadAsset<GameObject>("Prefabs/environments/GameObject (galaxyStardust)", AssetSystem.LoadAssetMode.RESOURCES);
        GameObject galaxyStarObject = (GameObject)GameObject.Instantiate(galaxyStar);
        galaxyStarObject.transform.parent = environmentGalaxy.transform;
        galaxyStarObject.transform.localPosition = Vector3.zero;
        
        Camera camera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("3D"));
        camera.fieldOfView = 70;
    }
    
    public static GameObject getEffectContainer()
    {
        string name = "GameObject (EffectContainer)";
        
        Transform go = WORLD.transform.FindChild(name);
        if(go != null){
            return go.gameObject;
        }
        
        return new GameObject(name)
        {
            transform =
            {
                parent = WORLD.transform,
                localPosition = Vector3.zero,
                localScale = Vector3.one
            }
        };
    }

	public static GameObject getObjectPoolContainer()
	{
		string name = "GameObject (ObjectPoolContainer)";
		
        // AssetSystem初期化前にcallされると壊れるのでnullで返す.
        if(ASSET == null){
            return null;
        }
		Transform go = ASSET.transform.FindChild(name);
		if(go != null){
			return go.gameObject;
		}
		
		return new GameObject(name)
		{
			transform =
			{
				parent = ASSET.transform,
				localPosition = Vector3.zero
			}
		};
	}

    public static Vector3 localToWorldPosition(Vector3 localPosition){
        return localPosition;
    }

    public static Vector3 worldToLocalPosition(Vector3 worldPosition){
        return worldPosition;
    }

    //-----------------------------------------
    // 星雲エフェクト
    //-----------------------------------------
    public static void setNebulaActive(bool value){
        GameObject nebula = GameObject.Find("GameObject (nebula)");
        if(nebula != null){
            Renderer[] particles = nebula.GetComponentsInChildren<Renderer>();
            foreach(Renderer particle in particles){
                particle.enabled = value;
            }
        }
    }
    
    //-----------------------------------------
    // 敵の星の破壊されたオブジェクト
    //-----------------------------------------
    public static GameObject addDestroyedStructure(int id, Vector3 position)
    {
        GameObject obj = null;
        
        int idType = Status.getIDType( id );
        if( idType == Status.ID_TYPE_MINE ){
            // 破壊時のマークが出ない
        }else if( id == 0
            || id == 500
            || id == 501 )
        {
            obj = (GameObject)Instantiate(ASSET.preLoadAsset("Prefabs/structures/Models/Obj_Destroyed03",typeof(GameObject),AssetSystem.LoadAssetMode.RESOURCES));
            obj.transform.parent = WORLD.transform;
            obj.transform.localPosition = position;
            obj.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0,3) * 90, Vector3.up);
            obj.transform.localScale = Vector3.one;
            
            // effect
            UnityEngine.Object effFab = ASSET.preLoadAsset("Prefabs/effects/Battle/Eff_Battle_Destroyed03",typeof(GameObject),AssetSystem.LoadAssetMode.RESOURCES);
            GameObject eff = (GameObject)Instantiate( effFab , Vector3.zero , Quaternion.identity );
            eff.transform.localScale = Vector3.one;
            eff.transform.SetParent(obj.transform, false);
        }else if( idType == Status.ID_TYPE_TURRET
            || id == 200 )
        {
            obj = (GameObject)Instantiate(ASSET.preLoadAsset("Prefabs/structures/Models/Obj_Destroyed01",typeof(GameObject),AssetSystem.LoadAssetMode.RESOURCES));
            obj.transform.parent = WORLD.transform;
            obj.transform.localPosition = position;
            obj.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0,3) * 90, Vector3.up);
            obj.transform.localScale = Vector3.one;
            
            // effect
            UnityEngine.Object effFab = ASSET.preLoadAsset("Prefabs/effects/Battle/Eff_Battle_Destroyed01",typeof(GameObject),AssetSystem.LoadAssetMode.RESOURCES);
            GameObject eff = (GameObject)Instantiate( effFab , Vector3.zero , Quaternion.identity );
            eff.transform.localScale = Vector3.one;
            eff.transform.SetParent(obj.transform, false);
        }else{
            obj = (GameObject)Instantiate(ASSET.preLoadAsset("Prefabs/structures/Models/Obj_Destroyed02",typeof(GameObject),AssetSystem.LoadAssetMode.RESOURCES));
            obj.transform.parent = WORLD.transform;
            obj.transform.localPosition = position;
            obj.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0,3) * 90, Vector3.up);
            obj.transform.localScale = Vector3.one;

            // effect
            UnityEngine.Object effFab = ASSET.preLoadAsset("Prefabs/effects/Battle/Eff_Battle_Destroyed02",typeof(GameObject),AssetSystem.LoadAssetMode.RESOURCES);
            GameObject eff = (GameObject)Instantiate( effFab , Vector3.zero , Quaternion.identity );
            eff.transform.localScale = Vector3.one;
            eff.transform.SetParent(obj.transform, false);
        }

        return obj;
    }    
}
