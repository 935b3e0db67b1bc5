// Part of the engine stand-in: Unity's Debug (writes to standard output and raises Application.logMessageReceived).
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub; Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			switch (type)
			{
				case LogType.Warning: Console.WriteLine("Warning: " + text); break;
				case LogType.Error: Console.WriteLine("Error: " + text); break;
				case LogType.Assert: Console.WriteLine("Assert: " + text); break;
				case LogType.Exception: Console.WriteLine(text + Environment.NewLine + stackTrace); break;
				default: Console.WriteLine(text); break;
			}
			Application.RaiseLog(text, stackTrace ?? "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		/// <summary>
		/// context is ignored; Unity uses it to select the object from the console.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message, null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
		public static void LogAssertion(object message) { Write(LogType.Assert, message, null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}
}
