/*
 * Forwards uncaught exceptions from Unity's log to the game server, sending each distinct message
 * text once per component instance, and only while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Reports each distinct uncaught exception once to the game server (command "errorReport").
/// </summary>
public class ErrorReportSystem : MonoBehaviour
{
	readonly HashSet<string> reported = new HashSet<string>();

	void OnEnable()
	{
		Application.logMessageReceived += onLog;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= onLog;
	}

	void onLog(string condition, string stackTrace, LogType type)
	{
		// Add returns false for a message already seen, so a repeat with the same text is skipped
		// even when its stack trace differs.
		if (type != LogType.Exception || !reported.Add(condition)) {
			return;
		}
		JSONClass report = new JSONClass();
		report["condition"] = condition;
		report["stackTrace"] = stackTrace;
		report["scene"] = SceneSystem.SCENE.ToString();
		WebSocketSystem.send("errorReport", report);
	}
}
