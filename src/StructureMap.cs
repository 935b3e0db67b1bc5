/*
 * Builds an in-memory table of structure stats from the loaded structure JSON and answers lookups
 * on it through static methods. initialize copies each structure node into a StructureStatus and
 * each of its level nodes into a StructureLevel, keeping the JSON order. It also sets the static
 * instance that the lookups read, so it must run before them. Until then instance is null and the
 * lookups throw NullReferenceException, except getLevel with a negative id, which returns null
 * first. The id and name lookups scan the array linearly and stop at the first match.
 */
using UnityEngine;
using SimpleJSON;

//Gets the status of the Structure through comparing ID an Level

[System.Serializable]
public class StructureStatus
{
	/// <summary>
	/// This is the key for every id-based lookup. If two entries share an id, only the earliest in
	/// the array is ever returned.
	/// </summary>
	public SafeInt id;
	public SafeString name;
	/// <summary>
	/// Position j holds level j+1 unless the node overrides it, so callers reach level number n at
	/// index n - 1.
	/// </summary>
	public StructureLevel[] levels;
	/// <summary>
	/// This may disagree with levels.Length. getMaxLevel reports the smaller of the two, and
	/// getLevel answers requests past the array with its last entry.
	/// </summary>
	public SafeInt levelCap;
}

/// <summary>
/// Stats for one level of one structure. initialize assigns a field only when the level node
/// carries its key, so a stat absent from the JSON keeps whatever the field holds after
/// construction.
/// </summary>
[System.Serializable]
public class StructureLevel
{
	/// <summary>
	/// Level numbers start here, matching the j + 1 numbering in initialize and the level - 1
	/// indexing in getLevel.
	/// </summary>
	public const int FIRST_LEVEL = 1;
	public SafeInt level;
	public SafeString name;
	public SafeInt resource1;
	public SafeInt resource2;
	public SafeInt resource3;
	public SafeInt maxStorage1;
	public SafeInt maxStorage2;
	public SafeInt maxStorage3;
	public SafeInt reqScLvForUp;
	public SafeInt reqSBLvForUp;
	public SafeInt quantity;
	public SafeInt reqScLvforQty;
	public SafeInt health;
	public SafeFloat attack;
	public SafeFloat attack1;
	public SafeFloat attack2;
	public SafeFloat attack3;
	public SafeFloat defence;
	public SafeFloat rate;
	public SafeFloat range;
	public SafeFloat range2;
	public SafeFloat splashDamage;
	public SafeFloat splashRange;
	public SafeFloat speed;
	public SafeInt buildTime;
	public SafeInt buildExp;
	public SafeInt gridSize;
	public SafeInt researchCost;
	public SafeInt researchTime;
	public SafeInt researchLevel;
	public SafeInt maxDrones;
	public SafeInt droneSize;
	public SafeInt dronesUnlocked;
	public SafeInt carriersUnlocked;
	public SafeInt resourcesPerHour;
	public SafeInt playerLevel;
	public SafeInt skills;
	public SafeInt researchExp;
	public SafeInt deployCost;
	public SafeInt recoveryTime;
	public SafeInt recoveryCost;
	public SafeFloat size;
	public SafeFloat duration;
	public SafeInt energy;
	public SafeInt elementLevel;
	public SafeString debug;

	/// <summary>
	/// Divides attack by rate, so attack 30 and rate 1.5 give 20. Because this is float division, a
	/// rate of 0 gives infinity, or NaN when attack is also 0.
	/// </summary>
	public float damagePerSecond
	{
		get
		{
			return (float)attack / (float)rate;
		}
	}
}

public class StructureMap : MonoBehaviour {
	public StructureStatus[] structureStatusEntries;
	/// <summary>
	/// This is set by initialize rather than by a Unity callback, so a StructureMap that was never
	/// initialized is not what the static methods read.
	/// </summary>
	public static StructureMap instance;

