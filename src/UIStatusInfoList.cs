/*
 * Builds the rows of a status panel for one object id and hands them to a UIStatusList component
 * added to the same GameObject in Awake. getStatusOptions picks which stats to show for an id. For
 * each stat, updateStatusViews gathers an icon name, a value text from createStatusViewText, a
 * bonus text from createStatusViewAddText, a localized label and a localized detail text whose
 * placeholders formattingDetailText fills. The bonus text comes from element-board powers and the
 * VIP resource rate. The bonus text also sets existBonus, and in upgrade or skill-upgrade
 * subclasses it decides which rows are kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIStatusInfoList : MonoBehaviour {
	/// <summary>
	/// Reset to false at the start of every updateStatusViews call and set true when at least one
	/// row produced a non-empty bonus text.
	/// </summary>
	public bool existBonus { get; private set; }

	/// <summary>
	/// Each value names one kind of row. The three dictionaries below map it to an icon name, a
	/// label key and a detail key. BeamAttack and SplashAttack have no entries in any of them and
	/// are used only to fill bonus placeholders in formattingDetailText.
	/// </summary>
	protected enum StatusViewType {
		HitPoint,
		StockpileResource1,
		StockpileResource2,
		StockpileResource3,
		StockpileRefinaryResource1,
		StockpileRefinaryResource2,
		StockpileRefinaryResource3,
		ProductionResource1,
		ProductionResource2,
		ProductionResource3,
		Damage,
		Attack,
		AttackSpeed,
		DPS,
		SplashDPS,
		BeamDPS,
		LazerDPS,
		FiveShotAttack,
		Defence,
		MoveSpeed,
		AttackRange,
		Stun,
		ShipCapacity,
		Energy,
		EnergyCost,
		DronesReleased,
		Duration,
		EffectDuration,
		AttackUp,
		MoveUp,
		HitPointUp,
		Exp,
		BeamAttack,
		SplashAttack,
	}

	/// <summary>
	/// Icon names are passed to the row unchanged, unlike the two key tables below, which go
	/// through Localizable.parse. Several stats share one icon, such as every attack and DPS kind.
	/// </summary>
	private Dictionary<StatusViewType, string> iconDictionary = new Dictionary<StatusViewType, string>()
	{
		{ StatusViewType.HitPoint, "Common_Icon_Status_HP" },
		{ StatusViewType.StockpileResource1, "Common_Icon_Resource_01" },
		{ StatusViewType.StockpileResource2, "Common_Icon_Resource_02" },
		{ StatusViewType.StockpileResource3, "Common_Icon_Resource_03" },
		{ StatusViewType.StockpileRefinaryResource1, "Common_Icon_Resource_01" },
		{ StatusViewType.StockpileRefinaryResource2, "Common_Icon_Resource_02" },
		{ StatusViewType.StockpileRefinaryResource3, "Common_Icon_Resource_03" },
		{ StatusViewType.ProductionResource1, "Common_Icon_Resource_01" },
		{ StatusViewType.ProductionResource2, "Common_Icon_Resource_02" },
		{ StatusViewType.ProductionResource3, "Common_Icon_Resource_03" },
		{ StatusViewType.Damage, "Common_Icon_Status_Atk" },
		{ StatusViewType.Attack, "Common_Icon_Status_Atk" },
		{ StatusViewType.AttackSpeed, "Icon(attackFrequency)" },
		{ StatusViewType.DPS, "Common_Icon_Status_Atk" },
		{ StatusViewType.SplashDPS, "Common_Icon_Status_Atk" },
		{ StatusViewType.BeamDPS, "Common_Icon_Status_Atk" },
		{ StatusViewType.LazerDPS, "Common_Icon_Status_Atk" },
		{ StatusViewType.FiveShotAttack, "Common_Icon_Status_Atk" },
		{ StatusViewType.MoveSpeed, "Common_Icon_Status_TravelingSpeed" },
		{ StatusViewType.Defence, "Icon (DEF)" },
		{ StatusViewType.AttackRange, "Common_Icon_Status_AtkRange" },
		{ StatusViewType.Stun, "Common_Icon_Time" },
		{ StatusViewType.ShipCapacity, "Common_Icon_Status_ShipCapacity" },
		{ StatusViewType.Energy, "Common_Icon_Status_Energy" },
		{ StatusViewType.EnergyCost, "Common_Icon_Status_Energy" },
		{ StatusViewType.DronesReleased, "Common_Icon_Status_BurstSize" },
		{ StatusViewType.Duration, "Common_Icon_Time" },
		{ StatusViewType.EffectDuration, "Common_Icon_Time" },
		{ StatusViewType.AttackUp, "Common_Icon_Status_Atk" },
		{ StatusViewType.MoveUp, "Common_Icon_Status_TravelingSpeed" },
		{ StatusViewType.HitPointUp, "Common_Icon_Status_HP" },
		{ StatusViewType.Exp, "Common_Icon_Status_Exp" },
	};

	/// <summary>
	/// Localization keys for the row label. Variants of one stat share a key, for example the
	/// refinery stockpiles reuse the plain stockpile labels and all DPS kinds use STATUS_LABEL_DPS.
	/// </summary>
	private Dictionary<StatusViewType, string> prefixTextDictionary = new Dictionary<StatusViewType, string>()
	{
		{ StatusViewType.HitPoint, "STATUS_LABEL_HEALTH" },
		{ StatusViewType.StockpileResource1, "STATUS_LABEL_STOCKPILE_RESOURCE_1" },
		{ StatusViewType.StockpileResource2, "STATUS_LABEL_STOCKPILE_RESOURCE_2" },
		{ StatusViewType.StockpileResource3, "STATUS_LABEL_STOCKPILE_RESOURCE_3" },
		{ StatusViewType.StockpileRefinaryResource1, "STATUS_LABEL_STOCKPILE_RESOURCE_1" },
		{ StatusViewType.StockpileRefinaryResource2, "STATUS_LABEL_STOCKPILE_RESOURCE_2" },
		{ StatusViewType.StockpileRefinaryResource3, "STATUS_LABEL_STOCKPILE_RESOURCE_3" },
		{ StatusViewType.ProductionResource1, "STATUS_LABEL_PRODUCTION_RESOURCE_1" },
		{ StatusViewType.ProductionResource2, "STATUS_LABEL_PRODUCTION_RESOURCE_2" },
		{ StatusViewType.ProductionResource3, "STATUS_LABEL_PRODUCTION_RESOURCE_3" },
		{ StatusViewType.Damage, "STATUS_LABEL_DAMAGE" },
		{ StatusViewType.Attack, "STATUS_LABEL_ATTACK" },
		{ StatusViewType.AttackSpeed, "STATUS_LABEL_FIRERATE" },
		{ StatusViewType.DPS, "STATUS_LABEL_DPS" },
		{ StatusViewType.SplashDPS, "STATUS_LABEL_DPS" },
		{ StatusViewType.BeamDPS, "STATUS_LABEL_DPS" },
		{ StatusViewType.LazerDPS, "STATUS_LABEL_DPS" },
		{ StatusViewType.FiveShotAttack, "STATUS_LABEL_ATTACK" },
		{ StatusViewType.MoveSpeed, "STATUS_LABEL_SPEED" },
		{ StatusViewType.AttackRange, "STATUS_LABEL_RANGE" },
		{ StatusViewType.Stun, "STATUS_LABEL_DURATION" },
		{ StatusViewType.Defence, "STATUS_LABEL_DAMAGE_LIGHTEN" },
		{ StatusViewType.ShipCapacity, "STATUS_LABEL_SHIP_CAPACITY" },
		{ StatusViewType.Energy, "STATUS_LABEL_ENERGY" },
		{ StatusViewType.EnergyCost, "STATUS_LABEL_ENERGY_COST" },
		{ StatusViewType.DronesReleased, "STATUS_LABEL_DRONES_RELEASED" },
		{ StatusViewType.Duration, "STATUS_LABEL_DURATION" },
		{ StatusViewType.EffectDuration, "STATUS_LABEL_DURATION" },
		{ StatusViewType.AttackUp, "STATUS_LABEL_BOOST_ATTACK" },
		{ StatusViewType.MoveUp, "STATUS_LABEL_BOOST_SPEED" },
		{ StatusViewType.HitPointUp, "STATUS_LABEL_BOOST_HP" },
		{ StatusViewType.Exp, "STATUS_LABEL_EXP" },
	};

	/// <summary>
	/// Localization keys for the row description, read through getDetailText, which can swap in
	/// id-specific keys first. Unlike the labels, the DPS and refinery variants have distinct keys
	/// here, so their descriptions can differ.
	/// </summary>
	private Dictionary<StatusViewType, string> detailTextDictionary = new Dictionary<StatusViewType, string>()
	{
		{ StatusViewType.HitPoint, "STATUS_DETAIL_HEALTH" },
		{ StatusViewType.StockpileResource1, "STATUS_DETAIL_STOCKPILE_RESOURCE_1" },
		{ StatusViewType.StockpileResource2, "STATUS_DETAIL_STOCKPILE_RESOURCE_2" },
		{ StatusViewType.StockpileResource3, "STATUS_DETAIL_STOCKPILE_RESOURCE_3" },
		{ StatusViewType.StockpileRefinaryResource1, "STATUS_DETAIL_STOCKPILE_REFINERY_RESOURCE_1" },
		{ StatusViewType.StockpileRefinaryResource2, "STATUS_DETAIL_STOCKPILE_REFINERY_RESOURCE_2" },
		{ StatusViewType.StockpileRefinaryResource3, "STATUS_DETAIL_STOCKPILE_REFINERY_RESOURCE_3" },
		{ StatusViewType.ProductionResource1, "STATUS_DETAIL_PRODUCTION_RESOURCE_1" },
		{ StatusViewType.ProductionResource2, "STATUS_DETAIL_PRODUCTION_RESOURCE_2" },
		{ StatusViewType.ProductionResource3, "STATUS_DETAIL_PRODUCTION_RESOURCE_3" },
		{ StatusViewType.Damage, "STATUS_DETAIL_DAMAGE" },
		{ StatusViewType.Attack, "STATUS_DETAIL_ATTACK" },
		{ StatusViewType.AttackSpeed, "STATUS_DETAIL_FIRERATE" },
		{ StatusViewType.DPS, "STATUS_DETAIL_DPS" },
		{ StatusViewType.SplashDPS, "STATUS_DETAIL_DPS_SPLASH" },
		{ StatusViewType.BeamDPS, "STATUS_DETAIL_DPS_BEAM" },
		{ StatusViewType.LazerDPS, "STATUS_DETAIL_DPS_LASER" },
		{ StatusViewType.FiveShotAttack, "STATUS_DETAIL_ATTACK_SHOTS" },
		{ StatusViewType.MoveSpeed, "STATUS_DETAIL_SPEED" },
		{ StatusViewType.AttackRange, "STATUS_DETAIL_RANGE" },
		{ StatusViewType.Defence, "STATUS_DETAIL_DAMAGE_LIGHTEN" },
		{ StatusViewType.Stun, "STATUS_DETAIL_STUN" },
		{ StatusViewType.ShipCapacity, "STATUS_DETAIL_SHIP_CAPACITY" },
		{ StatusViewType.Energy, "STATUS_DETAIL_ENERGY" },
		{ StatusViewType.EnergyCost, "STATUS_DETAIL_ENERGY_COST" },
		{ StatusViewType.DronesReleased, "STATUS_DETAIL_DRONES_RELEASED" },
		{ StatusViewType.Duration, "STATUS_DETAIL_DURATION" },
		{ StatusViewType.EffectDuration, "STATUS_DETAIL_DURATION" },
		{ StatusViewType.AttackUp, "STATUS_DETAIL_BOOST_ATTACK_DRONE" },
		{ StatusViewType.MoveUp, "STATUS_DETAIL_BOOST_SPEED" },
		{ StatusViewType.HitPointUp, "STATUS_DETAIL_BOOST_HP_DRONE" },
		{ StatusViewType.Exp, "STATUS_DETAIL_EXP" },
	};

	/// <summary>
	/// Created in Awake, so updateStatusViews must not be called before this component's Awake has
	/// run.
	/// </summary>
	private UIStatusList statusList;

	void Awake()
	{
		this.statusList = gameObject.AddComponent<UIStatusList>();	
	}

	/// <summary>
	/// Returns the "+N" bonus text for a stat, or an empty string when no bonus applies or the stat
	/// has no case here. The caller treats that empty result as "no bonus".
	/// </summary>
	protected virtual string createStatusViewAddText(StatusViewType type, Status data)
	{
		ElementBoard elementBoard = SceneSystem.DATA.elementSystem.elementBoard;
		// idType is compared as a raw int below to choose which element-board power applies.
		int idtype = (int)data.idType;

		switch (type) {
			case StatusViewType.ProductionResource1:
			case StatusViewType.ProductionResource2:
			case StatusViewType.ProductionResource3:
			// The VIP gain rate and the element power are added as fractions and multiplied by the
			// hourly output. Example: 0.1 + 0.05 = 0.15, and 200 per hour gives "+30" with F0
			// rounding. Resource 3 gets only the VIP rate.
			float rate = SceneSystem.DATA.vipSystem.getResourceGainRate();
			if (type == StatusViewType.ProductionResource1) {
				rate += elementBoard.getElementPower(ElementType.Resource1ProductionUp);
			} else if (type == StatusViewType.ProductionResource2) {
				rate += elementBoard.getElementPower(ElementType.Resource2ProductionUp);
			}
			if (rate != 0.0f) {
				return string.Format("+{0:F0}", rate * data.resourcesPerHour);
			}
			break;
		  case StatusViewType.Damage:
			case StatusViewType.Attack:
			case StatusViewType.DPS:
			case StatusViewType.SplashDPS:
			case StatusViewType.BeamDPS:
			case StatusViewType.LazerDPS:
			case StatusViewType.FiveShotAttack:
			case StatusViewType.BeamAttack:
			case StatusViewType.SplashAttack:
			// The bonus fraction is chosen by object kind in this order: idType 3, then 5 or 8,
			// then idType 6 or id 59, then 1 or 4. Any other object keeps 0, so it shows no bonus.
			float addRate = 0.0f;
			if (idtype == 3) {
				addRate = elementBoard.getElementPower(ElementType.DroneAttackUp);
			} else if (idtype == 5 ||
					   idtype == 8) {
				addRate = elementBoard.getElementPower(ElementType.MineAttackUp);
			} else if (idtype == 6 ||
					   data.id == 59) {
				addRate = elementBoard.getElementPower(ElementType.TrurretAttackUp);
			} else if (idtype == 1 ||
			           idtype == 4) {
				addRate = elementBoard.getElementPower(ElementType.CapitalShipAttackUp);
			}
			if (addRate != 0.0f) {
				if (type == StatusViewType.Attack ||
				    type == StatusViewType.Damage) {
					return string.Format("+{0:0.#}", addRate * data.attack);
				} else if (type == StatusViewType.DPS) {
					return string.Format("+{0:0.#}", addRate * data.damagePerSecond);
				} else if (type == StatusViewType.LazerDPS) {
					// Applies the bonus fraction to the same formula createStatusViewText uses for
					// LazerDPS, so the bonus matches the displayed base value.
					return string.Format("+{0:0.##}", addRate * ((float)data.attack * (float)data.duration / (float)data.rate * 30));
				} else if (type == StatusViewType.BeamDPS) {
					// Example: attack1 4, attack3 8, rate 2, addRate 0.5 gives "+(1-2)".
					return string.Format("+({0:0.#}-{1:0.#})", ((float)data.attack1 / (float)data.rate) * addRate, ((float)data.attack3 / (float)data.rate) * addRate);
				} else if (type == StatusViewType.SplashDPS) {
					return string.Format("+{0:0.#}", addRate * (float)data.splashDamage / (float)data.rate);
				} else if (type == StatusViewType.FiveShotAttack) {
					return string.Format("+{0:0.#}", addRate * data.attack * 5);
				} else if (type == StatusViewType.BeamAttack) {
					return string.Format("+({0:0.#}-{1:0.#})", data.attack1 * addRate, data.attack3 * addRate);
				} else if (type == StatusViewType.SplashAttack) {
					return string.Format("+{0:0.#}", addRate * data.splashDamage);
				}
			}
			break;
				
			// idType 3 is tested before id 0, and every object not matched earlier falls back to
			// the structure HP bonus. That means HitPoint rows almost always look up some element
			// power.
			case StatusViewType.HitPoint:
			float addRateHealth = 0.0f;
			if (idtype == 3) {
				addRateHealth = elementBoard.getElementPower(ElementType.DroneHPUp);
			} else if (data.id == 0) {
				addRateHealth = elementBoard.getElementPower(ElementType.CommandCenterHPUp);
			} else if (idtype == 1) {
				addRateHealth = elementBoard.getElementPower(ElementType.CapitalShipHPUp);
			} else {
				addRateHealth = elementBoard.getElementPower(ElementType.StructureHPUp);
			}
			if (addRateHealth != 0.0f) {
				return string.Format("+{0:0.#}", addRateHealth * data.health);
			}
			break;
			default:
			break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Formats the base value of a stat from the Status fields. Stats without a case, such as Stun,
	/// Duration, AttackUp or Exp, return an empty string.
	/// </summary>
	protected virtual string createStatusViewText(StatusViewType type, Status data)
	{
		string text = string.Empty;
		Status status = data;
		switch (type) {
		case StatusViewType.HitPoint:
			text += status.health.value.ToString("0.#");
			break;

		case StatusViewType.StockpileResource1:
		case StatusViewType.StockpileRefinaryResource1:
			text += status.maxStorage1.ToString();
			break;

		case StatusViewType.StockpileResource2:
		case StatusViewType.StockpileRefinaryResource2:
			text += status.maxStorage2.ToString();
			break;

		case StatusViewType.StockpileResource3:
		case StatusViewType.StockpileRefinaryResource3:
			text += status.maxStorage3.ToString();
			break;

		case StatusViewType.ProductionResource1:
		case StatusViewType.ProductionResource2:
		case StatusViewType.ProductionResource3:
			text += status.resourcesPerHour.value.ToString("0.#");
			break;

		case StatusViewType.Damage:
		case StatusViewType.Attack:
			text += status.attack.value.ToString("0.#");
			break;

		case StatusViewType.AttackRange:
			text += status.range.value.ToString("0");
			break;

		case StatusViewType.AttackSpeed:
			text += status.rate.value.ToString("0.#");
			break;

		case StatusViewType.DPS:
			text += status.damagePerSecond.ToString("0.#");
			break;

		case StatusViewType.SplashDPS:
			// Splash damage divided by rate. Example: splashDamage 30 and rate 1.5 give "20".
			text += ((float)status.splashDamage / (float)status.rate).ToString("0.#");
			break;

		case StatusViewType.BeamDPS:
			// Shows a range. Example: attack1 4, attack3 8, rate 2 give "2-4".
			text += string.Format("{0:0.#}-{1:0.#}", ((float)status.attack1 / (float)status.rate), ((float)status.attack3 / (float)status.rate));
			break;

		case StatusViewType.LazerDPS:
			// Example: attack 10, duration 2, rate 0.5 gives 10 * 2 / 0.5 * 30 = 1200, formatted
			// with up to two decimals.
			text += ((float)status.attack * (float)status.duration / (float)status.rate * 30).ToString("0.##");
			break;

		case StatusViewType.Defence:
			text += status.defence.ToString()+"%";
			break;


		case StatusViewType.MoveSpeed:
			// Speed appears as a localized tier name, not a number.
			text += convertMoveSpeedToText(status.speed);
			break;

		case StatusViewType.ShipCapacity:
			// Ignores data and reads the current capital slot count from SceneSystem.DATA.
			text += SceneSystem.DATA.getCurrentCapitalSlotsAvailable().ToString();
			break;

		case StatusViewType.Energy:
			text += status.energy.ToString();
			break;

		case StatusViewType.EnergyCost:
			text += status.droneSize.ToString();
			break;

		case StatusViewType.DronesReleased:
			text += status.maxDrones.ToString();
			break;
		}
		return text;
	}

	/// <summary>
	/// Maps an object id to its ordered list of rows. Each call builds a fresh list, so callers may
	/// change it. An unlisted id yields an empty list, and then updateStatusViews sends an empty
	/// row set.
	/// </summary>
	protected virtual List<StatusViewType> getStatusOptions(int id)
	{
		StatusViewType[] options;
		switch (id) {
		case 0:
			// Read on every call, so the third stockpile row appears as soon as resource 3 is
			// unlocked and the view is refreshed.
			if (SceneSystem.DATA.didUnlockResource03()) {
				options = new StatusViewType[] {
					StatusViewType.HitPoint,
					StatusViewType.StockpileResource1,
					StatusViewType.StockpileResource2,
					StatusViewType.StockpileResource3,
				};
			} else {
				options = new StatusViewType[] {
					StatusViewType.HitPoint,
					StatusViewType.StockpileResource1,
					StatusViewType.StockpileResource2,
				};
			}
			break;

		case 100:
		case 101:
		case 102:
		case 103:
		case 104:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.DPS,
				StatusViewType.MoveSpeed,
				StatusViewType.AttackRange,
				StatusViewType.Energy,
			};
			break;

		case 2:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.StockpileRefinaryResource1,
				StatusViewType.ProductionResource1,
			};
			break;

		case 3:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.StockpileRefinaryResource2,
				StatusViewType.ProductionResource2,
			};
			break;

		case 4:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.StockpileRefinaryResource3,
				StatusViewType.ProductionResource3,
			};
			break;

		case 5:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
			};
			break;

		case 6:
			options = new StatusViewType[] {
				StatusViewType.ShipCapacity,
			};
			break;

		case 7:
		case 8:
		case 24:
		case 26:
		case 59:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.DPS,
				StatusViewType.AttackRange,
			};
			break;

		case 9:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.SplashDPS,
				StatusViewType.AttackRange,
			};
			break;

		case 25:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.BeamDPS,
				StatusViewType.AttackRange,
			};
			break;

		case 53:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.LazerDPS,
				StatusViewType.AttackRange,
			};
			break;

			case 58:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.Defence,
				StatusViewType.AttackRange,
			};
			break;

		case 13:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.DronesReleased,
				StatusViewType.AttackRange,
			};
			break;

		case 10:
		case 11:
		case 12:
		case 22:
		case 23:
		case 52:
		case 55:
		case 56:
		case 57:
		case 60:
		case 61:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.DPS,
				StatusViewType.MoveSpeed,
				StatusViewType.AttackRange,
				StatusViewType.EnergyCost,
			};
			break;

		case 14:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.StockpileResource1,
			};
			break;

		case 15:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.StockpileResource2,
			};
			break;

		case 16:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
				StatusViewType.StockpileResource3,
			};
			break;

		case 19:
		case 20:
		case 21:
		case 400:
		case 401:
		case 402:
			options = new StatusViewType[] {
				StatusViewType.Damage,
			};
			break;

		case 50:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
			};
			break;

		case 700:
			options = new StatusViewType[] {
				StatusViewType.HitPoint,
			};
			break;

		case 300:
			options = new StatusViewType[] {
				StatusViewType.Attack,
			};
			break;

		case 302:
			options = new StatusViewType[] {
				StatusViewType.Attack,
				StatusViewType.Stun,
			};
			break;

		case 303:
			options = new StatusViewType[] {
				StatusViewType.FiveShotAttack,
			};
			break;

		case 311:
			options = new StatusViewType[] {
				StatusViewType.EffectDuration,
				StatusViewType.AttackUp,
				StatusViewType.MoveUp,
			};
			break;

		case 312:
			options = new StatusViewType[] {
				StatusViewType.EffectDuration,
				StatusViewType.HitPointUp,
			};
			break;

		case 314:
			options = new StatusViewType[]
			{
				StatusViewType.DPS,
				StatusViewType.Duration,
				StatusViewType.MoveUp,
			};
			break;

		default:
			options = new StatusViewType[0];
			break;
		}

		return new List<StatusViewType>(options);
	}

	/// <summary>
	/// Picks the detail localization key. Ids 311 and 312 get a field-duration text for both
	/// duration kinds, and id 311 gets a drone-specific speed boost text. Every other case uses
	/// detailTextDictionary, whose indexer throws KeyNotFoundException for a type without an entry.
	/// </summary>
	private string getDetailText(StatusViewType t, int id)
	{
		if (t == StatusViewType.Duration || t == StatusViewType.EffectDuration) {
			if (id == 311 ||
			    id == 312) {
				return "STATUS_DETAIL_DURATION_FIELD";
			}
		}
		if (t == StatusViewType.MoveUp ) {
			if (id == 311) {
				return "STATUS_DETAIL_BOOST_SPEED_DRONE";
			}
		}

		return detailTextDictionary[t];
	}

	/// <summary>
	/// Rebuilds all rows for the given id and data and replaces the list's contents in one
	/// setDisplayItem call.
	/// </summary>
	public void updateStatusViews(int id, Status data)
	{
		this.existBonus = false;
		List<string[]> displayItems = new List<string[]>(); // icon, valueText, plusText, statusText, descriptionText
		foreach (StatusViewType t in getStatusOptions(id)) {
			// Upgrade and skill-upgrade lists keep only rows that have a bonus, while other lists
			// keep every row and only record whether a bonus exists.
			if ((this is UIStatusUpgradeList ||
				this is UISkillUpgradeList)) {

				// exp
				if (t == StatusViewType.Exp) {
					// Adds a null entry just before the Exp row is considered. The null goes in
					// whether or not the Exp row itself is then added.
					displayItems.Add(null);
				}
				// The bonus text is computed before the row is built because it decides whether
				// the row is kept.
				string addText = this.createStatusViewAddText(t, data);
				if (string.IsNullOrEmpty(addText) == false) {
					displayItems.Add( new string[] {
						iconDictionary[t],
						createStatusViewText(t, data),
						addText,
						Localizable.parse(prefixTextDictionary[t]),
						formattingDetailText(Localizable.parse(getDetailText(t, id)), data),
					});
					this.existBonus = true;
				}
			} else {
				// The bonus text is computed once here and reused both for existBonus and as the
				// row's plus text.
				string addText = this.createStatusViewAddText(t, data);
				if (string.IsNullOrEmpty(addText) == false) {
					this.existBonus = true;
				}
				displayItems.Add(new string[] {
					iconDictionary[t],
					createStatusViewText(t, data),
					addText,
					Localizable.parse(prefixTextDictionary[t]),
					formattingDetailText(Localizable.parse(getDetailText(t, id)), data),
				});
			}
		}
		this.statusList.setDisplayItem(displayItems);
	}

	/// <summary>
	/// Fills the detail text's placeholder tags from the Status. String.Replace swaps every
	/// occurrence of a tag, and a tag not found leaves the text unchanged. Bonus tags become empty
	/// when createStatusViewAddText finds no bonus.
	/// </summary>
	private string formattingDetailText(string text, Status status)
	{
		if (text.Contains("<attack>")) {
			text = text.Replace("<attack>", createStatusViewText(StatusViewType.Attack, status));
		}

		if (text.Contains("<attack_speed>")) {
			// The attack speed value gets the localized seconds suffix appended.
			text = text.Replace("<attack_speed>", createStatusViewText(StatusViewType.AttackSpeed, status) + Localizable.parse("TIME_SECOND"));
		}

		if (text.Contains("<attack_min>")) {
			text = text.Replace("<attack_min>", status.attack1.value.ToString("0.#"));
		}

		if (text.Contains("<attack_max>")) {
			text = text.Replace("<attack_max>", status.attack3.value.ToString("0.#"));
		}

		if (text.Contains("<duration>")) {
			text = text.Replace("<duration>", status.duration.value.ToString("0.#"));
		}

		if (text.Contains("<splash_damage>")) {
			text = text.Replace("<splash_damage>", status.splashDamage.value.ToString("0.#"));
		}

		if (text.Contains("<plus_bonus_attack>")) {
			// Uses the Attack, SplashAttack and BeamAttack bonus cases, which follow the object's
			// idType like the row bonus does.
			text = text.Replace("<plus_bonus_attack>", createStatusViewAddText(StatusViewType.Attack, status));
		}

		if (text.Contains("<plus_bonus_splash>")) {
			text = text.Replace("<plus_bonus_splash>", createStatusViewAddText(StatusViewType.SplashAttack, status));
		}

		if (text.Contains("<plus_bonus_beam_attack>")) {
			text = text.Replace("<plus_bonus_beam_attack>", createStatusViewAddText(StatusViewType.BeamAttack, status));
		}

		return text;
	}

	/// <summary>
	/// Buckets a raw speed into five tiers using lower bounds checked from highest down. Example:
	/// 2.8 fails 3.6 and 3.1 but passes 2.6, so it is tier 3. Anything below 2.1, including zero or
	/// negatives, is tier 1.
	/// </summary>
	public string convertMoveSpeedToText(float moveSpeed)
	{
		string text = string.Empty;
		if (moveSpeed >= 3.6f) {
			text = "STATUS_SPEED_TIER_5";
		} else if (moveSpeed >= 3.1f) {
			text = "STATUS_SPEED_TIER_4";
		} else if (moveSpeed >= 2.6f) {
			text = "STATUS_SPEED_TIER_3";
		} else if (moveSpeed >= 2.1f) {
			text = "STATUS_SPEED_TIER_2";
		} else {
			text = "STATUS_SPEED_TIER_1";
		}
		return Localizable.parse(text);
	}
}
