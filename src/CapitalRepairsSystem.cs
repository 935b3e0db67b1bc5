/*
 * Tracks a capital ship's timed HP repair and exposes static helpers that work out capital health
 * from player layout data. The component shows a timer bar and a healing effect while the repair
 * time stored in subSystemBuilt is still in the future. It refreshes when VIP player data changes
 * and destroys itself, with a completion effect, once the timer runs out. The static helpers look
 * up the capital's layout entry by id. They read its level data and turn the time left before
 * subSystemBuilt into a health percentage.
 */
using System;
using UnityEngine;
using SimpleJSON;
using DG.Tweening;

///<summary>
///<para>CapitalがHPを回復するシステム</para>
///</summary>
public class CapitalRepairsSystem : MonoBehaviour
{
	/// <summary>
	/// While locked, Update does nothing, so the completion check is paused.
	/// </summary>
	private bool _locked = false;
	public GameObject repairsMeter;

	private Status status;
	private Timable timable;
	private float time;

	private GameObject healingEffect;

	private void Start()
	{
		status = this.gameObject.GetComponent<Status>();
		
		Vector3 hpMeterOffset = new Vector3(0, 3, 0);
		repairsMeter = (GameObject)Instantiate(Resources.Load("Prefabs/ui/Panel (timerBar)"));
		repairsMeter.transform.parent = UISystem.instance.statusDisplayContainer.transform;
		repairsMeter.transform.ResetLocalRTS();
		repairsMeter.name = "GameObject (repairsMeter)";
		UIVipDiaplayable.create(status._id, VipShortenMode.CapitalRepair, repairsMeter.transform);
		
		WorldObjectTrackable tracker = repairsMeter.GetComponent<WorldObjectTrackable>();
		tracker.target = this.transform;
		tracker.offset = hpMeterOffset;
		
		// If the repair already finished, the component removes itself; OnDestroy then destroys
		// the meter that was just created.
		if(TimeSystem.timeInPast(status.subSystemBuilt)){
			Destroy(this);
			return;
		}

		refresh(false);

		SceneSystem.DATA.vipSystem.onPlayerDataRefresh += refreshFromVip;
	}

	private void refreshFromVip(VipSystem vipSystem)
	{
		refresh(true);
	}

	private void Update()
	{
		if(locked) return;

		if(timable == null){
			return ;
		}

		// The timer must stay at zero or above for more than 0.5 s in a row before completion
		// fires; any negative reading resets the wait.
		if(timable.seconds >= 0){
			time += Time.deltaTime;
			if(time > 0.5f){
				playCompleteEffect();
				Destroy(this);
			}
		}else{
			time = 0.0f;
		}
	}

	public void playCompleteEffect()
	{
		if(healingEffect != null){
			healingEffect.GetComponent<EffectControllable>().stopParticles();
			Destroy(healingEffect,3f);
			healingEffect = null;
		}

		string path = "Prefabs/effects/Home/";
		string name = "Eff_Home_Healing_Complete";
		GameObject go = (GameObject)Instantiate( SceneSystem.ASSET.preLoadAsset( path+name, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES ) );
		go.name = name;
		go.transform.parent = this.gameObject.transform;
		go.transform.localPosition = Vector3.zero;
		Destroy(go, 3f);
		go = null;

		SoundSystem.playSE(47);
	}

	private void OnDestroy()
	{
		Destroy(repairsMeter);
		Destroy(timable);
		if(healingEffect != null){
			Destroy(healingEffect);
			healingEffect = null;
		}
		SceneSystem.DATA.vipSystem.onPlayerDataRefresh -= refreshFromVip;
	}