	//--------------------------------------------------
	//Initialize the entries
	//--------------------------------------------------
	public void initialize(){
		instance = this;
		// The array length equals the number of structure nodes, and slot i holds node i, so
		// lookups see entries in JSON order.
		structureStatusEntries = new StructureStatus[SceneSystem.DATA.dataList[(int)DataSystem.DataType.Structure].Count];

		int structureCount = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Structure].Count;
		for (int i = 0; i < structureCount; i++) 
		{
			JSONNode				structureNode			= SceneSystem.DATA.dataList[(int)DataSystem.DataType.Structure][i];
			string					structureName			= (string)	structureNode ["name"];
			JSONNode				levelsNode				=			structureNode ["levels"];

			structureStatusEntries[i]					= new StructureStatus ();
			structureStatusEntries[i].id				= (SafeInt) structureNode["id"].AsInt;
			structureStatusEntries[i].name				= (SafeString) structureName;
			structureStatusEntries[i].levels			= new StructureLevel[levelsNode.Count];
			structureStatusEntries[i].levelCap			= (SafeInt) structureNode["levelCap"].AsInt;


			for(int j = 0; j < levelsNode.Count; j++) 
			{
				// Level nodes are fetched by the keys "1", "2" and so on up to the node count. For
				// example, 3 level nodes are read as "1", "2" and "3", and a node under any other
				// key is skipped. A key missing from that sequence yields a level whose stats stay
				// unset.
				string lvl = (j+1).ToString ();
				JSONNode		levelNode		= levelsNode [lvl];

				JSONNode jsonResult = null;

				structureStatusEntries[i].levels[j] = new StructureLevel ();
				// Level defaults to its one-based position and name to the structure's name, so
				// both are set even when the node lacks those keys.
				structureStatusEntries[i].levels[j].level			= (SafeInt) (j+1);
				structureStatusEntries[i].levels[j].name			= (SafeString) structureName;


				//Converter
				if ((jsonResult = levelNode["level"]) != null)
				{
					// An explicit level key replaces the position-based default, so the stored
					// level number can differ from the array slot. getLevel still picks by slot.
					structureStatusEntries[i].levels[j].level = (SafeInt)jsonResult.AsInt;
				}
				// The remaining stats follow one pattern: assign only when the key is present,
				// parsing with AsInt or AsFloat to match the field's Safe type.
				if ((jsonResult = levelNode["resource1"]) != null)
				{
					structureStatusEntries[i].levels[j].resource1 = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["resource2"]) != null)
				{
					structureStatusEntries[i].levels[j].resource2 = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["resource3"]) != null)
				{
					structureStatusEntries[i].levels[j].resource3 = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["maxStorage1"]) != null)
				{
					structureStatusEntries[i].levels[j].maxStorage1 = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["maxStorage2"]) != null)
				{
					structureStatusEntries[i].levels[j].maxStorage2 = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["maxStorage3"]) != null)
				{
					structureStatusEntries[i].levels[j].maxStorage3 = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["reqScLvForUp"]) != null)
				{
					structureStatusEntries [i].levels [j].reqScLvForUp = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["reqSBLvForUp"]) != null)
				{
					structureStatusEntries [i].levels [j].reqSBLvForUp = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["quantity"]) != null)
				{
					structureStatusEntries [i].levels [j].quantity = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["reqScLvforQty"]) != null)
				{
					structureStatusEntries [i].levels [j].reqScLvforQty = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["health"]) != null)
				{
					structureStatusEntries [i].levels [j].health = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["attack"]) != null)
				{
					structureStatusEntries [i].levels [j].attack = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["attack1"]) != null)
				{
					structureStatusEntries [i].levels [j].attack1 = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["attack2"]) != null)
				{
					structureStatusEntries [i].levels [j].attack2 = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["attack3"]) != null)
				{
					structureStatusEntries [i].levels [j].attack3 = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["defence"]) != null)
				{
					structureStatusEntries [i].levels [j].defence = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["rate"]) != null)
				{
					structureStatusEntries [i].levels [j].rate = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["range"]) != null)
				{
					structureStatusEntries [i].levels [j].range = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["range2"]) != null)
				{
					structureStatusEntries [i].levels [j].range2 = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["splashDamage"]) != null)
				{
					structureStatusEntries [i].levels [j].splashDamage = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["splashRange"]) != null)
				{
					structureStatusEntries [i].levels [j].splashRange = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["speed"]) != null)
				{
					structureStatusEntries [i].levels [j].speed = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["buildTime"]) != null)
				{
					structureStatusEntries [i].levels [j].buildTime = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["buildExp"]) != null)
				{
					structureStatusEntries [i].levels [j].buildExp = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["gridSize"]) != null)
				{
					structureStatusEntries [i].levels [j].gridSize = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["researchCost"]) != null)
				{
					structureStatusEntries [i].levels [j].researchCost = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["researchTime"]) != null)
				{
					structureStatusEntries [i].levels [j].researchTime = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["researchLevel"]) != null)
				{
					structureStatusEntries [i].levels [j].researchLevel = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["maxDrones"]) != null)
				{
					structureStatusEntries [i].levels [j].maxDrones = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["dronesSize"]) != null)
				{
					structureStatusEntries [i].levels [j].droneSize = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["dronesUnlocked"]) != null)
				{
					structureStatusEntries [i].levels [j].dronesUnlocked = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["carriersUnlocked"]) != null)
				{
					structureStatusEntries [i].levels [j].carriersUnlocked = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["resourcesPerHour"]) != null)
				{
					structureStatusEntries [i].levels [j].resourcesPerHour = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["playerLevel"]) != null)
				{
					structureStatusEntries [i].levels [j].playerLevel = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["skills"]) != null)
				{
					structureStatusEntries [i].levels [j].skills = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["researchExp"]) != null)
				{
					structureStatusEntries [i].levels [j].researchExp = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["deployCost"]) != null)
				{
					structureStatusEntries [i].levels [j].deployCost = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["recoveryTime"]) != null)
				{
					structureStatusEntries [i].levels [j].recoveryTime = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["recoveryCost"]) != null)
				{
					structureStatusEntries [i].levels [j].recoveryCost = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["size"]) != null)
				{
					structureStatusEntries [i].levels [j].size = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["duration"]) != null)
				{
					structureStatusEntries [i].levels [j].duration = (SafeFloat)jsonResult.AsFloat;
				}
				if ((jsonResult = levelNode["energy"]) != null)
				{
					structureStatusEntries [i].levels [j].energy = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["elementLevel"]) != null)
				{
					structureStatusEntries[i].levels[j].elementLevel = (SafeInt)jsonResult.AsInt;
				}
				if ((jsonResult = levelNode["debug"]) != null)
				{
					// ToString of a string value gives its bare text.
					structureStatusEntries[i].levels[j].debug = (SafeString)jsonResult.ToString ();
				}

			}
		}
	}


	//Get structure level by ID and Level - Can not use this for Odyssey Challenge Units
	public  static StructureStatus getItemByIDAndLevel(int id, int level){
		// Returns the first entry whose id equals the argument, with all its levels, or null when
		// none matches. The caller picks the level from that entry.
		StructureStatus structStatus = null;
		int len = instance.structureStatusEntries.Length;

		for (int i = 0; i < len; i++) {
			if(instance.structureStatusEntries[i].id == id){
				structStatus = instance.structureStatusEntries[i];
				break;
			}
		}
		return structStatus;
	}

	//Get structure level by name and Level - Can not use this for Odyssey Challenge Units
	public  static StructureStatus getItemByNameAndLevel(string name, int level){
		// Same search keyed by name. The SafeString is cast to string and compared with ==, which
		// is ordinal and case-sensitive, so "Barracks" does not match "barracks".
		StructureStatus structStatus = null;
		int len = instance.structureStatusEntries.Length;

		for (int i = 0; i < len; i++) {
			if((string)instance.structureStatusEntries[i].name == name){
				structStatus = instance.structureStatusEntries[i];
				break;
			}
		}
		return structStatus;
	}


	public  static StructureLevel[] getLevels(int id){
		// Returns the entry's own levels array rather than a copy, so changing its elements
		// changes the shared table. Returns null when no entry has the id.
		StructureLevel[] results = null;
		int len = instance.structureStatusEntries.Length;

		for (int i = 0; i < len; i++) {
			if(instance.structureStatusEntries[i].id == id){
				results = instance.structureStatusEntries[i].levels;
				break;
			}
		}

		return results;
	}

	//Get structure level by path Level -----IMPORTANT---------
	//*** BECAREFUL of ODYSSEY units that has no levels defined in DB
	public  static StructureLevel getLevel(int id, int level){
		StructureLevel structLevel = null;

		// A negative id returns null before instance is read, so this path does not depend on
		// initialize having run.
		if (id < 0) { //abort invalid ID (enemy)
			return null;
		}

		int len = instance.structureStatusEntries.Length;

		for (int i = 0; i < len; i++) {
			if(instance.structureStatusEntries[i].id == id){

				// Picks a level in order. It takes the exact slot when 1 <= level <= length,
				// otherwise the only level if there is just one, otherwise the last level when the
				// request is past the end. With 3 levels, level 2 gives index 1 and level 5 gives
				// index 2. With 1 level, level 0 or 9 gives index 0.
				if (level - 1 >= 0 && level-1 <= instance.structureStatusEntries[i].levels.Length -1) {
				
					structLevel = instance.structureStatusEntries[i].levels[level-1];
				}
				else if(instance.structureStatusEntries[i].levels.Length == 1) {
					structLevel = instance.structureStatusEntries[i].levels[0];
				}
				else if (level-1 > instance.structureStatusEntries[i].levels.Length -1) { //when level cap is above the levels confs in db (eg: Special Barracks)
					structLevel = instance.structureStatusEntries[i].levels[instance.structureStatusEntries[i].levels.Length - 1];
				}
				else {
					// Reached when level is below 1 and the entry has zero or several levels; the
					// result stays null.
					Debug.Log(id + ", " + (level-1) + " is not valid." );
				}
				break;
			}
		}
		return structLevel;

	}


	// Gets the max level by structure ID.
	public  static int getMaxLevel(int id){
		int result = 0;
		int len = instance.structureStatusEntries.Length;

		for (int i = 0; i < len; i++) {
			if(instance.structureStatusEntries[i].id == id){
				int maxLevel = instance.structureStatusEntries[i].levels.Length;
				// The usable maximum is the smaller of the defined level count and levelCap. For
				// example, 10 levels with cap 8 give 8, and 3 levels with cap 5 give 3. An unknown
				// id leaves the result at 0.
				result = Mathf.Min(maxLevel,(int)instance.structureStatusEntries[i].levelCap);
				break;
			}
		}
		return result;
	}
	

	public  static StructureStatus[] getItems(){
		// Hands back the live array, so callers see, and can replace, entries of the shared table.
		return instance.structureStatusEntries;
	}
}
