/*
 * Holds one skill's id, name, level cap and per-level stats in SafeInt, SafeFloat and SafeString
 * fields, filled by SkillMap.
 */
using UnityEngine;

[System.Serializable]
public class SkillStatus {
	public SafeInt id; 
	public SafeString name; 
	public SkillLevel[] levels;
	public SafeInt levelCap;	
}

[System.Serializable]
public class SkillLevel {
	public SafeInt level;
	public SafeString name;
	public SafeFloat attack;
	public SafeFloat defence;
	public SafeFloat health;
	public SafeFloat rate;
	public SafeFloat range;
	public SafeFloat speed;
	public SafeFloat effectDuration;
	public SafeFloat duration;
	public SafeInt stock;
	public SafeFloat rechargeRate;
	public SafeFloat stun;
	public SafeFloat splashDamage;
	public SafeFloat splashRange;
	public SafeFloat burnLength;
	public SafeFloat burnDamage;
	public SafeInt useCost;
	public SafeInt useMultiplier;
	public SafeInt researchCost;
	public SafeInt researchTime;
	public SafeInt researchLevel;
	public SafeInt researchExp;
	public SafeFloat delay;
	public SafeString cool;
	
	/// <summary>
	/// Divides attack by rate: attack 20 with rate 0.5 gives 40; a zero rate gives infinity, or NaN
	/// when attack is also 0.
	/// </summary>
	public float damagePerSecond {
		get {
			return (float)attack / (float)rate;
		}
	}
}
