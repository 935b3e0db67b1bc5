/*
 * Maintains a damage-reduction zone for one alliance around center, using a mode counter that
 * Update advances step by step. Mode 0 spawns a sub-model at height 4.5. Mode 1 waits for launch,
 * then recolours the model. Mode 2 moves the model toward center until it is within 0.1, explodes
 * it, then creates the shield effect and activates. setActive adds or removes the barrier in a
 * static list, which getDamageCutPercent reads for any position. erasure removes the model and
 * deactivates; Update then lets the shield effect run down and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Barrier : MonoBehaviour {
	public float duration;
	public int aliance = 0;
	public float range = 0;
	public float damageCutPercent = 0;

	public Vector3 center = Vector3.zero;
	public bool active = false;
	public bool didLaunch = false;
	public bool didErasure = false;

	public int mode = 0;

	public GameObject modelGameObject;
	public GameObject effectGameObject;
	public Material material;
	public float scrollV = 1.0f;

	public float activeTimeCount = 0;

	/// <summary>
	/// Shared by all barriers; setActive is the only place that adds or removes entries.
	/// </summary>
	static List<Barrier> activeBarriers = new List<Barrier>();

	/// <summary>
	/// Returns the largest damageCutPercent among active barriers of the given alliance whose
	/// center is within range on the ground plane, or 0 if none cover the position. Cuts do not add
	/// up: barriers of 0.2 and 0.5 covering the same spot give 0.5.
	/// </summary>
	public static float getDamageCutPercent(int aliance, Vector3 position)
	{
		float ret = 0;

		foreach (Barrier b in activeBarriers) {
			if (b.aliance != aliance) continue;
			Vector3 v = b.center - position;
			// Height is ignored, so only horizontal distance counts against range.
			v.y = 0;
			if (v.magnitude <= b.range)
				if (ret < b.damageCutPercent)
					if (ret < b.damageCutPercent)
						ret = b.damageCutPercent;
		}

		return ret;
	}

	void Awake()
	{
	}

	void OnDestroy()
	{
		// Deactivating here removes a destroyed barrier from the static list, so it no longer
		// reduces damage.
		setActive(false);

		if (effectGameObject != null) {
			Destroy(effectGameObject);
			effectGameObject = null;
		}
	}

	private void Update()
	{
		if (active) {
			activeTimeCount += Time.deltaTime;
		}

		switch (mode) {
		case 0:
			{
				string fileName = "Prefabs/structures/models/";

				// Selects mode 0 (the plain model) only in a replay that is not a titan assault;
				// every other case loads the enemy model.
				int barrierMode = SceneSystem.isReplay && !SceneSystem.isTitanAssault ? 0 : 1;
				if (0 == barrierMode) fileName += "Obj_StrBarrierWeaponSub";
				else fileName += "Obj_StrBarrierWeaponSub_Enemy";

				UnityEngine.Object assetData = SceneSystem.ASSET.preLoadAsset(fileName, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

				modelGameObject = (GameObject)Instantiate(assetData);
				modelGameObject.transform.parent = transform;

				Vector3 pos = transform.position;
				// The model keeps this object's horizontal position but sits at a fixed height of
				// 4.5.
				pos.y = 4.5f;
				modelGameObject.transform.position = pos;

				StructureMeshControl struturerMeshControl = modelGameObject.AddComponent<StructureMeshControl>();
				struturerMeshControl.type = StructureMeshControl.StructureType.MILITARY_BARRIER_TOWER_SUB;
				struturerMeshControl.SetLevel(1, 0, null, 0.0f);

				mode += 1;
			}
			break;

		case 1:
			{
				// Stays in mode 1 until launch sets didLaunch.
				if (!didLaunch) break;
				StructureMeshControl smc = modelGameObject != null ? modelGameObject.GetComponent<StructureMeshControl>() : null;
				if (smc != null) {
					// Sets a white offset colour and then the default one, passing 0 and then 0.5
					// as the second argument.
					smc.setOffsetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.0f);
					smc.setOffsetColor(StructureMeshControl.defaultOffsetColor, 0.5f);
				}

				mode += 1;
			}
			break;

		case 2:
			{
				if (modelGameObject != null) {
					Vector3 center = this.center;
					center.y = modelGameObject.transform.position.y;

					// Speed is distance plus 4 units per second, so the model slows as it closes
					// in. At 20 units away it moves at 24 units per second, and MoveTowards never
					// overshoots center.
					float speed = Vector3.Distance(modelGameObject.transform.position, center) * 1.0f + 4.0f;
					modelGameObject.transform.position = Vector3.MoveTowards(modelGameObject.transform.position, center, speed * Time.deltaTime);

					// The break keeps mode 2 running until the model is within 0.1 of center; only
					// then is it exploded.
					if (0.1f <= Vector3.Distance(modelGameObject.transform.position, center)) break;

					selfDestructModel();
				}

				// If erasure happened while the model was in flight, no shield is created, but the
				// mode still advances.
				if (!didErasure) {
					UnityEngine.Object assetData = SceneSystem.ASSET.preLoadAsset("Prefabs/effects/Battle/Eff_StrShieldWeapon_Barrier", typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES);

					effectGameObject = (GameObject)Instantiate(assetData);
					effectGameObject.transform.parent = SceneSystem.getEffectContainer().transform;
					effectGameObject.transform.position = this.center;
					material = effectGameObject.transform.FindChild("Eff_StrShieldWeapon_Barrier").GetComponent<Renderer>().material;
					// The scroll value starts at 0, so on the first frame it drops below zero and
					// wraps to just under 1.
					scrollV = 0f;

					setActive(true);
				}

				mode += 1;
			}
			break;

		default:
			// After erasure, the particles are told to stop on every frame until the effect is
			// gone.
			if (didErasure) {
				if (effectGameObject != null) effectGameObject.GetComponent<EffectControllable>().stopParticles();
			}
			break;
		}

		if (effectGameObject != null) {
			// Drops 0.25 per second, so while active it wraps every 4 seconds. After erasure, the
			// next drop below zero destroys the effect instead of wrapping.
			scrollV -= 0.25f * Time.deltaTime;
			if (scrollV < 0f) {
				if (didErasure) {
					scrollV = 0f;
					Destroy(effectGameObject);
					effectGameObject = null;
					material = null;
				}
				else scrollV += 1.0f;
			}
			if (material != null) material.SetFloat("_y", scrollV);
		}
	}

	private void setTargetsOffsetColor(Color color)
	{
		// Iterates over a copy of the status collection.
		List<Status> list = new List<Status>(Status.getAllStatusObject());
		foreach (Status s in list) {
			int idType = (int)s.idType;
			// Only living, same-alliance units that are not drones, capitals or mines, and that
			// are within range of center, get recoloured.
			if (s.alliance != aliance || idType == Status.ID_TYPE_DRONE || idType == Status.ID_TYPE_CAPITAL || idType == Status.ID_TYPE_MINE) continue;
			HealthSystem hp = s.GetComponent<HealthSystem>();
			if (hp == null) continue;
			if (hp.health <= 0) continue;
			Vector3 v = center - s.transform.position;
			v.y = 0;
			if (v.magnitude > range) continue;
			StructureMeshControl smc = s.GetComponent<StructureMeshControl>();
			if (smc != null) {
				smc.setOffsetColor(color, 1.0f);
			}
		}
	}

	private void setActive(bool flag)
	{
		// Repeated calls with the same flag do nothing, so the static list never holds this
		// barrier twice.
		if (active != flag) {
			if (flag) {
				activeBarriers.Add(this);
				// Covered units are tinted light blue while the barrier is active and returned to
				// the default colour when it deactivates.
				setTargetsOffsetColor(new Color(0.5f, 0.7f, 1f));
			}
			else {
				setTargetsOffsetColor(StructureMeshControl.defaultOffsetColor);
				activeBarriers.Remove(this);
			}
			active = flag;
		}
	}

	private void selfDestructModel()
	{
		// generate explosion effect
		string effectName = "Eff_Battle_Explosion_Small";
		string filePath = "Prefabs/effects/Battle/";
		// The explosion is placed at the model's current position and removed after 4 seconds.
		GameObject effect = SceneSystem.ASSET.Instantiate(filePath + effectName);
		effect.name = effectName;
		effect.transform.parent = SceneSystem.getEffectContainer().transform;
		effect.transform.position = modelGameObject.transform.position;
		effect.transform.localRotation = Quaternion.identity;
		effect.transform.localScale = Vector3.one;
		SceneSystem.ASSET.Destroy(effect, 4.0f);
		
		// play SE
		SoundSystem.playSE(31);

		// erasure
		Destroy(modelGameObject);
		modelGameObject = null;
	}

	public void launch(Vector3 position)
	{
		// Launch is ignored after erasure, so an erased barrier cannot restart its flight.
		if (didErasure) return;

		center = position;
		// center is flattened to the ground; Update later lifts the model's target point back to
		// the model's own height.
		center.y = 0f;
		didLaunch = true;
	}

	public void erasure()
	{
		// The model is only exploded while this object is active in the hierarchy; the flags below
		// are set in every case.
		if (gameObject.activeInHierarchy) {
			if (modelGameObject != null) {
				selfDestructModel();
			}
			else {
				Destroy(modelGameObject);
				modelGameObject = null;
			}
		}

		didErasure = true;
		setActive(false);
	}
}
