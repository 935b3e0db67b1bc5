/*
 * Drives a continuous beam weapon whose damage rises the longer it stays on a target. Start sets
 * the three damage levels from the Status attacks, adding the element-board bonus for drones,
 * capitals or turrets. While the Weapon has a target, Update steps damageIndex up at 2.5 and 5
 * seconds of focus, with a level-up effect and sound on each change. It also keeps the beam and
 * hit effects stretched from the muzzle to the target. startFire and stopFire reset the focus and
 * tear the effects down through nullifyEffects, and getFireDamage returns the damage for the
 * current level.
 */
using UnityEngine;

public class BeamTurret : MonoBehaviour {
	public Weapon weapon;

	/// <summary>
	/// Placeholders; Start overwrites all three entries.
	/// </summary>
	private float[] damage = new float[]{1.0f, 2.0f, 4.0f};
	
	private float focusedDamageTime = 0f;
	private int damageIndex = 0;
	private GameObject beamEffect = null;
	private GameObject hitEffect = null;
	private AudioSource seAudioSource = null;
	
	private void Start()
	{
		Status s = gameObject.GetComponent<Status>();
		float bonusPower = 0;
		ElementBoard board = BattleSystem.instance.getElementBoard((int)s.alliance, s.isAliment);
		if (s.idType == Status.ID_TYPE_DRONE) {
			bonusPower = board.getElementPower(ElementType.DroneAttackUp);
		}
		else if (s.idType == Status.ID_TYPE_CAPITAL) {
			bonusPower = board.getElementPower(ElementType.CapitalShipAttackUp);
		}
		else if (s.idType == Status.ID_TYPE_TURRET) {
			bonusPower = board.getElementPower(ElementType.TrurretAttackUp);
		}
		// Each level adds the bonus as a fraction of its base. Attack 10 with a bonus of 0.2 gives
		// 12.
		damage[0] = (float)s.attack1 + (float)s.attack1 * bonusPower;
		damage[1] = (float)s.attack2 + (float)s.attack2 * bonusPower;
		damage[2] = (float)s.attack3 + (float)s.attack3 * bonusPower;

		weapon = gameObject.GetComponent<Weapon>();
	}
	
	private void OnDestroy()
	{
		nullifyEffects();
	}

	private void Update()
	{
		// Focus time does not advance while there is no target.
		if (weapon == null || weapon.target == null) {
			return;
		}

		// set damage
		focusedDamageTime += Time.deltaTime;
		int previousDamageIndex = damageIndex;
		if (focusedDamageTime >= 5f) { // Dmg3
			damageIndex = 2;
		}
		else if (focusedDamageTime >= 2.5f) { // Dmg2
			damageIndex = 1;
		}
		else { // Dmg1
			damageIndex = 0;
		}
		// Because focus time only grows until a reset, each change here is a step up.
		if (damageIndex != previousDamageIndex) {
			string filePath = "Prefabs/effects/weapon/";
			string effectName = "GameObject (Turret5Levelup)";

			GameObject effect = SceneSystem.ASSET.Instantiate(filePath + effectName);
			effect.name = effectName;
			Transform muzzle = weapon.getMuzzleTransform(0);
			effect.transform.parent = SceneSystem.getEffectContainer().transform;
			effect.transform.position = muzzle.position;

			SoundSystem.playSE(58);
		}

		Transform muzzleTransform = weapon.getMuzzleTransform(0);
		Vector3 start = muzzleTransform.position;

		StructureMeshControl smc = weapon.target.GetComponent<StructureMeshControl>();
		// Aims at the model centre when the target has a StructureMeshControl; otherwise at its
		// transform position.
		Vector3 end = (smc != null) ? smc.getModelCenter() : weapon.target.transform.position;

		Vector3 direction = Vector3.Normalize(end - start);

		// beam effect
		if (beamEffect == null) {
			string filePath = "Prefabs/effects/weapon/";
			string effectName = "GameObject (Turret5Beam)";
			beamEffect = (GameObject)Instantiate(SceneSystem.ASSET.preLoadAsset(filePath + effectName, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES));
			beamEffect.name = effectName;
			beamEffect.transform.parent = SceneSystem.getEffectContainer().transform;

			// The looping sound starts together with a new beam; nullifyEffects stops it.
			if (seAudioSource == null) {
				seAudioSource = SceneSystem.WORLD.GetComponent<SoundSystem>().playLoopClip(59);
			}
		}

		beamEffect.transform.position = start;
		beamEffect.transform.forward = direction;

		MeshEditable me = beamEffect.GetComponent<MeshEditable>();
		if (me != null) {
			float length = Vector3.Distance(start, weapon.target.transform.position);
			// Beam width is 0.5, 0.75 or 1.0 for levels 0 to 2. The UV scale is length divided by
			// width, so a 12-unit beam at level 0 gets 24.
			float scaleX = Mathf.Lerp(0.5f, 1.0f, damageIndex / 2.0f);
			me.scale.x = scaleX;
			me.scale.z = length;
			me.uvScale.x = length / scaleX;
		}

		// hit effect
		if (hitEffect == null) {
			string filePath = "Prefabs/effects/weapon/";
			string effectName = "GameObject (Turret5Hit)";

			hitEffect = SceneSystem.ASSET.Instantiate(filePath + effectName);
			hitEffect.name = effectName;
			hitEffect.transform.parent = SceneSystem.getEffectContainer().transform;
		}
		hitEffect.transform.position = end;

		ParticleSystem[] particles = hitEffect.GetComponentsInChildren<ParticleSystem>();
		if (particles.Length > 0) {
			// Hit particle size is 1.5, 1.75 or 2.0 for levels 0 to 2.
			particles[0].startSize = Mathf.Lerp(1.5f, 2.0f, damageIndex / 2.0f);
		}
	}

	private void nullifyEffects()
	{
		// Stops the loop clip and clears the reference, so a later beam starts a new loop.
		if (seAudioSource != null) {
			SceneSystem.WORLD.GetComponent<SoundSystem>().stopLoopClip(seAudioSource);
			seAudioSource = null;
		}
		
		if (beamEffect != null) {
			SceneSystem.ASSET.Destroy(beamEffect, 0.0f);
			beamEffect = null;
		}

		if (hitEffect != null) {
			SceneSystem.ASSET.Destroy(hitEffect, 0.0f);
			hitEffect = null;
		}
	}

	public void startFire()
	{
		StructureMeshControl smc = GetComponent<StructureMeshControl>();
		// Requires a StructureMeshControl on this object to play the firing animation.
		smc.playAnimation();

		focusedDamageTime = 0f;
		damageIndex = 0;
		// Clearing the effects makes the next Update rebuild the beam and restart the loop sound.
		nullifyEffects();
	}

	public void stopFire()
	{
		focusedDamageTime = 0f;
		damageIndex = 0;
		nullifyEffects();
	}

	public float getFireDamage()
	{
		return damage[damageIndex];
	}
}
