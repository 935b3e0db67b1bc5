// The start: does the host's part (server stand-in, the boot scene's root objects, frames).
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		// The stored player (PlayerPrefs) lives in a folder of the start's own unless one is set; the server keeps
		// its players in a file beside it, so that the next start signs the same player in.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-boot"));
		GameServer.Server server = BootScene.StartServer(Path.Combine(Path.GetTempPath(), "game-boot-server.json"));
		try
		{
			BootScene.Build();
			bool rested = BootScene.RunUntil(BootScene.Rested, 6000);
			Console.WriteLine(rested ? "[Boot] resting in scene " + SceneSystem.SCENE : "[Boot] frame limit passed in scene " + SceneSystem.SCENE);
			return rested ? 0 : 1;
		}
		finally
		{
			// Quitting unloads the scene (the game closes its socket) before the server stops.
			UnityEngine.Engine.Reset();
			server.Stop();
		}
	}
}
