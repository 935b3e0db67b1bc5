/*
 * Steers the player's drop ship from taps on the battlefield: a tap on a visible enemy makes it
 * the target and sends the ship to a reserved firing slot around it, while a tap on the ground
 * moves the ship to that point clamped to the battle zone. A particle marker shows the
 * destination; LateUpdate keeps it at position and it hides once the ship reaches it. In auto
 * mode, reaching a waypoint turns automatic targeting back on, while wait mode leaves the ship
 * idle until the next tap; the capital mode button toggles between them. Taps and mode changes are
 * recorded as replay events.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShipNavigationSystem : MonoBehaviour {
	
	public const int MODE_AUTO = 0; // When a neighbour is touched, keep attacking it
	public const int MODE_WAIT = 1; // Can toggle into this state, just wait until the player touches a neighbour
	public const float SLIDE_TOUCH_DISTANCE = 5f; // Touches within this range move the ship without rotating it.
	
	public int mode = MODE_WAIT; // Current positioning behaviour mode

	public AIShipBehaviour shipBehaviour;
	public ShipTiltTurnable shipTiltTurnable;
	public Status status;
	public Movable movable;
	public Weapon weapon;
	
	public GameObject marker;
	public GameObject specTarget;
	public Vector3 position = Vector3.zero;
	
	/// <summary>
	/// When set, the first placement stops all later tap handling and the marker arrival check in
	/// Update.
	/// </summary>
	public bool checkTouchesOnce = false;
	
	public List<Vector3> detourWaypoints = new List<Vector3>();
	/// <summary>
	/// Seconds since start, counted only until it reaches 1; moveCompleteHandler ignores waypoint
	/// arrivals before then.
	/// </summary>
	public float time = 0f;
	public float detourTime = 0f;
	
	public bool didTouchStructure;
	
	public bool isTutorial = false;
	 
	public bool didPlace = false;
	
	public GameObject lastDetourObject;
	
	public Sensor sensor;
	
	UICapitalMode capitalModeSwitch;

	/// <summary>
	/// Components are fetched in order and a missing one ends setup early, leaving later
	/// references, the event hookup and the marker unset; a ship whose alliance is not the player's
	/// disables this component.
	/// </summary>
	void Start(){
		shipBehaviour = gameObject.GetComponent<AIShipBehaviour>();
		if(shipBehaviour == null){
			Debug.Log("AIShipBehaviour is missing!");
			return;
		}
		
		shipTiltTurnable = gameObject.GetComponent<ShipTiltTurnable>();
		if(shipTiltTurnable == null){
			Debug.Log("ShipTiltTurnable is missing!");
			return;
		}
		
		status = gameObject.GetComponent<Status>();
		if(status == null){
			Debug.Log("Status is missing!");
			return;	
		}
		if(status.alliance != Status.TYPE_PLAYER){
			Debug.Log("Cannot talk down enemy ship!");
			enabled = false;
			return;
		}
		
		movable = gameObject.GetComponent<Movable>();
		if(movable == null){
			Debug.Log("Movable is missing!");
			return;	
		}
		movable.WAYPOINT_REACHED_EVENT += moveCompleteHandler;
		
		weapon = gameObject.GetComponent<Weapon>();
		if(weapon == null){
			Debug.Log("Weapon is missing!");
			return;	
		}
		
		// The starting destination is the launch's drop ship touch point.
		position = SceneSystem.WORLD.GetComponent<BattleSystem>().launchCapital.dropShipTouchPoint;
		refreshMarker();
		
		GameObject capitalModeObj = GameObject.Find("Button (capitalMode)");
		if(capitalModeObj != null){
			capitalModeSwitch = capitalModeObj.GetComponent<UICapitalMode>();
			// The capital mode button switches this ship's targeting, which refreshes the button.
			capitalModeSwitch.onSwicth += switchTargetingMode;
		}
	}
	
	void Update(){
		if(didPlace && checkTouchesOnce){
			return;	
		}
		
		
		// Check for touch clicks to move the drop ship position
		if(ReplaySystem.mode != ReplaySystem.Mode.PLAYER && !isTutorial && Input.GetMouseButtonUp(0)){
			// Make sure the user is not trying to move the battlefield
			if(!Inputs.didMove && !Inputs.isTouchingUI){
				if(Inputs.upHits != null){
					// Hits are tried in order and the first one handled ends the loop; a hit
					// outside the battle zone shows a message and stops without moving, while
					// friendly or hidden Status hits and other colliders are skipped so a ground
					// hit behind them can still apply.
					for(int i = 0;i < Inputs.upHits.Length;i++){
						if(Inputs.upHits[i].collider != null){
							Vector3 hitPoint = Inputs.upHits[i].point;
							GameObject go = Inputs.upHits[i].collider.gameObject;
							if(!SceneSystem.isTutorial && !isNaviShipPoint(hitPoint)){
								UISystem.displayAnnouncement(Localizable.parse("MSG_TAP_INSIDE_TO_MOVE"));
								break;
							}
							
							bool isStructure = false;
							Status stg = Inputs.upHits[i].collider.gameObject.GetComponent<Status>();
							if(stg != null)
							{
								Inputs.mouseDown = false;
								if(stg.alliance != Status.TYPE_ENEMY || stg.isHidden){
									continue;
								}
								isStructure = true;
							}
							else if(Inputs.upHits[i].collider.gameObject.name == "GameObject (panCollider)")
							{
								Inputs.mouseDown = false;
								isStructure = false;
							}
							else {
								continue;
							}
							if(isStructure)
							{
								if(ReplaySystem.mode != ReplaySystem.Mode.PLAYER){
									touchStructure(go);
									if(ReplaySystem.isRecordingEvents()){
										ReplaySystem.recordTouchTargetEvent(stg.uniqueID);
									}
							    }
							}
							else
							{
								if(ReplaySystem.mode != ReplaySystem.Mode.PLAYER){
									// The ground point is converted to world-local coordinates,
									// the space that position and the marker use.
									Vector3 temp = SceneSystem.worldToLocalPosition(hitPoint);
									touchPanCollider(temp.x, temp.z);
									if(ReplaySystem.isRecordingEvents()){
										ReplaySystem.recordTouchPointEvent(temp.x, temp.z);
									}
								}
							}
							break;
						}	
					}		
				}
			}
		}
		
        if (marker != null)
        { 
            // Within 0.1 units of the marker, the arrival is handled like a waypoint-reached event
            // and the marker is hidden.
            float distance = Vector3.Distance(transform.position, marker.transform.position);
            if (distance < 0.1f)
            {
                moveCompleteHandler();
                displayMarker(false);
            }
        }
		
		if(time < 1f){
			time += Time.deltaTime;
		}
	}
	
	void LateUpdate(){
		// Running after Update keeps the marker on position even when a structure tap moved
		// position onto a target.
		setMarkerPosition();
	}
	
	/// <summary>
	/// Unsubscribes both handlers and removes the marker, which is parented under the world rather
	/// than under this ship.
	/// </summary>
	void OnDestroy(){
		if(movable != null){
			movable.WAYPOINT_REACHED_EVENT -= moveCompleteHandler;
		}
		if(marker != null){
			Destroy(marker);
		}
		if(capitalModeSwitch != null){
			capitalModeSwitch.onSwicth -= switchTargetingMode;
		}
	}
	
	///<summary>
	///Collision magnetice
	///</summary>
	void snapMarker()
	{		
		//Snap marker to a ship
		specTarget = null;
		// Each non-hidden enemy whose local position lies within half its BoxCollider's x size of
		// position becomes the target and pulls position onto it; a later match in the array
		// overrides an earlier one, and every enemy checked needs a BoxCollider.
		Status[] stats = GameObject.FindObjectsOfType(typeof(Status)) as Status[];
		for(int i = 0; i < stats.Length; i++){
			if(stats[i].alliance != Status.TYPE_ENEMY){
				continue;	
			}
			if(Vector3.Distance(stats[i].transform.localPosition, position) < stats[i].GetComponent<BoxCollider>().size.x / 2 && !stats[i].isHidden){
				specTarget = stats[i].gameObject;				
				position = specTarget.transform.localPosition;
				
			}
		}
	}
	
	void setMarkerPosition(){
		if(marker != null){
			marker.transform.localPosition = position;
		}
	}
	
	public void refreshMarker(){
		// The previous marker is destroyed and a new one built under the world at position, scaled
		// by 2.
		Destroy(marker);
		marker = (GameObject)Instantiate(Resources.Load("Prefabs/effects/ParticleSystem (dropSystemWaypoint)")); 
		marker.transform.parent = SceneSystem.WORLD.transform;
		marker.transform.localPosition = position;
		
		float size = 2f;
		marker.transform.localScale = Vector3.one * size;
		marker.name = "GameObject (targetMarker)";	
	}
	
	public void touchStructure(GameObject go){
		specTarget = go;
		position = specTarget.transform.localPosition;
		if(mode == MODE_AUTO)
		   	shipBehaviour.autoTargeting = true;
		shipBehaviour.setTarget(specTarget);
		// A firing slot is reserved only when the target changed; with fpos -1 no slot was found
		// and the ship keeps its old waypoint.
		if(movable.previousTarget != specTarget)
		{
			TargetGrid targetGrid = SceneSystem.WORLD.GetComponent<TargetGrid>();
			int fpos = movable.getClosestFiringPosition(specTarget);
			if(fpos != -1)
			{
				movable.reservePosition(fpos);
				Vector3 encircleWaypoint = targetGrid.getPosition(fpos);				
				movable.waypoint = encircleWaypoint;
				movable.previousTarget = specTarget;
			}
		}
		shipTiltTurnable.shouldRotate = true;
		weapon.forcedTarget = specTarget;
		didPlace = true;
		displayMarker(true);
		didTouchStructure = true;
	}

	/// <summary>
	/// Noise battles accept points strictly inside a 50-unit square around the origin (x 24.9
	/// passes, 25 fails), Titan assaults a 100-unit square; otherwise the point must lie within
	/// half the base area size of the world's position.
	/// </summary>
	private bool isNaviShipPoint(Vector3 hitPoint){
		if(SceneSystem.isNoise){
           float size = 50f; // Noise battles have a smaller size
            if (-size / 2f < hitPoint.x && hitPoint.x < size / 2f && -size / 2f < hitPoint.z && hitPoint.z < size / 2f)
                return true;
            return false;
        }
		else if(SceneSystem.isTitanAssault){
           float size = 100f;// Titans have bigger zone to attack from
            if (-size / 2f < hitPoint.x && hitPoint.x < size / 2f && -size / 2f < hitPoint.z && hitPoint.z < size / 2f)
                return true;
            return false;
        }
		else {
			float size = SceneSystem.DATA.getBaseAreaSize(1);
			float distance = Vector3.Distance(SceneSystem.WORLD.transform.position, hitPoint);
        	if(distance > size / 2f){
				return false;
			}
		}
		return true;
	}
	
	public void touchPanCollider(float x, float z)
	{
		if(SceneSystem.isNoise){
			float size = 50f;  // Noise battles have a smaller size
			position.x = Mathf.Clamp(x, -size / 2, size / 2);
			position.y = 0;
			position.z = Mathf.Clamp(z, -size / 2, size / 2);		
		}
		else if(SceneSystem.isTitanAssault){
			float size = 100f; // Titans have bigger zone to attack from
			position.x = Mathf.Clamp(x, -size / 2, size / 2);
			position.y = 0;
			position.z = Mathf.Clamp(z, -size / 2, size / 2);
		}
		else {
		   float size = SceneSystem.DATA.getBaseAreaSize(1);
		   // ClampMagnitude pulls an outside point back onto the circle: with size 80, (50, 0, 30)
		   // has length about 58.3 and becomes about (34.3, 0, 20.6).
		   position = Vector3.ClampMagnitude(new Vector3(x, 0, z), size / 2f);
		}
		// A manual move turns automatic targeting off; moveCompleteHandler turns it back on at
		// arrival in auto mode.
		if(mode == MODE_AUTO)
		   	shipBehaviour.autoTargeting = false;
		
		float distance = Vector3.Distance(this.transform.localPosition, position);
		// Destinations within 5 units are reached by sliding without turning the ship.
		if(distance > SLIDE_TOUCH_DISTANCE){
			shipTiltTurnable.shouldRotate = true;	
		} else {
			shipTiltTurnable.shouldRotate = false;
		}
		movable.setWaypoint(position, null);
		didPlace = true;
		
		didTouchStructure = false;
		clearDetour();
		lastDetourObject = null;
		displayMarker(true);
	}
	
	/// <summary>
	/// Repeats Update's hit handling for the current release, except that hits outside the battle
	/// zone are skipped rather than announced, and the drag, UI and tutorial checks are not made.
	/// </summary>
	public void moveToMarker(Vector3 touchPoint){
		shipBehaviour = gameObject.GetComponent<AIShipBehaviour>();
		if(shipBehaviour == null){
			Debug.Log("AIShipBehaviour is missing!");
			return;
		}
		
		if(Inputs.upHits != null){
			for(int i = 0;i < Inputs.upHits.Length;i++){
				GameObject go;
							if(Inputs.upHits[i].collider != null){
					Vector3 hitPoint = Inputs.upHits[i].point;
					go = Inputs.upHits[i].collider.gameObject;
					if(!SceneSystem.isTutorial && !isNaviShipPoint(hitPoint)){
						continue;
					}
					
					bool isStructure = false;
					Status stg = Inputs.upHits[i].collider.gameObject.GetComponent<Status>();
					if(stg != null)
					{
						Inputs.mouseDown = false;
						if(stg.alliance != Status.TYPE_ENEMY || stg.isHidden){
							continue;
						}
						isStructure = true;
					}
					else if(Inputs.upHits[i].collider.gameObject.name == "GameObject (panCollider)")
					{
						Inputs.mouseDown = false;
						isStructure = false;
					}
					else {
						continue;
					}
					if(isStructure)
					{
						if(ReplaySystem.mode != ReplaySystem.Mode.PLAYER){
							touchStructure(go);
						    if(ReplaySystem.isRecordingEvents()){
								ReplaySystem.recordTouchTargetEvent(stg.uniqueID);
							}
						}						
					}
					else
					{
						if(ReplaySystem.mode != ReplaySystem.Mode.PLAYER){
							Vector3 temp = SceneSystem.worldToLocalPosition(hitPoint);
							touchPanCollider(temp.x, temp.z);
							if(ReplaySystem.isRecordingEvents()){
								ReplaySystem.recordTouchPointEvent(temp.x, temp.z);
							}
						}
					}
					break;
				}
			}
		}
	}
	
	private void displayMarker(bool display)
	{	
		if(marker == null){
			return;	
		}
		
		// SetActive is called only when the marker's state would change.
		if(display == false)
		{
			if(marker.activeSelf){
				marker.SetActive(false);
			}
			return;		
		}
		else
		{
			if(!marker.activeSelf){
				marker.SetActive(true);
			}
		}
	}
	
	void moveCompleteHandler(){
		// Ignores arrivals during the first second; in auto mode it re-enables targeting and picks
		// a new target when there is none or the current one is beyond weapon range.
		if((mode == MODE_AUTO) && (time >= 1f))
		{
			shipBehaviour.autoTargeting = true;
            if (shipBehaviour.target == null || Vector3.Distance(shipBehaviour.target.transform.localPosition, transform.localPosition) > weapon.range)
                shipBehaviour.assessTargets();
		}
	}
	
	void clearDetour(){
		detourWaypoints.Clear();	
	}
	
	/// <summary>
	/// Forces wait mode without refreshing the capital mode button, unlike setTargetingMode.
	/// </summary>
	public void setRetreatTargetingMode()
	{
		mode = MODE_WAIT;
		if(shipBehaviour != null){
			shipBehaviour.autoTargeting = false;
		}
	}
	
	public void setTargetingMode(int mode_){
		mode = mode_;
		if(mode == MODE_WAIT && shipBehaviour != null)
		{
			shipBehaviour.autoTargeting = false;	
		}
		
		if(capitalModeSwitch != null){
			capitalModeSwitch.refresh(mode);
		}
	}
	
	/// <summary>
	/// Toggles between the two modes and records the new one for replays; any other mode value is
	/// left as it is.
	/// </summary>
	public void switchTargetingMode()
	{
		if(mode == MODE_AUTO)
		{
			setTargetingMode(MODE_WAIT);
			if(ReplaySystem.isRecordingEvents()){
				ReplaySystem.recordTargetingModeEvent(mode);
			}
		}
		else if(mode == MODE_WAIT)
		{
			setTargetingMode(MODE_AUTO);
			if(ReplaySystem.isRecordingEvents()){
				ReplaySystem.recordTargetingModeEvent(mode);
			}
		}
	}
	
}
