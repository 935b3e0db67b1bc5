// Stands in for the iOS Game Center plug-in: no player signed in, so it shows nothing.
public class GameCenterPlayerTemplate
{
}

public class GameCenterManager
{
	public static GameCenterPlayerTemplate Player { get { return null; } }

	public static void ShowAchievements() { }
	// A sign-in never succeeds here.
	public static void init() { }
	public static void SubmitAchievement(float percent, string achievementId) { }
}
