// Shared set-up of the tests: the game keeps its state in statics, so tests run one at a time and
// each starts and ends with an empty scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestEnvironment
{
	[ModuleInitializer]
	internal static void Init()
	{
		// PlayerPrefs and caches go to a folder of this run, never to the user's.
		string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(root, "persistent"));
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(root, "cache"));
	}
}

public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Clear();
	}

	public void Dispose()
	{
		Clear();
	}

	// The game's and its libraries' statics as a new process has them, taken before any test runs.
	static readonly List<KeyValuePair<FieldInfo, object>> initialStatics = new List<KeyValuePair<FieldInfo, object>>();

	static GameTest()
	{
		foreach (Assembly assembly in new[] { typeof(SceneSystem).Assembly, typeof(UIButton).Assembly }) {
			foreach (Type type in assembly.GetTypes()) {
				if (type.ContainsGenericParameters) continue;
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!field.IsLiteral && !field.IsInitOnly) {
						initialStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
					}
				}
			}
		}
	}

	/// <summary>
	/// An empty scene and the statics of a new process.
	/// </summary>
	internal static void Clear()
	{
		Engine.Reset();
		foreach (KeyValuePair<FieldInfo, object> pair in initialStatics) {
			pair.Key.SetValue(null, pair.Value);
		}
	}

	protected static JSONNode J(string json)
	{
		return JSON.Parse(json);
	}

	/// <summary>
	/// A date the given hours from now, as the server writes it.
	/// </summary>
	protected static string At(double hours)
	{
		return TimeSystem.format(TimeSystem.UtcNow.AddHours(hours));
	}

	/// <summary>
	/// The data object as SceneSystem.Awake makes it; tests store lists through dataList, as the
	/// socket's replies do.
	/// </summary>
	protected static DataSystem NewData()
	{
		SceneSystem.DATA = new GameObject("GameObject (data)").AddComponent<DataSystem>();
		return SceneSystem.DATA;
	}

	/// <summary>
	/// Localizable as the scene holds it (fonts set, then Awake).
	/// </summary>
	protected static Localizable StartLocalizable()
	{
		Engine.Reset();
		LocalSaveData.settingsLocalize = SystemLanguage.English.ToString();
		GameObject go = new GameObject("Localize");
		go.SetActive(false);
		Localizable localizable = go.AddComponent<Localizable>();
		localizable.mainFont = new GameObject("Font (main)").AddComponent<UIFont>();
		localizable.defaultFont = new GameObject("Font (default)").AddComponent<UIFont>();
		go.SetActive(true);
		return localizable;
	}
}

/// <summary>
/// The server stand-in for one test, with no stored player on either side.
/// </summary>
public sealed class BootServer : System.IDisposable
{
	GameServer.Server server;
	// The file the server keeps its players in, when the test asks for one (ChangeStoredPlayers).
	public readonly string Store;

	public BootServer(bool store = false)
	{
		PlayerPrefs.DeleteAll();
		if (store) {
			Store = Path.GetTempFileName();
			File.Delete(Store);
		}
		server = BootScene.StartServer(Store);
	}

	/// <summary>
	/// The server stopped, each stored player changed as the test gives what only long play brings (quartzes, a
	/// level), the server started again on the file, and a new start of the program at home.
	/// </summary>
	public void ChangeStoredPlayers(Action<JsonObject> change)
	{
		Engine.Reset();
		server.Stop();
		JsonObject file = JsonNode.Parse(File.ReadAllText(Store)).AsObject();
		foreach (KeyValuePair<string, JsonNode> stored in file["players"].AsObject()) change(stored.Value.AsObject());
		File.WriteAllText(Store, file.ToJsonString());
		GameTest.Clear();
		server = BootScene.StartServer(Store);
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		Assert.Equal(SceneSystem.SCENE_HOME, SceneSystem.SCENE);
	}

	/// <summary>
	/// Starts the program twice, as the player does: the first start creates the player (tutorial
	/// home), the second logs the stored player in and rests at home.
	/// </summary>
	public void StartAtHome()
	{
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		// The second start is a new process.
		GameTest.Clear();
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		Assert.Equal(SceneSystem.SCENE_HOME, SceneSystem.SCENE);
	}

	/// <summary>
	/// A new start of the program, past the home lessons: the stored player, or (name given) a new player on a new device.
	/// </summary>
	public void Restart(string newName = null)
	{
		string name = BootScene.PlayerName;
		try {
			if (newName != null) {
				PlayerPrefs.DeleteAll();
				BootScene.PlayerName = newName;
			}
			Engine.Reset();
			SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
			SceneSystem.PHASE = SceneSystem.PHASE_NONE;
			StartPastTheLessons();
		} finally {
			BootScene.PlayerName = name;
		}
	}

	/// <summary>
	/// A new start on the device of the player _id, signed up before.
	/// </summary>
	public void SignIn(string _id, string hash)
	{
		EncryptedPlayerPrefs.SetString("_id" + LoginSystem.idPostFix, _id);
		EncryptedPlayerPrefs.SetString("hash" + LoginSystem.idPostFix, hash);
		Restart();
	}

	/// <summary>
	/// A new player at home past the home lessons (PlayTheLessons).
	/// </summary>
	public void StartPastTheLessons()
	{
		StartAtHome();
		PlayTheLessons();
	}

	/// <summary>
	/// Plays the lessons on screen to their end as the player does: a tap on the structure each arrow points at, a
	/// click on the button it points at, the close button of the help window a lesson opens; the diamond popup that
	/// such a click may open is declined.
	/// </summary>
	public static void PlayTheLessons()
	{
		GameObject pointed = null;
		Assert.True(BootScene.RunUntil(() => {
			AdvancedTutorialSystem lesson = AdvancedTutorialSystem.instance;
			if (lesson == null) {
				return WebSocketSystem.isSentAll();
			}
			UIElementHelp help = GameObject.FindObjectOfType<UIElementHelp>();
			if (help != null) {
				UICamera.Notify(help.transform.Find("Button (close)").gameObject, "OnClick", null);
			}
			GameObject arrow = lesson.bounceArrow;
			GameObject at = arrow == null ? null : arrow.GetComponent<CameraTranslatable>() != null ? arrow.GetComponent<CameraTranslatable>().target
				: arrow.transform.parent == null ? null : arrow.transform.parent.gameObject;
			if (at != null && at != pointed) {
				pointed = at;
				UICamera.Notify(at, "OnClick", null);
			}
			return false;
		}, 6000));
		if (UISystem.instance.panelPopup.GetComponent<DiamondUsable>() != null) {
			UICamera.Notify(UISystem.instance.panelPopup.transform.Find("Button (closePopup)").gameObject, "OnClick", null);
			Engine.RunFrame();
		}
	}

	public void Dispose()
	{
		// The game closes its socket as the scene unloads, before the server stops; the stored
		// player goes with the server.
		Engine.Reset();
		server.Stop();
		PlayerPrefs.DeleteAll();
		if (Store != null) File.Delete(Store);
	}
}
