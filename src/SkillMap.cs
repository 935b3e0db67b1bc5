/*
 * Builds a table of skills and their per-level stats from the skill entries in SceneSystem.DATA,
 * then answers static lookups by id or name against it. initialize must run before any static
 * method, since all of them read through the instance it sets. Levels are stored in a zero-based
 * array while callers pass one-based level numbers, which getLevel converts and clamps.
 */
using UnityEngine;

public class SkillMap : MonoBehaviour {
	
	public SkillStatus[] skillStatusEntries;
	
	public static SkillMap instance;
	
	public void initialize() {
		
		instance = this;
		
		// One entry per JSON skill, in the data list's order.
		skillStatusEntries = new SkillStatus[SceneSystem.DATA.dataList[(int)DataSystem.DataType.Skill].Count];
		
		for(int i=0; i<SceneSystem.DATA.dataList[(int)DataSystem.DataType.Skill].Count; i++){
			
			SimpleJSON.JSONNode skill = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Skill][i];
			SimpleJSON.JSONNode levels = skill["levels"];
			
			string name = skill["name"];
			
			skillStatusEntries[i] = new SkillStatus();
			skillStatusEntries[i].id = skill["id"].AsInt;
			skillStatusEntries[i].name = name;
			skillStatusEntries[i].levels = new SkillLevel[levels.Count];
			skillStatusEntries[i].levelCap = skill["levelCap"].AsInt;
			
			for(int j=0; j<levels.Count; j++){
				
				// Levels are read by the string keys "1" to Count rather than by position, so each
				// skill's level object is expected to use those keys.
				SimpleJSON.JSONNode level = levels[(j+1).ToString()];
				SimpleJSON.JSONNode value = null;	
				
				skillStatusEntries[i].levels[j] = new SkillLevel();
				
				// The level number defaults to j + 1 and the name to the skill's; a "level" key
				// overrides the number.
				skillStatusEntries[i].levels[j].level = (j+1);
				skillStatusEntries[i].levels[j].name = name;
				
				// Each stat is copied only when its lookup is not null, so keys a level omits
				// leave that field at its default.
				if((value=level["level"]) != null) {				
					skillStatusEntries[i].levels[j].level = value.AsInt;
				}
				
				if((value=level["attack"]) != null) {				
					skillStatusEntries[i].levels[j].attack = value.AsFloat;
				}
				
				if((value=level["defence"]) != null) {				
					skillStatusEntries[i].levels[j].defence = value.AsFloat;
				}
				
				if((value=level["health"]) != null) {				
					skillStatusEntries[i].levels[j].health = value.AsFloat;
				}
				
				if((value=level["rate"]) != null) {				
					skillStatusEntries[i].levels[j].rate = value.AsFloat;
				}
				
				if((value=level["range"]) != null) {				
					skillStatusEntries[i].levels[j].range = value.AsFloat;
				}
				
				if((value=level["speed"]) != null) {				
					skillStatusEntries[i].levels[j].speed = value.AsFloat;
				}
				
				if((value=level["duration"]) != null) {				
					skillStatusEntries[i].levels[j].duration = value.AsFloat;
				}	
				
				if((value=level["effectDuration"]) != null) {				
					skillStatusEntries[i].levels[j].effectDuration = value.AsFloat;
				}		
				
				if((value=level["stock"]) != null) {				
					skillStatusEntries[i].levels[j].stock = value.AsInt;
				}	
				
				if((value=level["rechargeRate"]) != null) {				
					skillStatusEntries[i].levels[j].rechargeRate = value.AsFloat;
				}
				
				if((value=level["stun"]) != null) {				
					skillStatusEntries[i].levels[j].stun = value.AsFloat;
				}
				
				if((value=level["splashDamage"]) != null) {				
					skillStatusEntries[i].levels[j].splashDamage = value.AsFloat;
				}
				
				if((value=level["splashRange"]) != null) {				
					skillStatusEntries[i].levels[j].splashRange = value.AsFloat;
				}
				
				if((value=level["burnLength"]) != null) {				
					skillStatusEntries[i].levels[j].burnLength = value.AsFloat;
				}
				
				if((value=level["burnDamage"]) != null) {				
					skillStatusEntries[i].levels[j].burnDamage = value.AsFloat;
				}
				
				if((value=level["researchCost"]) != null) {				
					skillStatusEntries[i].levels[j].researchCost = value.AsInt;
				}
				
				if((value=level["useCost"]) != null) {				
					skillStatusEntries[i].levels[j].useCost = value.AsInt;
				}
				
				if((value=level["useMultiplier"]) != null) {				
					skillStatusEntries[i].levels[j].useMultiplier = value.AsInt;
				}
				
				if((value=level["researchTime"]) != null) {				
					skillStatusEntries[i].levels[j].researchTime = value.AsInt;
				}
				
				if((value=level["researchLevel"]) != null) {				
					skillStatusEntries[i].levels[j].researchLevel = value.AsInt;
				}
				
				if((value=level["researchExp"]) != null) {				
					skillStatusEntries[i].levels[j].researchExp = value.AsInt;
				}
				
				if((value=level["delay"]) != null) {				
					skillStatusEntries[i].levels[j].delay = value.AsFloat;
				}
				
				if((value=level["cool"]) != null) {				
					skillStatusEntries[i].levels[j].cool = (string)value;
				}
			}		
		}			
	}
	
	/// <summary>
	/// Returns the first entry whose id matches, or null when none does.
	/// </summary>
	public static SkillStatus getItemByIDAndLevel(int id, int level) {
		SkillStatus item = null;
		
		for(int i = 0; i < instance.skillStatusEntries.Length; i++) {
			if(instance.skillStatusEntries[i].id == id) {
				item = instance.skillStatusEntries[i];
				break;	
			}	
		}
		
		return item;
	}
	
	/// <summary>
	/// Compares names as strings and returns the first match, or null.
	/// </summary>
	public static SkillStatus getItemByNameAndLevel(string name, int level) {
		SkillStatus item = null;
		
		for(int i = 0; i < instance.skillStatusEntries.Length; i++) {
			if((string)instance.skillStatusEntries[i].name == name) {
				item = instance.skillStatusEntries[i];
				break;	
			}	
		}
		
		return item;
	}	
	
	/// <summary>
	/// Returns the first matching entry's level array, or null for an unknown id.
	/// </summary>
	public static SkillLevel[] getLevels(int id) {
		SkillLevel[] levels = null;
		
		for(int i = 0; i < instance.skillStatusEntries.Length; i++) {
			if(instance.skillStatusEntries[i].id == id) {
				levels = instance.skillStatusEntries[i].levels;
				break;	
			}	
		}
		
		return levels;
	}
	
	/// <summary>
	/// Level is one-based: with 3 levels, level 2 returns levels[1] and level 5 is clamped to
	/// levels[2]; level 0 or below logs and returns null, and a negative or unknown id also gives
	/// null.
	/// </summary>
	public static SkillLevel getLevel(int id, int level) {
		
		SkillLevel item = null;
		
		if(id < 0)
			return null;
		
		for(int i = 0; i < instance.skillStatusEntries.Length; i++) {
			if(instance.skillStatusEntries[i].id == id) {
				
				if((level-1) >= 0 && (level-1) <= instance.skillStatusEntries[i].levels.Length-1) {
					item = instance.skillStatusEntries[i].levels[(level-1)];
				}
				else if((level-1) > instance.skillStatusEntries[i].levels.Length-1) {
					item = instance.skillStatusEntries[i].levels[instance.skillStatusEntries[i].levels.Length-1];
				}
				else {
					Debug.Log(id + ", " + (level-1) + " is not valid.");
				}
				
				break;	
			}	
		}	
		
		return item;
	}
	
	/// <summary>
	/// The usable maximum is the smaller of the level count and levelCap: 5 levels with cap 3 gives
	/// 3; an unknown id gives 0.
	/// </summary>
	public static int getMaxLevel(int id) {
		
		int level = 0;
		
		for(int i = 0; i < instance.skillStatusEntries.Length; i++) {
			if(instance.skillStatusEntries[i].id == id) {			
				level = Mathf.Min(instance.skillStatusEntries[i].levels.Length, (int)instance.skillStatusEntries[i].levelCap);
				break;						
			}	
		}
		
		return level;
	}
		
	/// <summary>
	/// Returns the table array itself, so changes to its entries affect every later lookup.
	/// </summary>
	public static SkillStatus[] getItems() {
		return instance.skillStatusEntries;	
	}
		
}
