// Stands in for SpriteStudio's runtime library (a sprite animation player for Unity): the data types the game names.
using System;

public static class Library_SpriteStudio
{
	[Serializable]
	public class AnimationInformationPlay
	{
	}

	[Serializable]
	public class AnimationData
	{
		public int ID;
	}

	public static class KeyFrame
	{
		public static class ValueUser
		{
			// A user-data key of an animation: here only its text.
			[Serializable]
			public class Data
			{
				public string Text;
				public bool IsText { get { return Text != null; } }
			}
		}
	}
}
