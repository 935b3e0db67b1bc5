// Stands in for the Google Play games plug-in: never signed in, so it shows nothing.
using UnityEngine;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection
{
	public static GPConnectionState state { get { return GPConnectionState.STATE_DISCONNECTED; } }
	// A sign-in never succeeds here.
	public static void connect() { }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public void ShowAchievementsUI() { }
	public void UnlockAchievement(string achievementId) { }
}
