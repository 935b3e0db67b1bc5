// Shared set-up of the tests: the game keeps its state in statics, so tests run one at a time and
// each starts and ends with an empty scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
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

	static void Clear()
	{
		Engine.Reset();
		SceneSystem.DATA = null;
		SceneSystem.UI = null;
		SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
		SceneSystem.PHASE = SceneSystem.PHASE_NONE;
		SceneSystem.GAME_MODE = SceneSystem.GAME_MODE_DEVELOPMENT;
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
	readonly GameServer.Server server;

	public BootServer()
	{
		PlayerPrefs.DeleteAll();
		server = BootScene.StartServer();
	}

	/// <summary>
	/// Starts the program twice, as the player does: the first start creates the player (tutorial
	/// home), the second logs the stored player in and rests at home.
	/// </summary>
	public void StartAtHome()
	{
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		Engine.Reset();
		// A new process starts with these statics unset.
		SceneSystem.SCENE = SceneSystem.SCENE_BOOT;
		SceneSystem.PHASE = SceneSystem.PHASE_NONE;
		BootScene.Build();
		Assert.True(BootScene.RunUntil(BootScene.Rested, 6000));
		Assert.Equal(SceneSystem.SCENE_HOME, SceneSystem.SCENE);
	}

	public void Dispose()
	{
		// The game closes its socket as the scene unloads, before the server stops.
		Engine.Reset();
		server.Stop();
	}
}
