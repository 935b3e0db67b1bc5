/*
 * Moves a projectile toward a target object or a fixed location and applies damage, stun and
 * splash. Callers fill the public fields after adding or reusing the component, and the next
 * Update runs setup, flagged by dirty, to aim, record the start point and precompute hitTime.
 * Targeted missiles hit once the elapsed time reaches hitTime; nonTargeting missiles hit the first
 * enemy inside radius or end after travelling range. Hit and over-range endings set didEnd and
 * schedule destruction of the GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class Missile : MonoBehaviour {
	public GameObject target;
	public float damage;
	public float stun;
	public float splashDamage;
	public float splashRange;
	public float range;
	public int alliance;
	public bool nonTargeting;

	public Vector3 targetLocation = Vector3.zero;

	public	int hitSnd = -1;
	public	float speed = 1.0f;

	public string hitEffect;

	/// <summary>
	/// Solves a*x^2 + b*x + c = 0: two real roots go to x0 (minus square root) and x1 (plus square
	/// root), one root goes to both, and no real roots leaves both at 0.
	/// </summary>
	class QuadraticEquation {
		public float a;
		public float b;
		public float c;
		public float d;		// Formula for ax^2 + bx + c = 0 is. b^2 - 4*a*c.
		public float x0;
		public float x1;

		public void calculateX()
		{
			d = b * b - 4.0f * a * c;
			if (0 < d) {
				float rd = Mathf.Sqrt (d);
				x0 = (-b - rd) / (2.0f * a);
				x1 = (-b + rd) / (2.0f * a);
			} else if (d == 0.0f) {
				x0 = -b / (2.0f * a);
				x1 = -b / (2.0f * a);
			} else {
				x0 = 0.0f;
				x1 = 0.0f;
			}
		}
	}

	//----------------------------------------------------------------------
	// for randomHit
	public bool hitRandomPosition;

	public bool nonMoving;
	public List<int> doubleDamageIDs = new List<int>();
	public float radius = 2.0f;

	//----------------------------------------------------------------------

	public bool _slowStart;

	/// <summary>
	/// Setting true zeroes speed and sets acceleration to 2500, so it must happen before setup
	/// reads speed; Mine sets speed 0.1 and then slowStart, which leaves 0. Setting false restores
	/// neither value.
	/// </summary>
	public bool slowStart {
		get {
			return _slowStart;
		}
		set {
			_slowStart = value;
			if (value) {
				acceleration = 2500.0f;
				speed = 0.0f;
			}
		}
	}

	// local変数.
	private bool dirty = true;						// IMPORTANT. When this missile start working.

	private bool didEnd;
	private float timeCount;

	private Vector3 originLocalPosition = Vector3.zero;
	private Vector3 originTargetLocation = Vector3.zero;

	private float velocity0;
	private float acceleration;

	private float hitTime;

	public float destroyDelayTime;

	//----------------------------------------------------------------------

	public static GameObject getMissileContainer()
	{
		// Reuses the world's child container with this name, or creates one at the world's local
		// origin.
		string name = "GameObject (missileContainer)";
		Transform t = SceneSystem.WORLD.transform.FindChild(name);
		if (null != t) {
			return t.gameObject;
		}
		return new GameObject(name){ transform = { parent = SceneSystem.WORLD.transform, localPosition = Vector3.zero } };
	}

	//----------------------------------------------------------------------

	private static int compareByDistance(RaycastHit x, RaycastHit y)
	{
		// Orders hits nearest first: it returns 1 when x is farther, so sorting puts smaller
		// distances earlier.
		if(y.distance < x.distance) return 1;
		if(y.distance == x.distance) return 0;
		return -1;
	}

	//----------------------------------------------------------------------

	public void initalaize()
	{
		// Resets the configuration and motion fields to their defaults so a reused component
		// starts like a new one; hitRandomPosition and dirty are not changed here.
		target = null;
		targetLocation = Vector3.zero;
		damage = 0;
		stun = 0;
		splashDamage = 0.0f;
		splashRange = 0.0f;
		range = 0.0f;
		hitSnd = -1;
		
		alliance = Status.TYPE_PLAYER;

		nonTargeting = false;

		hitEffect = null;

		speed = 1.0f;
		nonMoving = false;
		doubleDamageIDs = new List<int>();
		_slowStart = false;
		destroyDelayTime = 0.0f;
		
		radius = 2.0f;

		// local変数.
		didEnd = false;
		timeCount = 0.0f;
		
		originLocalPosition = Vector3.zero;
		originTargetLocation = Vector3.zero;

		velocity0 = 0.0f;
		acceleration = 0.0f;

		hitTime = 0.0f;
	}

	//----------------------------------------------------------------------
	
	void OnEnable()
	{
		// Re-enabling the component forces setup on the next Update, after the caller has set the
		// fields.
		dirty = true;
	}
	//----------------------------------------------------------------------

	// 初期設定を行います。
	bool setup()
	{
		if (nonTargeting) {
			// ターゲッティング不要であれば、targetへの参照などを無視する.
			if(target != null){
				// 本来、Missile.target は nullableではないので、自分でNULLにしないといけない.
				// objectの破棄は行わず参照だけNULLにするため.
				Debug.Log ("ignored target");
				target = null;
			}
		}else if (target == null) {
			// ターゲッティングが必要な時は、targetがnullか確認する.
			SceneSystem.ASSET.Destroy(gameObject, 0.0f);
			// The object is scheduled for destruction, and Update returns without moving it.
			return false;
		}else{
			calculateRotationOnLaunch();
		}

		//ミサイルの向きを合せておく.
		if( target != null)
		{
			Vector3 targetPos = target.transform.position;
			// Aiming ignores height by using the missile's own y.
			targetPos.y = transform.position.y;
			transform.LookAt(targetPos);
			// targetLocation is stored in local coordinates, the same space as the
			// transform.localPosition used while travelling.
			targetLocation = target.transform.localPosition;
		}else{
			// Without a target, the stored local location is converted to world space for LookAt.
			transform.LookAt(SceneSystem.localToWorldPosition(targetLocation));
		}
		
		// local変数.
		originLocalPosition = transform.localPosition;
		originTargetLocation = targetLocation;

		// speed is treated as distance per 0.02 s step, so speed 1 gives 50 units per second.
		velocity0 = speed / 0.02f;

		if (nonTargeting) {
			// ターゲットを指定しない場合は、これ以上 情報収集する必要が無い.
		} else {
			// Distance is measured flat on XZ, ignoring the y difference.
			Vector3 dt = originTargetLocation - originLocalPosition;
			dt.y = 0;
			float d = dt.magnitude;
			if (0.0f < d) {
				// Solves 0.5*a*t^2 + v*t = d for the larger, positive root: a slow start with a
				// 2500, v 0 and d 50 gives t = 0.2 s.
				if (acceleration != 0.0f) {
					QuadraticEquation qequ = new QuadraticEquation ();
					qequ.a = 0.5f * acceleration;
					qequ.b = velocity0;
					qequ.c = -d;
					qequ.calculateX ();
					hitTime = Mathf.Max (qequ.x0, qequ.x1);
				} else if (0.0f < velocity0) {
					// At constant speed, d 100 at 50 per second gives hitTime 2 s. When d or
					// velocity0 is 0, hitTime keeps its current value, which is 0 on a fresh
					// component.
					hitTime = d / velocity0;
				}
			}
		}

		//再生し終わったら削除するルーチンを作成しておく.
		SceneSystem.ASSET.Destroy(gameObject, 10.0f);

		return true;
	}

	//----------------------------------------------------------------------

	void Update()
	{
		// 非アクティブ表示などの状態が変更されていても、次のフレームで初期化処理を行う.
		// ミサイルの再利用ときは、この分岐に入ってくる.
		// (ミサイルのオフセットや、移動スピードなどの設定が作成と同時に出来ないため).

		if(dirty){
			// IMPORTANT. 初期化まで、他の処理を実行させない.
			dirty = false;
			if(setup() == false){
				// IMPORTANT. 初期化でerrorの場合は処理を中断する.
				return;
			}
		}

		//既に当たり判定がくっついていれば、何もしない.
		if(didEnd){
			return;
		}

		// The elapsed time drives both the current speed and the hit check.
		timeCount += Time.deltaTime;


		//----
		if (nonMoving) {
			if (!didEnd) {
				// nonMoving missiles apply the hit on the first update after setup, without
				// travelling.
				simulateHit(target);
				didEnd = true;
			}
		} else {
			//ミサイルの移動の実行部分.

			//ターゲットの場所を検索し追従する.
			if (target != null) {
				// The target is re-read each frame, so the missile follows a moving target, while
				// hitTime stays the value computed from the launch distance.
				targetLocation = target.transform.localPosition;
			}
			
			//追尾する方向へ向く.
			Vector3 direction = targetLocation - transform.localPosition;
			direction.y = 0;
			Quaternion targetRotation = Quaternion.LookRotation (direction);
			// Turns toward the target by a factor of 5*deltaTime per frame instead of snapping, so
			// the path curves.
			transform.rotation = Quaternion.Slerp (transform.rotation, targetRotation, 5 * Time.deltaTime);

			// The current speed v0 + a*t is the same motion used to compute hitTime; this local
			// shadows the speed field, and Translate moves along the missile's own forward axis.
			float speed = this.velocity0 + this.acceleration * timeCount;
			//ミサイルをホーミング方向へ移動させる.
			transform.Translate(new Vector3(0, 0, speed * Time.deltaTime));

			//----------------------------------------------------------------------
			// 当たり判定.

			if (nonTargeting) {
				// nontargetの場合は影響範囲に入った場合にヒットしたとみなす.
				var hits = Physics.OverlapSphere(transform.position, radius);
				// The didEnd check keeps only the first qualifying collider; colliders without
				// Status, same-alliance objects and mines are skipped.
				foreach ( var hit in hits ) {
					var foundStatus = hit.gameObject.GetComponent<Status>();
					
					if (foundStatus != null )
					{	// need damage
						if ( foundStatus.alliance != alliance
						    && foundStatus.idType != Status.ID_TYPE_MINE
						    && !didEnd )
						{	// alliance difference
							simulateHit(hit.gameObject);
							this.didEnd = true;
						}
					}
				}
				
				// range is compared with the distance from the launch point in local coordinates;
				// Mine sets it to 100.
				if ( range < Vector3.Distance (originLocalPosition, transform.localPosition) && !didEnd) {
					simulateOverRange ();
					this.didEnd = true;
				}
			} else {
				// 通過時間が一定を越えていたら、ヒットする.
				if (hitTime <= timeCount) {
					// If the target is gone by hitTime, the missile ends as over-range and deals
					// no damage.
					if (target == null) {
						if (!didEnd) {
							simulateOverRange ();
							this.didEnd = true;
						}
					}
					else if(!didEnd) {
						simulateHit (target);
						this.didEnd = true;
					}
				}
			}
		}
	}

	//----------------------------------------------------------------------

	// TIPS. 移動先の角度を求める.
	void calculateRotationOnLaunch()
	{
		if (target == null) {
			return;
		}
		// ターゲットに似せる.
		Vector3 targetPos = target.transform.localPosition;
		targetPos.y = transform.position.y;
		transform.LookAt (targetPos);
	}

	//----------------------------------------------------------------------

	// ヒットしたオブジェクトにダメージ音を出す
	void playDamageSnd()
	{
		// A value of -1 means no hit sound.
		if (hitSnd != -1) {
			SoundSystem.playSE (hitSnd);
		}
	}

	//----------------------------------------------------------------------

	void playHitEffect(GameObject hitObject)
	{
		if (hitObject == null) {
			return;
		}

		// Missiles without a hitEffect path show no effect.
		if (hitEffect == null) {
			return;
		}

		GameObject effectContainer = SceneSystem.getEffectContainer ();

		HitArea hitArea;
		hitArea = new HitArea ();

		// Structures with StructureMeshControl supply their own hit area, and others get a default
		// area at their position; the area is used only when hitRandomPosition is set, otherwise
		// the effect spawns at the missile.
		StructureMeshControl sc = hitObject.GetComponent<StructureMeshControl> ();
		if (sc != null) {
			hitArea = sc.getHitArea ();
		} else {
			hitArea.setDefault(hitObject.transform.position);
		}

		Vector3 destinationPos;
		if (hitRandomPosition) {
			destinationPos = hitArea.getRandomPosition ();
		}else {
			destinationPos = transform.position;
		}
		// hitEffect is a path under Prefabs/effects/; Mine passes Battle/Eff_Battle_Hit_01.
		GameObject destinationObj = SceneSystem.ASSET.Instantiate("Prefabs/effects/" + hitEffect);
		destinationObj.transform.parent = effectContainer.transform;
		destinationObj.transform.position = destinationPos;
		destinationObj.transform.localScale = Vector3.one;
		destinationObj.transform.rotation = Quaternion.identity;
		destinationObj.name = "GameObject (hitEffect)";
		SceneSystem.ASSET.Destroy(destinationObj, 1.0f);
	}

	//----------------------------------------------------------------------

	void simulateOverRange()
	{
		// Sends OnOverRange to this object's components, with no error if none handles it, then
		// stops particles and deals no damage.
		if(didEnd){
			// 多重ヒットした.
			return;
		}
		//--オーバーレンジした分岐.
		gameObject.SendMessage("OnOverRange", SendMessageOptions.DontRequireReceiver);
		
		if(GetComponent<EffectControllable>() != null){
			GetComponent<EffectControllable>().stopParticles();
		}
		// destroyDelayTime postpones removal after the particles are stopped; it is 0 by default.
		SceneSystem.ASSET.Destroy(gameObject, destroyDelayTime);
	}

	//----------------------------------------------------------------------

	void simulateHit(GameObject hitObject)
	{
		if(didEnd){
			// 多重ヒットした.
			return;
		}
		
		// Stun.
		if (stun > 0) {
			// An existing Stunnable is reused and its duration overwritten rather than extended.
			Stunnable s = null;
			if (hitObject.GetComponent<Stunnable> () == null) {
				s = hitObject.AddComponent<Stunnable> ();
			} else {
				s = hitObject.GetComponent<Stunnable> ();
			}
			s.duration = this.stun;

			// The duration indicator uses the player colour for player missiles and the enemy
			// colour for all others.
			if (alliance == Status.TYPE_PLAYER) {
				// For Player.
				UISkillDuration.create (hitObject.transform, stun, HealthSystem.PLAYER_HP_COLOR);
			} else {
				// For Player's target.
				UISkillDuration.create (hitObject.transform, stun, HealthSystem.ENEMY_HP_COLOR);
			}
		}
		HealthSystem hitHealth = hitObject.GetComponent<HealthSystem> ();
		if (hitHealth != null) {
			// An object with HealthSystem must also carry a Status; ids listed in doubleDamageIDs
			// take double, so 50 becomes 100.
			if ( 0 <= doubleDamageIDs.IndexOf( hitObject.GetComponent<Status>().id )) {
				hitHealth.takeDamage (damage*2);
			} else {
				hitHealth.takeDamage (damage);
			}
			// ダメージを与えたら、ダメージ音を出す.
			playDamageSnd ();
			playHitEffect (hitObject);
		}

		// Splash also runs when only stun is set, so the stun spreads even with zero splash
		// damage.
		if (0.0f < splashDamage || 0 < stun) {
			causeSplashDamage (hitObject);
		}
		if (GetComponent<EffectControllable> () != null) {
			GetComponent<EffectControllable> ().stopParticles ();
		}
		SceneSystem.ASSET.Destroy (gameObject, destroyDelayTime);
	}

	//----------------------------------------------------------------------

	private void causeSplashDamage(GameObject initialHitObject)
	{
		//--範囲破壊する分岐.
		Collider[] cols = Physics.OverlapSphere(transform.position, splashRange);
		// The sphere is centred on the missile, with radius splashRange.
		for (int i = 0; i < cols.Length; i++)
		{
			// The direct hit object is skipped so it is not damaged twice; same-alliance objects
			// and mines are skipped as in the non-targeting check.
			GameObject hitObj = cols[i].gameObject;
			
			//--最初に冲突したものは既に対象にしてある.
			if (hitObj != initialHitObject) {
				Status s = hitObj.GetComponent<Status>();
				if (s != null) {
					//--破壊可能なステータスを保持した敵の場合とする.
					if (s.alliance != alliance && s.idType != Status.ID_TYPE_MINE) {
						//--ステータスに対してダメージを与える.
						HealthSystem hitHealth = hitObj.GetComponent<HealthSystem>();
						if (hitHealth != null) {
							if ( 0 <= doubleDamageIDs.IndexOf( s.id )) {
								hitHealth.takeDamage (splashDamage*2);
							} else {
								hitHealth.takeDamage (splashDamage);
							}

							// The splash stun reaches only objects that have a HealthSystem, and
							// it overwrites any existing duration.
							if (0 < stun) {
								if (hitObj.GetComponent<Stunnable> () == null) {
									Stunnable su = hitObj.AddComponent<Stunnable> ();
									su.duration = this.stun;
								} else {
									Stunnable su = hitObj.GetComponent<Stunnable> ();
									su.duration = this.stun;
								}
							}
						}				
					}
				}
			}
		}
	}
}
