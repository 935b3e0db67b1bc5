// Stands in for the Facebook SDK: no Facebook here. It initialises, is never logged in, and a login answers cancelled on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FBResult
{
	public readonly string Error;
	public readonly string Text;

	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}
}

public class FB : MonoBehaviour
{
	static FB runner;
	readonly List<Action> answers = new List<Action>();

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get { return false; } }
	public static string UserId { get { return string.Empty; } }

	public static void Init(Action onInitComplete)
	{
		IsInitialized = true;
		Later(onInitComplete);
	}

	public static void Login(string scope, Action<FBResult> callback)
	{
		Later(() => { if (callback != null) callback(new FBResult("{\"cancelled\":true}", null)); });
	}

	public static void Logout() { }

	static void Later(Action action)
	{
		if (action == null) return;
		if (runner == null)
		{
			var go = new GameObject("FB");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<FB>();
		}
		runner.answers.Add(action);
	}

	void Update()
	{
		Action[] now = answers.ToArray();
		answers.Clear();
		foreach (Action answer in now) answer();
	}
}
