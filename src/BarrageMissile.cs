/*
 * Flies a missile in two phases: first a Movable component steers it toward the point held in
 * initialDirection, then the missile homes on targetLocation by itself. Start adds the Movable and
 * subscribes adjustCourse to its waypoint event. When that event fires, adjustCourse removes the
 * Movable and switches to the attack phase. From then on, Update turns and moves the missile each
 * frame. Within 4 units of the target it damages enemies in splashRange, shakes the camera, spawns
 * hit effects and destroys itself.
 */
using UnityEngine;

public class BarrageMissile : MonoBehaviour
{
	public Movable movable;
	
	// constant.
	public const float SPEED = 40f;
	
	// phase is 0 Or 1.
	public const int PHASE_INITIAL = 0;
	public const int PHASE_ATTACK = 1;
	public int phase = 0;

	public float splashDamage = 0;
	public float splashRange = 0;
	public Vector3 targetLocation = Vector3.zero;
	public Vector3 initialDirection = Vector3.zero;
	/// <summary>
	/// Used as the Slerp factor in the attack phase only; the Movable gets its own fixed turn rate
	/// of 0.3 in Start.
	/// </summary>
	public float rateOfTurn = 4.0f;

	private void Start()
	{
		movable = gameObject.AddComponent<Movable>();
		movable.waypoint = initialDirection;
		movable.WAYPOINT_REACHED_EVENT += adjustCourse;
		movable.speed = SPEED;
		movable.rateOfTurn = 0.3f;

		gameObject.AddComponent<BoxCollider>();
	}
	
	private void Update()
	{
		if (phase == PHASE_ATTACK) {
			// Grows by 0.25 every frame, so turning tightens the longer the missile flies. At 60
			// fps, after one second this is 19 and the Slerp factor is about 0.32 per frame.
			rateOfTurn += 0.25f;
			
			// rotate.
			Vector3 direction = targetLocation - this.transform.localPosition;
			Quaternion lookRotation = Quaternion.LookRotation(direction);
			// Slerp clamps its factor to 1, so once rateOfTurn * deltaTime reaches 1 the missile
			// points straight at the target every frame.
			this.transform.rotation = Quaternion.Slerp(this.transform.rotation, lookRotation, rateOfTurn * Time.deltaTime);
			
			// move.
			this.transform.Translate(new Vector3(0f, 0f, SPEED * Time.deltaTime));
			
			// check collision.
			float distance = Vector3.Distance(this.transform.localPosition, targetLocation);
			// The distance is measured between local positions, but the splash sphere below is
			// centred on the world position.
			if (distance < 4.0f) {
				Collider[] colliders = Physics.OverlapSphere(transform.position, splashRange);
				// Only colliders whose object has a Status with enemy alliance are hit; a
				// HealthSystem is optional, and those without one only trigger the camera shake.
				for (int i = 0; i < colliders.Length; i++)
					if (colliders[i].GetComponent<Status>() != null && colliders[i].GetComponent<Collider>() != null)
						if (colliders[i].GetComponent<Collider>().gameObject.GetComponent<Status>().alliance == Status.TYPE_ENEMY) {
							HealthSystem hp = colliders[i].GetComponent<Collider>().gameObject.GetComponent<HealthSystem>();
							if (hp != null) {
								hp.takeDamage(splashDamage, false);
							}
							
							// A Shakable is added only if the camera has none, so several hits in
							// one blast do not stack shakes.
							if ((Camera.main.gameObject.GetComponent<Shakable>() == null)) {
								Shakable shaker = Camera.main.gameObject.AddComponent<Shakable>();
								shaker.strength = 0.5f;
							}
						}
				
				playDamageSnd();
				
				playHitEffect();
				
				// Destroy.
				GameObject.Destroy(gameObject);
			}
		}
	}
	
	private void OnDestroy()
	{
		movable.WAYPOINT_REACHED_EVENT -= adjustCourse;
	}

	private void adjustCourse()
	{
		if (phase == PHASE_INITIAL) {
			// Removing the Movable hands movement over to Update; the phase check means a later
			// waypoint event cannot repeat this.
			Destroy(gameObject.GetComponent<Movable>());
			
			phase = PHASE_ATTACK;
		}
	}
	
	private void playDamageSnd(){
	}

	private void playHitEffect()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/effects/ParticleSystem (hit2)"));
		go.transform.parent = SceneSystem.WORLD.transform;
		go.transform.localPosition = gameObject.transform.localPosition;
		go.transform.localScale = Vector3.one;
		go.name = "GameObject (hitEffect)";
		// Each spawned effect is parented to the world at the missile's local position and removed
		// after one second.
		Destroy(go, 1.0f);
		
		go = (GameObject)Instantiate(Resources.Load("Prefabs/effects/ParticleSystem (barrageExplosion)"));
		go.transform.parent = SceneSystem.WORLD.transform;
		go.transform.localPosition = gameObject.transform.localPosition;
		go.transform.localScale = Vector3.one;
		go.name = "GameObject (barrageExplosion)";
		Destroy(go, 1.0f);
	}
}
