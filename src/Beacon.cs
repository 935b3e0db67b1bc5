/*
 * Fires a signal flare and later summons a reinforcement capital ship. launchBeacon runs once: it
 * computes warptime with calcWarpTime, raises it to at least alertTime, and starts
 * launchBeaconSequence. That coroutine spawns the flare, which Update raises 20 units and removes.
 * It then waits warptime minus alertTime, or until the enemy star command drops below 1–3% of its
 * max health. Outside replay-player mode it shows the alert with a drop point, waits alertTime,
 * finds the first capital in the enemy layout and warps it in. Alert and capital steps are also
 * recorded as replay events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class Beacon : MonoBehaviour
{
	public GameObject beaconMissile = null;
	public GameObject cavalryTimer = null;

	public const float alertTime = 10f;
	public const float beaconSpeed = 10.0f;

	public Vector3 beaconWaypoint = Vector3.zero;

	public bool beaconLaunched = false;

	public float warptime = 0f;
	
	private void Update()
	{
		// destroy flare.
		if (beaconMissile != null) {
			float distance = Vector3.Distance(beaconMissile.transform.localPosition, beaconWaypoint);
			// Speed is twice the remaining distance, so the flare starts fast and eases in. From
			// 20 units away it begins at 40 units per second.
			float speed = distance * 2.0f;
			beaconMissile.transform.localPosition = Vector3.MoveTowards(beaconMissile.transform.localPosition, beaconWaypoint, speed * Time.deltaTime);
			
			if (Vector3.Distance(beaconMissile.transform.localPosition, beaconWaypoint) <= 0.1f) {
				beaconMissile.GetComponent<EffectControllable>().stopParticles();
				Destroy(beaconMissile, 1.0f);
				beaconMissile = null;
			}
		}
	}
	
	/// <summary>
	/// Starts from destroyAvgTime (100 if absent), adds 1, and subtracts a bonus of one third per
	/// win in the last 3 days, capped at 10. With 6 wins, winAverage is 72 / 6 = 12 and the bonus
	/// is 24 / 12 = 2, giving 99. The result is capped at 210.
	/// </summary>
	private float calcWarpTime()
	{
		float warpTime = 0f;
		
		// assault time without bonus.
		float LimitLeaveTime = 100f;
		JSONNode area = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["cavalry"];
		if (area != null && area["destroyAvgTime"] != null) {
			LimitLeaveTime = area["destroyAvgTime"].AsInt;
		}
		warpTime += LimitLeaveTime;
		
		warpTime += 1;
		
		// calculate defence bonus.
		int won = 0;
		TimeSpan checkPeriod = new TimeSpan(3, 0, 0, 0);
		DateTime nowDate = TimeSystem.UtcNow;
		JSONArray battleLog = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Player][0]["won"].AsArray;
		foreach (JSONNode node in battleLog) {
			DateTime dt = TimeSystem.parseDateTime((string)node);
			TimeSpan deltaDate = nowDate - dt;
			if (deltaDate < checkPeriod) won++;
		}
		// Treating no wins as one avoids dividing by zero; a bonus of 1/3 still applies.
		if (won <= 0) won = 1;
		
		float winAverage = 3f * 24f / won;
		float bonus = Mathf.Min(10f, 24f / winAverage);
		warpTime -= bonus;
		
		return Mathf.Min(warpTime, 210f);
	}
	
	private IEnumerator launchBeaconSequence()
	{
		// set launchCapital's missile.
		beaconMissile = (GameObject)Instantiate(Resources.Load("Prefabs/effects/Battle/Eff_Battle_SOS_Signal Flare"));
		beaconMissile.transform.parent = SceneSystem.WORLD.transform;
		beaconMissile.transform.localPosition = gameObject.transform.localPosition + Vector3.up * 1f;
		beaconMissile.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		beaconMissile.transform.localScale = Vector3.one;
		beaconWaypoint = new Vector3(transform.localPosition.x, transform.localPosition.y + 20f, transform.localPosition.z);
		
		GameObject starCommand = BattleSystem.instance.enemyStarCommand;
		// The early-exit threshold is picked at random between 1% and 3% of the star command's max
		// health.
		float health = starCommand.GetComponent<HealthSystem>().maxHealth * UnityEngine.Random.Range(0.01f, 0.03f);
		float waitTimeCount = 0f;
		while (waitTimeCount < (warptime - alertTime)) {
			yield return null;
			
			// Checked every frame of the wait, so heavy damage to the star command cuts the delay
			// short.
			if (starCommand != null && starCommand.GetComponent<HealthSystem>().health < health) {
				break;
			}
			
			waitTimeCount += Time.deltaTime;
		}
		
		Vector3 touchPoint = Vector3.zero;
		if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
			Vector3 dir = Vector3.back;
			List<Status> list = new List<Status>(Status.getAllStatusObject());
			foreach (Status s in list) {
				// The direction defaults to Vector3.back. It changes only if some Status has id 50
				// and this beacon is more than 0.1 from the origin; then the beacon's horizontal
				// direction from the origin is used.
				if (s.id == 50) {
					if (0.1f < transform.position.magnitude) {
						dir = Vector3.Normalize(new Vector3(transform.position.x, 0, transform.position.z));
					}
					break;
				}
			}
			
			// The drop point lies along that direction at a quarter of the base area size.
			touchPoint = dir * SceneSystem.DATA.getBaseAreaSize(1) / 4f;
			setCavalryAlert(touchPoint);
			
			if (ReplaySystem.isRecordingEvents())
				ReplaySystem.recordSetCavalryAlertEvect(touchPoint.x, touchPoint.z);
		}

		// This wait matches the alert timer's display time set in setCavalryAlert.
		yield return new WaitForSeconds(alertTime);
		
		// get active capital.
		if (ReplaySystem.mode != ReplaySystem.Mode.PLAYER) {
			int capitalID = -1;		
			JSONNode layout = SceneSystem.DATA.dataList[(int)DataSystem.DataType.EnemyAliment][0]["layout"];
			// Takes the first layout entry whose id is of capital type; without one, the sequence
			// ends after a warning.
			for (int i = 0; i < layout.Count; i++) {
				int id = layout[i]["id"].AsInt;
				if (Status.getIDType(id) == Status.ID_TYPE_CAPITAL) {
					capitalID = id;
					break;
				}
			}
			
			if (capitalID == -1) {
				Debug.LogWarning("aliment is not found.");
				yield break;
			}
			
			// A unique id is generated only when the replay mode is not its default value.
			string uniqueID = ReplaySystem.mode != default(ReplaySystem.Mode)
					? ReplaySystem.generateUniqueID()
					: string.Empty;
			
			setCavalryCapital(capitalID, uniqueID);

			if (ReplaySystem.isRecordingEvents())
				ReplaySystem.recordSetCavalryCapitalEvect(capitalID, uniqueID, touchPoint.x, touchPoint.z);
		}

		yield break;
	}
	
	public void launchBeacon()
	{
		// Guards against launching twice, so calcWarpTime and the coroutine run at most once per
		// beacon.
		if (beaconLaunched) return;
		
		beaconLaunched = true;

		warptime = calcWarpTime();
		// Keeps warptime minus alertTime from going negative, so the wait loop cannot be skipped
		// by a negative bound.
		if (warptime < alertTime) {
			warptime = alertTime;
		}

		StartCoroutine(launchBeaconSequence());
	}
	
	public void setCavalryAlert(Vector3 touchPoint)
	{
		cavalryTimer = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Panel (cavalryTimer)"));
		// The timer panel is parented under the object named "UI", which must exist in the scene.
		cavalryTimer.transform.parent = GameObject.Find("UI").transform;
		cavalryTimer.transform.localPosition = Vector3.zero;
		cavalryTimer.transform.localScale = Vector3.one;
		cavalryTimer.name = "Panel (cavalryTimer)";
		cavalryTimer.SetActive(true);
		
		BattleSystem bs = BattleSystem.instance;

		// set cavalry dropPoint
		bs.launchCapital.dropShipTouchPoint = touchPoint;
		
		WarpPointCalculatable wp = cavalryTimer.AddComponent<WarpPointCalculatable>();
		// The warp point shown on the timer is derived from the drop point just stored on the
		// launch capital.
		wp.warpPoint = WarpPointCalculatable.calculateCavalryWarpPoint(bs.launchCapital.dropShipTouchPoint);
		wp.displayPoint = true;
		wp.displayTime = alertTime;
	}
	
	public void setCavalryCapital(int capitalID, string uniqueID)
	{
		// erasure cavalry timer.
		if (cavalryTimer != null) {
			// The alert timer is removed before the ship warps in.
			Destroy(cavalryTimer);
			cavalryTimer = null;
		}
		
		// The capital arrives as an aliment ship of alliance 1 at the world origin, using the
		// given ship id and unique id.
		Warpable warp = SceneSystem.WORLD.AddComponent<Warpable>();
		warp.uniqueID = uniqueID;
		warp.shipIndex = -1;
		warp.shipID = capitalID;
		warp.shipAlliance = 1;
		warp.isAliment = true;
		warp.location = Vector3.zero;
		
		BattleResultSystem brs = GameObject.FindObjectOfType<BattleResultSystem>();
		brs.cavalryLaunched = true;
	}
}