	public void refresh(bool force)
	{
		// force lets a VIP data refresh rebuild the timer even when the stored repair time has
		// passed.
		if(TimeSystem.timeInPast(status.subSystemBuilt) && !force){
			return;
		}

		UILabel durationLabel = repairsMeter.transform.FindChild<UILabel>("Label (time)");
		UISprite durationBar = repairsMeter.transform.FindChild<UISprite>("Foreground");
		// The Timable is added once and reused on later refreshes, so repeated calls only reset
		// its times.
		if(timable == null){
			timable = repairsMeter.AddComponent<Timable>();
		}
		timable.setNonDependant(status.subSystemBuilt, (int)status.recoveryTime,  durationLabel, durationBar);

		UISprite statusIcon = repairsMeter.transform.FindChild<UISprite>("Sprite (icon)");
		statusIcon.spriteName = "Common_Icon_Status_HP";
		
		// The looping healing effect is created only once; playCompleteEffect stops it and lets it
		// fade over 3 s.
		if(healingEffect == null){
			string path = "Prefabs/effects/Home/";
			string name = "Eff_Home_Healing";
			healingEffect = (GameObject)Instantiate( SceneSystem.ASSET.preLoadAsset( path+name, typeof(GameObject), AssetSystem.LoadAssetMode.RESOURCES ) );
			healingEffect.name = name;
			healingEffect.transform.parent = this.gameObject.transform;
			healingEffect.transform.localPosition = Vector3.zero;
			healingEffect.transform.localRotation = Quaternion.AngleAxis( 180f, Vector3.up );
			healingEffect.transform.localScale = Vector3.one;
		}
	}

	private static JSONNode getCapital(int id)
	{
		int index = 0;
		// During a replay the layout is read from a different slot of the data list than in normal
		// play.
		if(SceneSystem.isReplay){
			index = 15;
		}else{
			index = 1;
		}
		
		JSONNode layouts = SceneSystem.DATA.dataList[index][0]["layout"];
		JSONNode layout = null;
		for(int i=0;i<layouts.Count;i++){
			if(layouts[i]["id"].AsInt == id){
				layout = layouts[i];
				break;
			}
		}
		return layout;
	}

	public static float getCapitalMaxHealth(int id)
	{
		JSONNode layout = getCapital(id);
		if(layout == null) return 0f;

		StructureLevel lvData = StructureMap.getLevel(id, layout["level"].AsInt);
		return (int)lvData.health;
	}

	/// <summary>
	/// <para>参照されているプレイヤーデータから、指定されたIDのCapitalのヘルスを割り出す</para>
	/// </summary>
	public static float getCapitalHealth(int id)
	{
		JSONNode layout = getCapital(id);
		if(layout == null) return 0f;
		
		string d = layout["subSystemBuilt"];
		StructureLevel lvData = StructureMap.getLevel(id, layout["level"].AsInt);
		int repairTimeLimit = (int)lvData.recoveryTime;

		DateTime start = TimeSystem.parseDateTime(d);
		DateTime end = TimeSystem.UtcNow;
		// subSystemBuilt is when the repair completes, so the time left is negative and is divided
		// by a negative limit. Example: with a 600 s recovery and 150 s left, percent is 25 and
		// the result is 75% of max health.
		TimeSpan limit = TimeSpan.FromSeconds( -repairTimeLimit );
		TimeSpan diff = end - start;
		float diffSeconds = (float)diff.TotalSeconds;
		float limSeconds = (float)limit.TotalSeconds;

		// With a zero recovery time repairs are instant, so no damage percentage remains.
		float percent = limSeconds != 0 ? diffSeconds / limSeconds * 100 : 0;
		// After completion diffSeconds is positive, so percent goes negative and is clamped to 0,
		// which means full health.
		if (percent < 0) {
			percent = 0;
		} else if (percent > 100) {
			percent = 100;
		}
		return ( 100 - percent ) * (int)lvData.health / 100;
	}

	public static float getCapitalHealthPercent(int id)
	{
		JSONNode layout = getCapital(id);
		if(layout == null) return 0f;
		
		string d = layout["subSystemBuilt"];
		StructureLevel lvData = StructureMap.getLevel(id, layout["level"].AsInt);
		int repairTimeLimit = (int)lvData.recoveryTime;
		DateTime start = TimeSystem.parseDateTime(d);
		DateTime end = TimeSystem.UtcNow;
		TimeSpan limit = TimeSpan.FromSeconds( -repairTimeLimit );
		TimeSpan diff = end - start;
		float diffSeconds = (float)diff.TotalSeconds;
		float limSeconds = (float)limit.TotalSeconds;
		
		float percent = limSeconds != 0 ? diffSeconds / limSeconds * 100 : 0;
		if (percent < 0) {
			percent = 0;
		} else if (percent > 100) {
			percent = 100;
		}
		return ( 100 - percent );
	}

	public static float getCapitalRemainingHealth(int id, int level)
	{
		StructureLevel lvData = StructureMap.getLevel(id, level);
		int health = (int)lvData.health;
		float p = getCapitalHealthPercent(id);
		return health * p / 100;
	}

