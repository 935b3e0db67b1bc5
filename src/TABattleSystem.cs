/*
 * Keeps a battle scene's point total, seeded in Awake from shared scene data and raised through
 * the static addPoint.
 */
using UnityEngine;

public class TABattleSystem : MonoBehaviour
{
	public static TABattleSystem instance = null;
	public int currentPoint;
	
	void Awake()
	{
		instance = this;
		instance.currentPoint = SceneSystem.DATA.titanAssaultSystem.currentAreaCurrentPoint;
	}

	void OnDestroy()
	{
		// Clears only its own registration, so destroying an older object leaves a newer instance
		// registered.
		if (instance == this)
			instance = null;
	}
	
	public static void addPoint(int value)
	{
		// Needs a live instance: between OnDestroy and the next Awake, instance is null.
		instance.currentPoint += value;
	}
}
