/*
 * A serializable asset holding per-animation play information and per-node animation data;
 * DataGetNode scans the node list linearly and returns the first entry whose ID matches, or null
 * when the list is missing or nothing matches.
 */
using UnityEngine;


[System.Serializable]
public class Script_SpriteStudio_AnimationReferenced : ScriptableObject
{
	//Public  : アニメーション起こし毎 情報
	public Library_SpriteStudio.AnimationInformationPlay[] ListInformationAnimation;
	public Library_SpriteStudio.AnimationData[] ListNodeAnimationData;

	public Library_SpriteStudio.AnimationData DataGetNode(int NodeID)
	{
		if (this.ListNodeAnimationData == null)
		{
			return(null);
		}
		for (int j=0; j<this.ListNodeAnimationData.Length; j++)
		{
			if ((this.ListNodeAnimationData != null) && (NodeID == this.ListNodeAnimationData[j].ID))
			{
				return(this.ListNodeAnimationData[j]);	
			}
		}
		return(null);
	}
}
