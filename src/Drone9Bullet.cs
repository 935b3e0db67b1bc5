/*
 * Flies a missile towards targetLocation, following the target when homing is on. Both its speed
 * and its turn rate grow with elapsed time. Each frame it projects the target onto its flattened
 * forward line. When that point lies within this frame's step and within 0.1 of the target, the
 * missile snaps there and explodes. It then deals direct damage to the target if within one unit
 * on the XZ plane, and splash damage to non-allied, non-mine objects in splashRange. Finally it
 * stops its particles and is destroyed a second later. initalaize resets all fields for reuse and
 * sets velocity0 to 0.
 */
using UnityEngine;

public class Drone9Bullet : MonoBehaviour {
	
	public GameObject target;
	
	public Vector3 targetLocation = Vector3.zero;
	public float attack;
	public int alliance;
	public float speed = 6.0f;
	
	private float velocity0 = 0.1f;	// 초기속도
	private float acceleration = 15.0f;	// 가속도 (시간을 받아서 처리..)
	private float timeCount;
	
	public float splashRange;
	public float splashDamage;
	
	public bool homing = false;
	
	/// <summary>
	/// Once set, Update does nothing more while the object waits to be destroyed.
	/// </summary>
	private bool didHit = false;
	
	private float rotationAcceleration = 360.0f;
	
	/// <summary>
	/// Resets every field to its default, so a reused bullet must have its target, attack and
	/// ranges set again after this call.
	/// </summary>
	public void initalaize()
	{
		targetLocation = Vector3.zero;
		target = null;
		attack = 0.0f;
		alliance = Status.TYPE_PLAYER;
		splashDamage = 0.0f;
		splashRange = 0.0f;
		speed = 6.0f;
		homing = false;

		velocity0	= 0;
		acceleration = 15.0f;
		timeCount = 0.0f;
		didHit = false;

		rotationAcceleration = 360.0f;
	}
	
	void Update()
	{
		if( didHit == true ){
			return;
		}
		
		timeCount += Time.deltaTime;
		
		// Speed is v0 + a·t, capped at 10. With a of 15 and v0 of 0.1, the cap is reached after
		// about 0.66 seconds.
		float finalVelocity = (velocity0 + (acceleration * timeCount));
		
        if( 10.0f < finalVelocity )
        {
            finalVelocity = 10.0f;
        }

        if( homing && this.target != null ){
            targetLocation = target.transform.position;
        }
        
        Quaternion destinationRotation = Quaternion.LookRotation(targetLocation - this.transform.position);
        // Turn limit in degrees per second is 360·(0.25 + t): 90 at launch and 450 after one
        // second, so the turn tightens as the missile flies.
        float currentRotationAcceleration = rotationAcceleration * (0.25f + timeCount);
        
		this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, destinationRotation, currentRotationAcceleration * Time.deltaTime);
		
		Vector3 position = this.transform.position;
		float deltaMoveDistance = finalVelocity * Time.deltaTime;
		
		this.transform.position = position + (this.transform.forward * deltaMoveDistance);

		// The hit test uses the position from before this frame's move.
		Vector3 origin = position;
		Vector3 originForward = this.transform.forward;
		Vector3 dest = targetLocation;
			
		// Heights are dropped so the hit test works on the XZ plane.
		origin.y = 0.0f;
		originForward.y = 0.0f;
			
		originForward = Vector3.Normalize(originForward);
			
		dest.y = 0.0f;
		
		// 앞쪽이 아니면 리턴한다.
		if( Vector3.Dot( originForward, Vector3.Normalize(dest - origin) ) < 0 )
		{
			// A target behind the flattened forward direction cannot be hit this frame.
			return ;
		}

		float origin_dot_origin = Vector3.Dot(originForward, originForward);
		// Projects dest onto the forward line. For example, origin (0,0,0), forward (0,0,1) and
		// dest (0.05,0,3) give the point (0,0,3), which is 0.05 from dest; it counts as a hit once
		// the frame's step is at least 3.
		float originForward_dot_dest = Vector3.Dot(originForward, dest) - Vector3.Dot(originForward, origin);
		
		Vector3 tempCastPosition1 = origin + (originForward * (originForward_dot_dest/origin_dot_origin));

		// 이동하기 전에 충돌하면 
		if( (deltaMoveDistance < Vector3.Distance(tempCastPosition1, origin)) ){
			return;
		}
		
		// 캐스팅 위치가 타겟을 지나쳐버렸으면 
		if( 0.1f < Vector3.Distance(tempCastPosition1, dest) ){
			return;
		}
		
		// Keeps the missile's own height when it snaps to the hit point.
		tempCastPosition1.y = position.y;
		
		this.transform.position = tempCastPosition1;

		didHit = true;

		playExplosionEffect();
		causeDamage();
		causeSplashDamage();
		
		this.GetComponent<EffectControllable>().stopParticles();
		
		SceneSystem.ASSET.Destroy(this.gameObject, 1.0f);
	}
	
	private void causeDamage()
	{
		if( target == null )
		{
			return;
		}
		
		// Direct damage uses local positions on the XZ plane and needs a distance below one unit.
		float deltaX = this.transform.localPosition.x - target.transform.localPosition.x;
		float deltaZ = this.transform.localPosition.z - target.transform.localPosition.z;
		
		float distance = Mathf.Sqrt( deltaX*deltaX + deltaZ*deltaZ );
		
		if( distance < 1.0f ){
			HealthSystem health = target.GetComponent<HealthSystem>();
			
			if( health != null ){
				health.takeDamage( attack );
			}
		}
	}
	
	private void causeSplashDamage()
	{
		Collider[] cs = Physics.OverlapSphere(this.transform.position, splashRange);
		
		for(int i = 0; i < cs.Length; i++)
		{
			GameObject go = cs[i].gameObject;
			
			Status status = go.GetComponent<Status>();
			
			if( status == null ) {
				continue;
			}
			
			// Skips objects of the same alliance and mines. The main target can also take splash
			// damage on top of the direct hit.
			if( status.alliance == alliance ) {
				continue;
			}
			
			if( status.idType == Status.ID_TYPE_MINE ) {
				continue;
			}
			
			HealthSystem health = go.GetComponent<HealthSystem>();
			
			if( health == null ) {
				continue;
			}

			health.takeDamage(splashDamage);
		}
	}
	
	private void playExplosionEffect()
	{
		GameObject containerGameObject = SceneSystem.getEffectContainer();

		string effectPath = "Prefabs/effects/Battle/";
		string effectName = "Eff_Battle_Missile_Explosion_01";
		
		// The explosion is parented to the shared effect container and destroyed after one second.
		GameObject effect = SceneSystem.ASSET.Instantiate( effectPath + effectName );
		
        effect.name = "GameObject (splashEffect)";
		effect.transform.SetParent( containerGameObject.transform, false );
		effect.transform.position = this.transform.position;
		effect.transform.rotation = Quaternion.identity;
		effect.transform.localScale = Vector3.one;
		SceneSystem.ASSET.Destroy(effect, 1.0f);
	}
}
