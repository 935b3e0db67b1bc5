// The host's part of the start: the boot scene's root objects as the engine loads them, and the frames it runs.
using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;

public static class BootScene
{
	// The name the host types when the game asks a new player for one.
	public static string PlayerName = "Boot";

	static SceneSystem sceneSystem;
	static int printedScene = -1;
	static bool named;

	static readonly string[] sceneNames = {
		"BOOT", "VERSION_CHECK", "LOAD_ASSETS", "INITIAL", "HOME", "BATTLE", "VISIT", "REPLAY",
		"TUTORIAL_HOME", "TUTORIAL_BATTLE", "TA_BATTLE", "TA_REPLAY", "TA_MAP"
	};

	// Starts the server stand-in on 127.0.0.1 (keeping its players in storeFile, if given) and sends the code's
	// server host names to it.
	public static GameServer.Server StartServer(string storeFile = null)
	{
		GameServer.Server server = new GameServer.Server(0, storeFile);
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_HOST", server.Address);
		return server;
	}

	// The boot scene's roots, filled as the scene file fills them; their Awake runs once all are there.
	public static SceneSystem Build()
	{
		printedScene = -1;
		named = false;

		GameObject camera3D = Root("Camera3D");
		camera3D.tag = "MainCamera";
		camera3D.layer = LayerMask.NameToLayer("3D");
		camera3D.AddComponent<Camera>().cullingMask = LayerMask.GetMask("Default", "3D");

		// The UI root is its own camera: SceneSystem clears every child of it on each scene change.
		GameObject ui = Root("UI");
		ui.layer = LayerMask.NameToLayer("2D");
		Camera uiCamera = ui.AddComponent<Camera>();
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = 1f;
		uiCamera.clearFlags = CameraClearFlags.Depth;
		uiCamera.depth = 1f;
		uiCamera.cullingMask = LayerMask.GetMask("2D");
		ui.AddComponent<UICamera>();

		// The camera of the nebula backdrop, where battles put their war background.
		GameObject nebula = Root("CameraNebula");
		nebula.AddComponent<Camera>().depth = -1f;

		GameObject world = Root("World");
		sceneSystem = world.AddComponent<SceneSystem>();
		SoundSystem sound = world.AddComponent<SoundSystem>();
		typeof(SoundSystem).GetField("seMixer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sound, new AudioMixer());
		Localizable localizable = world.AddComponent<Localizable>();
		localizable.mainFont = Resources.Load<UIFont>("Fonts/Font (main)");
		localizable.defaultFont = Resources.Load<UIFont>("Fonts/Font (default)");
		world.AddComponent<TutorialSystem>();
		world.AddComponent<PushNotificationSystem>();

		camera3D.SetActive(true);
		nebula.SetActive(true);
		ui.SetActive(true);
		world.SetActive(true);
		return sceneSystem;
	}

	static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	// True once SceneSystem has entered the home or tutorial home scene, its transition is over, its base
	// layout is built and every request has its reply.
	public static bool Rested()
	{
		if (sceneSystem == null || SceneSystem.SCENE != sceneSystem.currentScene) return false;
		if (sceneSystem.currentScene != SceneSystem.SCENE_HOME && sceneSystem.currentScene != SceneSystem.SCENE_TUTORIAL_HOME) return false;
		SceneTransition transition = sceneSystem.GetComponent<SceneTransition>();
		return transition != null && !transition.isPlaying && LayoutSystem.instance != null && LayoutSystem.instance.isCreatedLayout && WebSocketSystem.isSentAll();
	}

	// Runs frames until done holds or maxFrames have run, printing each scene SceneSystem enters.
	public static bool RunUntil(Func<bool> done, int maxFrames)
	{
		for (int frame = 0; frame < maxFrames; frame++)
		{
			Engine.RunFrame();
			if (sceneSystem != null && sceneSystem.currentScene != printedScene)
			{
				printedScene = sceneSystem.currentScene;
				Console.WriteLine("[Boot] scene " + printedScene + " " + (printedScene >= 0 && printedScene < sceneNames.Length ? sceneNames[printedScene] : ""));
			}
			NameNewPlayer();
			if (done()) return true;
			// Replies come over the network on other threads; a short sleep lets them arrive between frames.
			Thread.Sleep(1);
		}
		return false;
	}

	// The host acts as the player does, once, through the input system's path: when the create-player
	// panel is shown, it types a name into the field and clicks the create button.
	static void NameNewPlayer()
	{
		if (named || UISystem.instance == null || UISystem.instance.panelCreatePlayerData == null || !UISystem.instance.panelCreatePlayerData.activeInHierarchy)
			return;
		named = true;
		Transform panel = UISystem.instance.panelCreatePlayerData.transform;
		panel.Find("Input").GetComponent<UIInput>().value = PlayerName;
		Console.WriteLine("[Boot] the player types \"" + PlayerName + "\" and presses create");
		UICamera.Notify(panel.Find("Button (createPlayerData)").gameObject, "OnClick", null);
	}
}
