/*
 * Keeps a warp-point effect on a horizontal circle around the world origin, in the direction of
 * this stage's horizontal position. The effect is created in Start and destroyed with the
 * component.
 */
using UnityEngine;

/// <summary>
/// 母艦が母方座標から離れるワープポイント
/// </summary>
[RequireComponent(typeof(Stage))]
[DisallowMultipleComponent]
public class AlimentWarpPointDisplayable : MonoBehaviour
{
	GameObject effect;

	#region MonoBehaviour event

	void Start()
	{
		var path = "Prefabs/effects/Battle/";
		var name = "Eff_Battle_Warp Point";
		effect = Instantiate(Resources.Load(path + name)) as GameObject;
		effect.transform.parent = SceneSystem.getEffectContainer().transform;
		effect.transform.position = transform.position;
		effect.transform.localScale = Vector3.one;
	}

	void OnDestroy()
	{
		if (effect != null) {
			Destroy(effect);
			effect = null;
		}
	}

	void Update()
	{
		var vec = Vector3.back;
		// Near the origin there is no usable direction, so Vector3.back is used.
		if (0.1f < transform.position.magnitude) {
			vec = Vector3.Normalize(new Vector3(transform.position.x, 0, transform.position.z));
		}
		// For example, if getBaseAreaSize(0) returns 100, the radius is 60.
		var r = SceneSystem.DATA.getBaseAreaSize(0) / 2 + 10;
		effect.transform.position = vec * r;
	}

	#endregion
}
