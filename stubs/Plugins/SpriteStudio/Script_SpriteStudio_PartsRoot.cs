// Stands in for SpriteStudio's animation root (a sprite animation player for Unity): plays nothing; each play ends on the next frame and calls FunctionPlayEnd.
using UnityEngine;

public class Script_SpriteStudio_PartsRoot : MonoBehaviour
{
	public delegate bool FunctionCallBackPlayEnd(GameObject objectControl);
	public delegate void FunctionCallBackUserData(GameObject objectControl, string partsName, Library_SpriteStudio.AnimationData animationDataParts, int animationNo, int frameNoDecode, int frameNoKeyData, Library_SpriteStudio.KeyFrame.ValueUser.Data data, bool flagWayBack);

	// Plays left after the current one; 0 plays once.
	public int CountLoopRemain;
	public FunctionCallBackPlayEnd FunctionPlayEnd;
	// Called for the animation's user-data keys; this stand-in has no animation data, so never.
	public FunctionCallBackUserData FunctionUserData;

	bool playing = true;

	void Update()
	{
		if (!playing) return;
		if (CountLoopRemain > 0)
		{
			CountLoopRemain--;
			return;
		}
		playing = false;
		// A play-end callback that answers false has the animation object removed.
		if (FunctionPlayEnd != null && !FunctionPlayEnd(gameObject))
		{
			Destroy(gameObject);
		}
	}
}
