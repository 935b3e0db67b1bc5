/*
 * Moves an object across the horizontal plane toward a waypoint at a set speed each frame, raising
 * WAYPOINT_REACHED_EVENT when it comes within 0.1 units and optionally destroying itself there.
 * Assigning the waypoint property brings the mover online, except that objects with an
 * Acceleratable hand the waypoint to that component instead. It also reserves firing positions in
 * the world's TargetGrid and releases the reservation when destroyed. For one status id, it
 * switches a stealth material on while the object is moving.
 */
using UnityEngine;
using System.Collections.Generic;

public class Movable : MonoBehaviour{

	public delegate void EventHandler();
	public event EventHandler WAYPOINT_REACHED_EVENT;

	public Vector3 _waypoint;
	public float rateOfTurn    = 0.9f;
	public float speed         = 2.0f;
	public float wantedAngle   = 45.0f;
	public float courseAngle   ; 
	public float shortestAngle ;
	public float distanceToPoint;
	public bool driftMode = false;
	public bool offline = true;
	public bool destroyOnArrival = false;
	public bool _isDisabled = false;
	/// <summary>
	/// A value of -1 means no TargetGrid cell is reserved.
	/// </summary>
	public int currentTakenIndex = -1;
	public float currentSpeed;

	public Acceleratable acceleratable;

	public GameObject previousTarget;

	void Awake(){
		waypoint = gameObject.transform.localPosition;
		// The waypoint assignment above sets offline to false, so this line keeps the mover idle
		// until a later waypoint assignment.
		offline = true;
	}
	void Start(){
		Status status = gameObject.GetComponent<Status>();
		if(status != null){
			speed = status.speed;
		}
		currentSpeed = speed;
		// Capital ids and id 59 get an Acceleratable, which from then on receives every waypoint
		// assignment.
		if(status != null && Status.getIDType(status.id) == Status.ID_TYPE_CAPITAL ){
			acceleratable = gameObject.AddComponent<Acceleratable>();
		}
		if(status != null && status.id == 59){
			acceleratable = gameObject.AddComponent<Acceleratable>();
		}
	}

	void Update(){
        if (isDisabled) {
            return;
        }
		if(offline){
			return;
		}
		updateMove();

		Status status_ = GetComponent<Status>();
		StructureMeshControl smc = GetComponent<StructureMeshControl>();
		if(status_ != null && smc != null){
			if(status_.id == 61){ // ID_STRUCTURE_ROBOT_STEALTH
				// distanceToPoint was measured before this frame's step, so the object stays
				// hidden on the frame it arrives.
				status_.isHidden = (distanceToPoint > 0.0f);
				if(status_.isHidden){
					smc.setStealthMaterial(true);
				}else{
					smc.setStealthMaterial(false);
				}
			}
		}
	}

	void OnDestroy(){
		TargetGrid targetGrid = SceneSystem.WORLD.GetComponent<TargetGrid>();
		// Frees the reserved cell so that other movers can claim it.
		if(currentTakenIndex != -1){
			targetGrid.taken[currentTakenIndex] = false;
			currentTakenIndex = -1;
		}
	}

	void updateMove(){
		float distance = currentSpeed * Time.deltaTime;

        // The distance uses x and z only, ignores height, and is taken before this frame's step.
        float dx = gameObject.transform.localPosition.x - waypoint.x;
        float dz = gameObject.transform.localPosition.z - waypoint.z;
        distanceToPoint = Mathf.Sqrt(dx * dx + dz * dz);

		if(acceleratable != null){
			// Near the target, an Acceleratable object eases in by a fraction of 2*deltaTime per
			// frame and sets currentSpeed to zero.
			if(distanceToPoint < 1.0f){
				gameObject.transform.localPosition = Vector3.Lerp(gameObject.transform.localPosition, waypoint, 2.0f * Time.deltaTime);
				currentSpeed = 0.0f;
			}else{
				gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, waypoint, distance);
			}
		}else{
			gameObject.transform.localPosition = Vector3.MoveTowards(gameObject.transform.localPosition, waypoint, distance);
		}

        // This fires on every frame that starts within 0.1 units, not just the first one.
        if ( distanceToPoint <= 0.1f ) {
			if(WAYPOINT_REACHED_EVENT!=null){
				WAYPOINT_REACHED_EVENT();
			}
            if (destroyOnArrival) {
                GameObject.Destroy(gameObject);
            }
        }
	}

	public void setWaypoint(Vector3 waypoint_, GameObject previousTarget_) {
		waypoint = waypoint_;
		previousTarget = previousTarget_;
	}

	/// <summary>
	/// Returns -1 when the target is already within range, or when no free cell is in range.
	/// Otherwise it returns the free cell closest in x and z; the grid position's y component is
	/// compared against local z. The object must have a Status.
	/// </summary>
	public int getClosestFiringPosition(GameObject target) {
		Status status = gameObject.GetComponent<Status> ();
		int result = -1;

		float distance = Vector3.Distance(this.transform.localPosition, target.transform.localPosition);
		if (distance <= status.range) {
			return -1;
		}

		TargetGrid targetGrid = SceneSystem.WORLD.GetComponent<TargetGrid> ();
		List<int> indices = targetGrid.getFreePositionsInRange (target, status.range);

		float cdist = float.MaxValue;
		for(int i=0; i<indices.Count; i++){
			int index = indices[ i ];
			float rdx = targetGrid.positions[ index ].x  - this.transform.localPosition.x;
			float rdz = targetGrid.positions[ index ].y - this.transform.localPosition.z;

			float rdist_ = Mathf.Sqrt(rdx*rdx+rdz*rdz);
			if(rdist_ < cdist) {
				cdist = rdist_;
				result = index;
			}
		}
		return result;		
	}

	/// <summary>
	/// Releases any earlier reservation before taking the new one; passing -1 only releases.
	/// </summary>
	public void reservePosition(int index) {
		TargetGrid targetGrid = SceneSystem.WORLD.GetComponent<TargetGrid> ();
		if (currentTakenIndex != -1) {
			targetGrid.taken [currentTakenIndex] = false;
			currentTakenIndex = -1;
		}
		if (index != -1) {
			targetGrid.taken [index] = true;
		}
		currentTakenIndex = index;
	}
	
	/// <summary>
	/// Folds the absolute difference into the range 0 to 180; for example, 350 and 10 give 340 and
	/// then 20.
	/// </summary>
	public float getShortAngle(float a1, float a2){
		float dist = Mathf.Abs(a1-a2) % 360;
		
		if(dist > 180){
			dist = 360 - dist;
		}
		
		return dist;
	}

	public Vector3 waypoint{
		get {return _waypoint;}
		set {
			if(acceleratable != null){
				acceleratable.waypoint = value;
			}else{
				_waypoint = value;
				offline = false;
			}
		} 
	}

    /// <summary>
    /// Setting this value also pins the waypoint to the current position, so movement does not
    /// resume toward an old target.
    /// </summary>
    public bool isDisabled {
        get { return _isDisabled; }
        set { 
			_isDisabled = value;
			waypoint = transform.localPosition;
		}
    }
}
