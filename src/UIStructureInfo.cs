/*
 * When the component starts, it creates an info panel under the status display container and pins
 * it to this object with WorldObjectTrackable. It fills the panel with the Status name and level.
 * For any alliance other than the player, it also shows health and damage. Destroying this
 * component's object also destroys the panel.
 */
using UnityEngine;

public class UIStructureInfo : MonoBehaviour {
	GameObject structureInfo;
	
	// Use this for initialization
	void Start () {
		structureInfo = Instantiate(SceneSystem.ASSET.preLoadAsset<GameObject>("Prefabs/ui/Panel (structureInfo)", AssetSystem.LoadAssetMode.RESOURCES)) as GameObject;
		structureInfo.transform.parent = UISystem.instance.statusDisplayContainer.transform;
		structureInfo.transform.localPosition = Vector3.zero;
		structureInfo.transform.localScale = Vector3.one;
		structureInfo.name = "GameObject (structureInfo)";
		
		var tracker = structureInfo.AddComponent<WorldObjectTrackable>();
		tracker.target = transform;
		
		var offsetC = structureInfo.transform.FindChild("Offset");
		var statusC = gameObject.GetComponent<Status>();
		
		var nameL = offsetC.FindChild<UILabel>("Label (name)");
		var levelL = offsetC.FindChild<UILabel>("Label (level)");
		
		nameL.text = statusC.name;
		
		var level = (int) statusC.level;
		
		// If the build time has not passed yet, the shown level is one lower (3 shows as 2). A
		// level that drops to 0 is shown as 1.
		if( ! TimeSystem.timeInPast(statusC.built))
		{
			level--;
		}
		
		if(level == 0)
		{
			level = 1;
		}
		
		levelL.text = Localizable.parse ("STATUS_LABEL_LEVEL") + " " + level.ToString ();
		
		var healthC = offsetC.FindChild("Label (health)");
		var damageC = offsetC.FindChild("Label (damage)");
		
		// For player-owned structures the health and damage labels are removed entirely instead of
		// just being hidden.
		if (statusC.alliance != Status.TYPE_PLAYER) {
			if (statusC.health <= 0) {
				healthC.gameObject.SetActive (false);
			} else {
				string health;
				var healthSystem = GetComponent<HealthSystem>();

				if (SceneSystem.isTitanAssault ) {
					// Current health is floored, but a floor of 0 or less falls back to the
					// ceiling. So 0.4 health shows as 1, not 0, while the unit is still alive.
					int currentUIHealth = Mathf.FloorToInt(healthSystem.health);
					if (currentUIHealth <= 0) currentUIHealth = Mathf.CeilToInt(healthSystem.health);
					health = string.Format("{0} : {1} / {2}", Localizable.parse ("STATUS_LABEL_HEALTH"), currentUIHealth, healthSystem.maxHealth);
				} else {
					health = string.Format("{0} : {1}", Localizable.parse ("STATUS_LABEL_HEALTH"), healthSystem.maxHealth);
				}
				healthC.GetComponent<UILabel>().text = health;
			}
			
			// The damage label is hidden only when the four attack values sum to 0 or less.
			if (statusC.attack + statusC.attack1 + statusC.attack2 + statusC.attack3 <= 0) {
				damageC.gameObject.SetActive (false);
			} else {
				damageC.GetComponent<UILabel>().text = string.Format("{0} : {1}", Localizable.parse ("STATUS_LABEL_DPS"), createDPSString(statusC));
			}
		} else {
			Destroy(healthC.gameObject);
			Destroy(damageC.gameObject);
		}
	}
	
	void Update() {
	}
	
	void OnDestroy () {
		Destroy(structureInfo);
	}
	
	/// <summary>
	/// Each attack value is scaled by (1 + factor), where the factor is the enemy element board's
	/// power for this structure's id type. The factor stays 0 when there is no board or the type
	/// has no match.
	/// </summary>
	string createDPSString (Status status)
	{
		var dpsText = string.Empty;
		
		float elementForceFactor = 0f;
		var enemyForceBoard = BattleSystem.instance.enemyElementBoard;

		if (enemyForceBoard != null) {
			switch (status.idType) {
			case Status.ID_TYPE_CAPITAL :
				elementForceFactor = enemyForceBoard.getElementPower(ElementType.CapitalShipAttackUp);
				break;
			case Status.ID_TYPE_DRONE :
				elementForceFactor = enemyForceBoard.getElementPower(ElementType.DroneAttackUp);
				break;
			case Status.ID_TYPE_TURRET :
				elementForceFactor = enemyForceBoard.getElementPower(ElementType.TrurretAttackUp);
				break;
			case Status.ID_TYPE_MINE :
				elementForceFactor = enemyForceBoard.getElementPower(ElementType.MineAttackUp);
				break;
			default :
				break;
			}
		}
		
		switch (status.id) {
			// Shows a range, attack1/rate to attack3/rate, both scaled. With attack1 10, attack3
			// 20, rate 2 and factor 0.5, the result is "7.5-15".
			case Status.ID_TURRET_5 :
                float reloadtime = (float)status.attack1 + (float)status.attack1 * elementForceFactor;
                float timecost = (float)status.attack3 + (float)status.attack3 * elementForceFactor;
                dpsText += 
				string.Format("{0:0.#}-{1:0.#}", reloadtime/(float)status.rate, timecost/(float)status.rate);
				break;
			case Status.ID_TURRET_7 :
				// Scaled attack times duration, divided by rate, times 30. With attack 2, duration
				// 3, rate 6 and factor 0, that is 2*3/6*30 = "30".
				float attackPower = (float)status.attack + (float)status.attack * elementForceFactor;
				dpsText += (attackPower * (float)status.duration / (float)status.rate * 30f).ToString("0.##");
				break;
			default :
				dpsText += (status.damagePerSecond + (status.damagePerSecond * elementForceFactor)).ToString("0.#");
				break;
		}

		return dpsText;
	}
}
