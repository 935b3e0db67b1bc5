/*
 * Builds the "+N" increase text shown beside each row of a structure's upgrade view. It looks up
 * the current and next StructureLevel and formats the difference in the field that matches the row
 * type. A plus sign is put in front unless the result is empty or zero. An extra Exp row is
 * appended, which shows the experience the next level grants rather than a difference.
 */
using System.Collections.Generic;

public class UIStatusUpgradeList : UIStatusInfoList {
	protected override string createStatusViewAddText(StatusViewType type, Status status)
	{
		string value = string.Empty;
		// At or above max level there is no next level, so every row gets an empty string.
		if(status.level >= status.maxLevel) return value;
		
		int id = status.id;
		StructureLevel currentLevel = StructureMap.getLevel(id, status.level);
		StructureLevel nextLevel = StructureMap.getLevel(id, status.level + 1);
		
		string result = string.Empty;
		switch (type)
		{
		case StatusViewType.HitPoint :
			// The format 0.# keeps at most one decimal, so a rise from 100 to 112.5 gives 12.5.
			result = ( nextLevel.health - currentLevel.health ).ToString("0.#");
			break;
			
		case StatusViewType.StockpileResource1:
		case StatusViewType.StockpileRefinaryResource1:
			result = ( nextLevel.maxStorage1 - currentLevel.maxStorage1).ToString();
			break;

		case StatusViewType.StockpileResource2:
		case StatusViewType.StockpileRefinaryResource2:
			result = ( nextLevel.maxStorage2 - currentLevel.maxStorage2 ).ToString();
			break;
			
		case StatusViewType.StockpileResource3:
		case StatusViewType.StockpileRefinaryResource3:
			result = ( nextLevel.maxStorage3 - currentLevel.maxStorage3 ).ToString();
			break;
		
		case StatusViewType.ProductionResource1:
		case StatusViewType.ProductionResource2:
		case StatusViewType.ProductionResource3:
			result = ( nextLevel.resourcesPerHour - currentLevel.resourcesPerHour ).ToString("0.#");
			break;

		case StatusViewType.Damage:
		case StatusViewType.Attack :
			result = ( nextLevel.attack - currentLevel.attack ).ToString("0.#");
			break;
			
		case StatusViewType.AttackRange :
			result = ( nextLevel.range - currentLevel.range ).ToString("0.#");
			break;
			
		case StatusViewType.AttackSpeed :
			result = ( nextLevel.rate - currentLevel.rate ).ToString("0.#");
			break;
			
		case StatusViewType.DPS :
			result = (nextLevel.damagePerSecond - currentLevel.damagePerSecond ).ToString("0.#");
			break;
			
		case StatusViewType.SplashDPS :
			// This is splash damage divided by rate at each level. Going from 20/2 to 30/2 gives
			// 5.
			result = ( (float)nextLevel.splashDamage/(float)nextLevel.rate - (float)currentLevel.splashDamage/(float)currentLevel.rate ).ToString("0.#");
			break;

		case StatusViewType.BeamDPS :
			// Shows a range: the change in attack1 and the change in attack3, each divided by
			// rate, for example 1-3.
			result = string.Format("{0:0.#}-{1:0.#}", (float)nextLevel.attack1/(float)nextLevel.rate - (float)currentLevel.attack1/(float)currentLevel.rate, (float)nextLevel.attack3/(float)nextLevel.rate - (float)currentLevel.attack3/(float)currentLevel.rate);
			break;
			
		case StatusViewType.LazerDPS :
			// Attack times duration, divided by rate and multiplied by 30, is compared between
			// levels and shown with up to two decimals.
			result = ( (float)nextLevel.attack * (float)nextLevel.duration / (float)nextLevel.rate * 30.0f - (float)currentLevel.attack * (float)currentLevel.duration / (float)currentLevel.rate * 30.0f ).ToString("0.##");
			break;
		
		case StatusViewType.MoveSpeed :
			// The "0" is filtered below, so this row always ends up empty.
			result = "0";
			break;

		case StatusViewType.Defence :
            // The percent sign means a zero change reads 0%, which is also filtered below.
            result = (nextLevel.defence - currentLevel.defence).ToString() + "%";
			break;

		case StatusViewType.ShipCapacity :
			result = (SceneSystem.DATA.getCapitalSlotsAvailable(status.level + 1) - SceneSystem.DATA.getCapitalSlotsAvailable(status.level)).ToString();
			break;

		case StatusViewType.Energy :
			result = ( nextLevel.energy - currentLevel.energy ).ToString();
			break;
			
		case StatusViewType.EnergyCost :
			result = ( nextLevel.droneSize - currentLevel.droneSize ).ToString();
			break;
			
		case StatusViewType.DronesReleased :
			result = ( nextLevel.maxDrones - currentLevel.maxDrones ).ToString();
			break;

		case StatusViewType.Exp :
			// Mine-data and drone IDs show the next level's research experience, and all others
			// show its build experience. Neither value is a difference.
			if(Status.getIDType(id) == Status.ID_TYPE_MINE_DATA || Status.getIDType(id) == Status.ID_TYPE_DRONE )
			{
				result = nextLevel.researchExp.ToString ();
			}
			else
			{
				result = nextLevel.buildExp.ToString ();
			}
			break;

		}

		// Zero changes, with or without a percent sign, and row types outside the switch give an
		// empty string. A change below 0.05 formats as 0 under 0.# and is dropped as well.
		if(result != "0" && !string.IsNullOrEmpty(result) && result != "0%")
		{
			value += "+";
			value += result;
		}

		return value;
	}

	protected override List<StatusViewType> getStatusOptions (int id)
	{
		List<StatusViewType> list = base.getStatusOptions (id);
		
		// Exp goes after whatever rows the base returns for this id.
		list.Add(StatusViewType.Exp);
		
		return list;
	}
}