	public static float getCapitalHealthPercentByHealth(int id, float health)
	{
		JSONNode layout = getCapital(id);
		StructureLevel lvData = StructureMap.getLevel(id, layout["level"].AsInt);
		return 100 * health / (int)lvData.health;
	}

	public static string setCapitalRepairDate(float health, float maxHealth = 0)
	{
		int index = 0;
		if(SceneSystem.isReplay){
			Debug.LogWarning("use REPLAY_PLAYER_DATA");
			index = 15;
		}else{
			index = 1;
		}
		
		int capital = ShipSelectable.SELECTED_CAPITAL;
		int lv = 1;
		int timeLimit = 0;
		string d = TimeSystem.addTimeToNow(0, 0, 0, 0);
		JSONNode layouts = SceneSystem.DATA.dataList[index][0]["layout"];
		for(int i=0;i<layouts.Count;i++){
			if(layouts[i]["id"].AsInt == capital){
				lv = layouts[i]["level"].AsInt;
				break;
			}
		}

		StructureLevel lvData = StructureMap.getLevel(capital, lv);

		timeLimit = (int)lvData.recoveryTime;

		if(maxHealth == 0){
			maxHealth = (int)lvData.health;
		}
		// Example: 300 of 1000 health with a 600 s recovery gives 30 percent and 600 - floor(180)
		// = 420 seconds of repair left, returned as the string "420".
		float percent = 100 * health / maxHealth;
		int timeRemaining = timeLimit - (int)Mathf.Floor(timeLimit * percent / 100);
		d = "" + timeRemaining;

		return d;
	}

	private static Status addStatus(GameObject go, int id)
	{
		Status stat = go.GetComponent<Status>();
		if(stat == null){
			stat = go.AddComponent<Status>();
		}
		stat.id = id;
		stat._id = SceneSystem.DATA.getObjectIDFromID(id);
		stat.alliance = Status.TYPE_PLAYER;
		stat.refresh();
		return stat;
	}

	public static void displayRepairsOption(int id, int mode)
	{
		GameObject panelObject = UISystem.instance.panelPopup;
		DiamondUsable diamond = panelObject.GetComponent<DiamondUsable>();
		// A popup that already has a DiamondUsable in the same mode is left alone.
		if(diamond != null && diamond.mode == mode){
			return ;
		}
		diamond = GameObject.Find("Panel (uiElements)").GetComponent<UISystem>().panelPopup.AddComponent<DiamondUsable>();
		diamond.gameObject.SetActive(true);
		Status stat = CapitalRepairsSystem.addStatus(diamond.gameObject, id);
		// The hidden timer mirrors the capital's repair end time and survives completion, so the
		// diamond option can read the remaining time.
		Timable time = diamond.gameObject.AddComponent<Timable>();
		time.destroyOnComplete = false;
		time.built = stat.subSystemBuilt;
		time.nonDisplayable = true;
		Buildable build = diamond.gameObject.AddComponent<Buildable>();
		build.refresh();
		diamond.setTargetAndMode(mode, diamond.gameObject);
	}

	public static void updateCapitalHealthUI(GameObject capitalHealthUI, bool forceZero=false)
	{
		int capitalID = ShipSelectable.SELECTED_CAPITAL;
		if(capitalHealthUI != null){
			UISprite typeIcon = capitalHealthUI.transform.FindChild<UISprite>("Sprite (icon)");
			typeIcon.spriteName = UISystem.structureIconFromID(capitalID);
			UILabel hpPercent = capitalHealthUI.transform.FindChild<UILabel>("GameObject (health)/Label (percent)");
			UISprite hpBar = capitalHealthUI.transform.FindChild<UISprite>("GameObject (health)/Sprite (healthBar)");
			// forceZero shows 0% regardless of the stored repair time; a null UI object is
			// ignored.
			if(forceZero){
				hpPercent.text = "0%";
				hpBar.fillAmount = 0f;
			}else{
				hpPercent.text = Mathf.Round(getCapitalHealthPercent(capitalID)) + "%";
				hpBar.fillAmount = getCapitalHealthPercent(capitalID)/100;
			}
		}
	}

	public bool locked{
		set{
			this._locked = value;
			// Unlocking rebuilds the timer and effect from the current status, unless the repair
			// has already ended.
			if(!value){
				refresh(false);
			}
		}
		
		get{
			return this._locked;
		}
	}

}
