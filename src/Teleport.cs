using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Teleport Skill
 */
public class Teleport : SkillCharge {
    /** がなんからフラグ */
    private bool isActive;
    
    /** スキルの継続時間 */
    private float durationTime;

    /** Skill target cache */
    private List<GameObject> ships;
    /** ship thruster */
    private GameObject thruster;

    /// <summary>
    /// The teleport hides all alliance-0 ships, waits, moves every ship by the same vector toward
    /// the marker, then shows them again.
    /// </summary>
    public override void Start () {
        // id
        id = Status.ID_SKILL_16;
        
        base.Start ();
    }

    public override void Update(){
        // call the superclass to determine charge
        base.Update ();

        // check charge and set the effect instance
        if (isCharged && !didFire) {
            activateSkill();

            isCharged = false;
            didFire = true;
        }

        if (isActive) {
            durationTime += Time.deltaTime;
            if(durationTime >= duration) {
                isActive = false;
                durationTime = 0f;
            }
        }
    }

    public override bool use() {
        if (isActive) {
            return false;
        }

        if (base.use()) {
            return true;
        }

        return false;
    }

    /**
     * スキルを起動
     * 
     * */
    private void activateSkill () {
        // Activate Skill
        isActive = true;
        
        // Hiding begins after 0.5 seconds, and the move happens duration seconds after that.
        performTeleport ();
    }

    /**
     * Perform Teleport
     * Opacify My Ships After Time Limit
     */
    private void performTeleport () {
        // add all ships to the list
        List<GameObject> allShips = getShips ();
        // Add player
        allShips.Add (gameObject);
        // Cache
        ships = allShips;

        // Start coroutine to dissapear 
        StartCoroutine("dissappearFromView", allShips);

        // Workaround the drop ui
        UIDropShipSystem uiDropSystem = FindObjectOfType(typeof(UIDropShipSystem)) as UIDropShipSystem;
        if(uiDropSystem != null && uiDropSystem.dropUIContainer != null){
            uiDropSystem.dropUIContainer.SetActive(false);
        }
    }

    /**
     * dissapear from view workaround
     * 姿勢を制御するMovableが邪魔をするのでコルーチンで実行して消す
     */
    private IEnumerator dissappearFromView (List<GameObject> allShips) {
        // The delay gives Movable time to stop fighting the ship's posture before the components
        // are disabled.
        yield return new WaitForSeconds(0.5f);

        // advance ship teleportation
        for (int i = 0; i < allShips.Count; i++) {
            // Disable ships
            enableShip (allShips [i], false);
        }

        // Start coroutine to complete
        StartCoroutine("completeTeleport");
    }

    /**
     * completes ship teleportation
     * 
     */
    private IEnumerator completeTeleport () {
        // All ships are shifted by the caster's vector to the marker, so the formation keeps its
        // shape.
        yield return new WaitForSeconds (duration);

        // calculate jump distance and angle
        float jumpAngle = 0F;
        float jumpDistance = 0F;
        
        // calcuate jump distance if target has been acquired
        GameObject targetMarker = GameObject.Find ("GameObject (targetMarker)");
        if (targetMarker != null) {
            float dx = transform.position.x - targetMarker.transform.position.x;
            float dz = transform.position.z - targetMarker.transform.position.z;

            // The angle is offset by π, so it points from the caster toward the marker. For
            // example, a marker at +10 on x gives an angle of π+π, which moves the ships +x.
            jumpAngle = Mathf.Atan2 (dz, dx) + Mathf.PI;
            jumpDistance = Vector3.Distance (transform.position, targetMarker.transform.position);

            // prevent exceeding the jump distance
            if (jumpDistance > range) {
                // The jump is clamped to range. Without a marker, the distance stays at 0 and the
                // ships reappear where they were.
                jumpDistance = range;
            }
        }

        // で、移動先に出現させる
        // advance ship teleportation
        for (int i = 0; i < ships.Count; i++) {
            // Teleport the ships to intended position
            ships [i].transform.position = ships [i].transform.position + 
                                            new Vector3 (Mathf.Cos (jumpAngle) * jumpDistance, 
                                                         0F, 
                                                         Mathf.Sin (jumpAngle) * jumpDistance);
            
            // Enable ships
            enableShip (ships [i], true);
        }

        // Workaround the drop ui
        UIDropShipSystem uiDropSystem = FindObjectOfType(typeof(UIDropShipSystem)) as UIDropShipSystem;
        if(uiDropSystem != null && uiDropSystem.dropUIContainer != null){
            uiDropSystem.dropUIContainer.SetActive(true);
        }
    }

    /**
     * Enable / Disable ship
     */
    private void enableShip (GameObject ship, bool isEnabled) {
        // Apply to parent
        if(ship == null) {
            Debug.Log("no ship found.");
            return;
        }

        // disable health system
        HealthSystem healthSystem = ship.GetComponent<HealthSystem>();
        // Health is only toggled when a health bar exists. Ships without one stay damageable while
        // they are hidden.
        if(healthSystem != null && healthSystem.healthBar != null){
            healthSystem.enabled = isEnabled;
            healthSystem.healthBar.SetActive(isEnabled);
            healthSystem.ignoreDamage = !isEnabled;
        }

        // disable weapon 
        Weapon weapon =ship.GetComponent<Weapon>();
        weapon.enabled = isEnabled;

        // disable Status and disable His / Winning
        Status status = ship.GetComponent<Status> ();
        // isHidden makes Slam skip the ship as a target.
        status.isHidden = !isEnabled;

        // disable Movable
        Movable movable = ship.GetComponent<Movable>();
        if(movable != null){
            movable.enabled = isEnabled;
        }

		// ドローンの位置変更も邪魔になるので、ドローンを無効化する
		DroneMovable movableMame = ship.GetComponent<DroneMovable>();
		if(movableMame != null){
			movableMame.enabled = isEnabled;
		}

        // 適当に色の透明度を設定
        Transform shipBodyTransform = ship.transform.FindChild("body");
        if(shipBodyTransform != null){
            shipBodyTransform.gameObject.GetComponent<Renderer>().enabled = isEnabled;
        }else{
            ship.gameObject.GetComponent<Renderer>().enabled = isEnabled;
        }

        // thruster
        thruster = null;
        if(shipBodyTransform != null){
            Transform fxThruster = shipBodyTransform.transform.FindChild("Eff_Battle_Thruster(Clone)");
            if(fxThruster != null){
                thruster = fxThruster.gameObject;
            }
        }
        if(thruster != null){
            thruster.SetActive(isEnabled);
        }
    }

    /**
     * 自分の船を全部取得する
     * 落ちた判定になっている船も放置してたら復帰するかもしれないので全部
     */
    private List<GameObject> getShips () {
        List<GameObject> allShips = new List<GameObject>();
		
        // Only alliance 0 counts as friendly here, whatever the caster's own alliance is. The
        // caster is left out because it is added separately.
        Status[] statuses = Object.FindObjectsOfType (typeof(Status)) as Status[];
        // for status
        for(int i = 0; i <statuses.Length; i ++){
            // Add my ship to the list. Filter by alliance && Self
            if(statuses[i].alliance == Status.TYPE_PLAYER
                    && statuses[i].gameObject != this.gameObject){
                allShips.Add(statuses[i].gameObject);
            }
        }

        return allShips;
    }
}
