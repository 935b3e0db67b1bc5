// Part of the engine stand-in: Unity's Application (an Android player; paths and language from settings of the stand-in).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null) handler(condition, stackTrace, type);
		}

		/// <summary>
		/// Both values are fixed: the platform is always Android and isPlaying is always true.
		/// Unity reports the platform actually running, and isPlaying is false in the editor
		/// outside play mode.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }

		public static string persistentDataPath { get { return Folder("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
		public static string temporaryCachePath { get { return Folder("UNITY_TEMPORARY_CACHE_PATH", "cache"); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		static string Folder(string variable, string name)
		{
			string path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path))
			{
				string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				if (string.IsNullOrEmpty(local)) local = Path.GetTempPath();
				path = Path.Combine(local, "UnityEngineStandIn", name);
			}
			Directory.CreateDirectory(path);
			return path;
		}

		// The device language: the setting UNITY_SYSTEM_LANGUAGE (a SystemLanguage name), English when unset.
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				string value = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
				return Enum.TryParse(value, true, out language) ? language : SystemLanguage.English;
			}
		}

		/// <summary>
		/// Both methods only write to the log here, while Unity's OpenURL opens the address and
		/// Quit closes the player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
	}
}
