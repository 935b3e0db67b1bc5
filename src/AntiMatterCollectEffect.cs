/*
 * Plays a two-stage anti-matter pickup effect at a given point. startEffect stores the point and
 * starts a coroutine. The coroutine spawns a pickup effect and, four seconds later, spawns a
 * second effect that flies toward the first Status with id 16. On arrival that effect is swapped
 * for a hit effect, and three seconds after that the component destroys itself. OnDestroy then
 * removes whatever effect objects remain.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// アンチマターをドックに運ぶ演出
/// </summary>
public class AntiMatterCollectEffect: MonoBehaviour
{
	GameObject			effect1_;
	GameObject			effect2_;
	Vector3 poisiton_ = Vector3.zero;
	/// <summary>
	/// Velocity of the flying effect. It is public and keeps growing through the flight, because
	/// nothing damps it.
	/// </summary>
	public Vector3 v = Vector3.zero;

	#region MonoBehaviour event

	/// <summary>
	/// 破棄
	/// </summary>
	void OnDestroy()
	{
		if(effect1_ != null) {
			Destroy(effect1_);
			effect1_ = null;
		}
		if(effect2_ != null) {
			Destroy(effect2_);
			effect2_ = null;
		}
	}

	/// <summary>
	/// エフェクトシーケンス
	/// </summary>
	/// <returns></returns>
	IEnumerator effectSeq()
	{
		{
			var path = "Prefabs/effects/Home/Eff_Home_AntiMatter_Get";
			yield return StartCoroutine(SceneSystem.ASSET.preLoadAssetAsync(path, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
			var prefab = SceneSystem.ASSET.getLoadedAsset<GameObject>(path);
			effect1_ = Instantiate(prefab) as GameObject;
		}
		effect1_.transform.parent		= SceneSystem.WORLD.transform;
		effect1_.transform.position	= poisiton_;
		yield return new WaitForSeconds(4f);
		{
			var path = "Prefabs/effects/Home/Eff_Home_AntiMatter";
			var prefab = SceneSystem.ASSET.preLoadAsset<GameObject>(path, AssetSystem.LoadAssetMode.RESOURCES);
			effect2_ = Instantiate(prefab) as GameObject;
		}
		effect2_.transform.parent		= SceneSystem.WORLD.transform;
		effect2_.transform.position	= poisiton_ + Vector3.up * 5f;
		while(true) {
			GameObject target = null;
			// The search is repeated every frame, so the target can change. If no id 16 object
			// exists, the loop ends without a hit effect.
			foreach(var status in Status.getAllStatusObject()) {
				if(status.id != 16) {
					continue;
				}
				target = status.gameObject;
				break;
			}
			if(target == null) {
				break;				
			}
			var targetPosition	= target.transform.position + Vector3.up * 1.2f;
			var diff			= (targetPosition - effect2_.transform.position);
			// The effect accelerates toward the target at 20 units per second squared. The old
			// velocity is kept, so the path curves in and can overshoot.
			v += diff.normalized * 20f * Time.deltaTime;
			
			var deltapos = v * Time.deltaTime;
			// Arrival needs two things: the effect must be heading almost straight at the target
			// (cosine above 0.9, about 26 degrees), and this frame's step must reach it. For
			// example, at speed 10 with a deltaTime of 0.02, the step is 0.2, so it hits once
			// within 0.2 units.
			if(Vector3.Dot(diff.normalized, v.normalized) > 0.9f && diff.magnitude <= deltapos.magnitude) {
				Destroy(effect2_); effect2_ = null;
				var path = "Prefabs/effects/Home/Eff_Home_AntiMatter_Hit";
				var prefab = SceneSystem.ASSET.preLoadAsset<GameObject>(path, AssetSystem.LoadAssetMode.RESOURCES);
				effect2_ = Instantiate(prefab) as GameObject;
				effect2_.transform.parent = SceneSystem.WORLD.transform;
				effect2_.transform.position = targetPosition;
				break;
			}
			effect2_.transform.position += deltapos;
			yield return null;
		}
		yield return new WaitForSeconds(3f);
		// Destroying the component fires OnDestroy, which removes both effect objects.
		Destroy(this);
	}

	#endregion

	#region api

	/// <summary>
	/// エフェクト開始
	/// </summary>
	/// <param name="position"></param>
	public void startEffect(Vector3 position)
	{
		// This must be set before the coroutine starts, because the first effect is placed from
		// it.
		poisiton_ = position;
		StartCoroutine(effectSeq());
	}

	#endregion
}
