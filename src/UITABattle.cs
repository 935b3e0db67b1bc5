using UnityEngine;

/// <summary>
/// The titan assault battle's interface (its TA point counter among them); the panel's prefab
/// carries it.
/// </summary>
public class UITABattle : MonoBehaviour
{
	public static UITABattle instance;

	void Awake()
	{
		instance = this;
	}

	public static UITABattle create()
	{
		return SceneSystem.WORLD.GetComponent<SceneSystem>().instanceUI("ui/TitanAssault/Panel (TABattle)").GetComponent<UITABattle>();
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}
}
