// Stands in for the iOS Game Center plug-in: no player signed in, so it shows nothing.
public class GameCenterPlayerTemplate
{
}

public class GameCenterManager
{
	public static GameCenterPlayerTemplate Player { get { return null; } }

	public static void ShowAchievements() { }
}
