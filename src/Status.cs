/*
 * Holds the identity and stats of one structure, unit or skill in the scene, filled from two
 * sources: the per-side layout entries in SceneSystem.DATA.dataList, which give the instance's
 * level, build timestamps, lock state and experience, and the StructureMap or SkillMap tables,
 * which give the stats for an id at a level. alliance and isAliment must hold their final values
 * before a load, because every loader picks its dataList slot from them. propogateUsingID or
 * propogateStatus finds the layout entry, then syncLevelFromConvertedID corrects the level for
 * mines, then floodStructureData or floodSkillData copies the level's stats. refresh repeats the
 * load for an instance that already has an _id and then raises onRefreshed. Every live instance
 * sits in a static set from Awake until OnDestroy, and static helpers map ids to categories and
 * localized text.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One component per game object. Its identity fields come from a layout JSON entry, and its stat
/// fields are overwritten in bulk whenever the instance is loaded again.
/// </summary>
public class Status : MonoBehaviour
{
    /// <summary>
    /// When true, each loader reads from a different dataList slot: 20 instead of the normal player
    /// slot, and 3 instead of 2 for the enemy side.
    /// </summary>
    public bool isAliment = false;
    public bool isHidden = false;

    /// <summary>
    /// Compared against alliance to choose the dataList slot. An alliance that matches neither
    /// value, such as the default -1, leaves each loader on its own default slot.
    /// </summary>
    public const int TYPE_PLAYER = 0;
    public const int TYPE_ENEMY = 1;
    
    private SafeString _subSystemBuilt = (SafeString)"";

	public const int MISSILE_SPEED = 20;

	/// <summary>
	/// Stands for "no id". floodStructureData and floodSkillData skip the max-level lookup when the
	/// id equals it. ID_SKILL_0 and NONE_UPGRADABLE share the same value of -1.
	/// </summary>
	public const int NO_ID = -1;
    /// <summary>
    /// These numbers must equal the "id" values in the layout JSON and the keys of the level
    /// tables. getIDType, the three text lookups and allPlayerSideIDs all switch on them, so a new
    /// id has to be added to each of those places that should know about it.
    /// </summary>
    public const int ID_SPACE_STATION 		= 0;
	public const int ID_RESOURCE_1 				= 2;
	public const int ID_RESOURCE_2 				= 3;
	[Obsolete("The structure ID is missing number.")]
	public const int ID_RESOURCE_3 				= 4;
	public const int ID_RESEARCH_LAB 			= 5;
	public const int ID_SHIP_BAY 				= 6;
	[Obsolete("The structure ID is missing number.")]
	public const int ID_TURRET_1 				= 7;
    public const int ID_TURRET_2 				= 8;
    public const int ID_TURRET_3 				= 9;
    public const int ID_TURRET_4                = 24;
    public const int ID_TURRET_5                = 25;
    [Obsolete("The structure ID is missing number.")]
    public const int ID_TURRET_6                = 26;
    public const int ID_TURRET_7                = 53;
    public const int ID_DRONE_1					= 10;
	public const int ID_DRONE_2					= 11;
    public const int ID_DRONE_3                 = 12;
    public const int ID_DRONE_4                 = 22;
    public const int ID_DRONE_5                 = 23;
    public const int ID_DRONE_6                 = 52;
    public const int ID_DRONE_7                 = 55;
    public const int ID_DRONE_8                 = 56;
    public const int ID_DRONE_9                 = 57;
    public const int ID_DRONE_10                = 60;
    public const int ID_DRONE_11                = 61;
	public const int ID_DRONE_BASE 				= 13;
	public const int ID_STORAGE_1               = 14;
    public const int ID_STORAGE_2 				= 15;
	public const int ID_STORAGE_3 				= 16;
	[Obsolete("The structure ID is missing number.")]
	public const int ID_RADAR 					= 17;
	[Obsolete("The structure ID is missing number.")]
	public const int ID_MINE_1					= 19;
    public const int ID_MINE_2 					= 20;
	public const int ID_MINE_3 					= 21;
	[Obsolete("The structure ID is missing number.")]
	public const int ID_MINE_DATA_1				= 400;
	/// <summary>
	/// convertID maps the mine ids 19, 20 and 21 to these values, and the stat tables and mine
	/// levels are looked up under them.
	/// </summary>
	public const int ID_MINE_DATA_2				= 401;
	public const int ID_MINE_DATA_3				= 402;
	public const int ID_ALLIANCE_HALL 			= 50;
	public const int ID_SHIELD_PLATFORM 		= 51;
    public const int ID_ANTI_CAPITAL            = 54;
    public const int ID_BARRIER   				= 58;
    public const int ID_PREDATOR 			    = 59;
    public const int ID_ONCE_SHIELD             = 62;
    public const int ID_ALIEN_WEAPON_GENERATOR  = 63;
    public const int ID_SANCTUARY               = 64;
	public const int ID_CAPITAL_1				= 100;
	public const int ID_CAPITAL_2				= 101;
	public const int ID_CAPITAL_3				= 102;
    public const int ID_CAPITAL_4				= 103;
    public const int ID_CAPITAL_5				= 104;
    public const int ID_BOSS_CAPITAL_1          = 600;
    public const int ID_NEUTRAL					= 200;
	public const int ID_TA_CORE					= 500;
	public const int ID_TA_SHIELD_GENERATOR		= 501;
	public const int ID_TA_ENERGY_UNIT_S		= 502;
	public const int ID_TA_ENERGY_UNIT_M		= 503;
	public const int ID_TA_ENERGY_UNIT_L		= 504;
    public const int ID_ELEMENT_REFINERY	    = 700;

    //^ ============= Skills =============
    public const int ID_SKILL_0					= -1;
    /// <summary>
    /// Skill ids fall in the 300 range and are routed to SkillMap instead of StructureMap. From
    /// ID_SKILL_14 onward the name suffixes and values no longer step together: ID_SKILL_14 is 312
    /// and ID_SKILL_15 is 314. The switches below refer to the names.
    /// </summary>
    public const int ID_SKILL_1					= 300;
    public const int ID_SKILL_2					= 301;
    public const int ID_SKILL_3					= 302;
    public const int ID_SKILL_4					= 303;
    public const int ID_SKILL_5					= 304;
    public const int ID_SKILL_6					= 305;
    public const int ID_SKILL_7					= 306;
    public const int ID_SKILL_8					= 307;
    public const int ID_SKILL_9					= 308;
    public const int ID_SKILL_10				= 309;
    public const int ID_SKILL_11				= 310;
    public const int ID_SKILL_12				= 311;
    public const int ID_SKILL_14				= 312;
    public const int ID_SKILL_15				= 314;
    public const int ID_SKILL_16				= 315;
    //$ ===================================

    public const int NONE_UPGRADABLE 			= -1;
	/// <summary>
	/// Results of getUpgradableStatus, which only ever returns UPGRADABLE,
	/// UPGRADE_PLAYER_LEVEL_TOO_LOW, UPGRADE_SC_LEVEL_TOO_LOW or UPGRADE_MAX_LEVEL_REACHED. The
	/// result is stored in upgradable.
	/// </summary>
	public const int UPGRADABLE					= 0;
	public const int UPGRADE_PLAYER_LEVEL_TOO_LOW = 1;
	public const int UPGRADE_SC_LEVEL_TOO_LOW 	= 2;
	public const int UPGRADE_MAX_LEVEL_REACHED 	= 3;
	public const int UPGRADE_SB_LEVEL_TOO_LOW 	= 4;
	
	/// <summary>
	/// Category codes. getIDType only produces NONE, CAPITAL, DRONE, SKILL, MINE, TURRET, RESOURCE
	/// and MINE_DATA.
	/// </summary>
	public const int ID_TYPE_NONE 				= 0;
	public const int ID_TYPE_CAPITAL 			= 1;
	public const int ID_TYPE_CARRIER 			= 2;
	public const int ID_TYPE_DRONE 				= 3;
	public const int ID_TYPE_SKILL 				= 4;
	public const int ID_TYPE_MINE 				= 5;
	public const int ID_TYPE_TURRET 			= 6;
	public const int ID_TYPE_RESOURCE 			= 7;
    public const int ID_TYPE_MINE_DATA          = 8;
    public const int ID_TYPE_DECORATION         = 9;
    public const int ID_TYPE_BUG                = 10;

    /// <summary>
    /// Backing store for built. Writing the built property also refreshes the cached builtDateTime,
    /// but only when the new string differs from the stored one.
    /// </summary>
    private SafeString _built 					= (SafeString)"1970-01-01 00:00:00";
    private SafeString _aliment                 = (SafeString)"";

    /// <summary>
    /// Raised by refresh after a reload, with this instance as the argument. OnDestroy clears it,
    /// so subscribers are never called on a destroyed component.
    /// </summary>
    public event Action<Status> onRefreshed;

    public SafeString uniqueID                  = (SafeString)"";
    /// <summary>
    /// Returns the level actually in effect. At level 1 or below the stored level is returned as
    /// is. Above that, a built time that is not yet in the past means an upgrade is still running,
    /// so the previous level is reported. The loaders pass this value, not level, into the stat
    /// lookup.
    /// </summary>
    public int currentLevel                     {
                                                    get
                                                    {
                                                        if(level <= 1)
                                                        {
                                                            return level;
                                                        }
                                                        else
                                                        {
                                                            // Example: level 5 with builtDateTime still in the
                                                            // future returns 4. Once that time has passed, it
                                                            // returns 5.
                                                            if (TimeSystem.timeInPast(builtDateTime))
                                                            {
                                                                return level;
                                                            }
                                                            else
                                                            {
                                                                return level - 1;
                                                            }
                                                        }
                                                    }
                                                }
    /// <summary>
    /// Starts at -1, which matches neither TYPE_PLAYER nor TYPE_ENEMY, so slot selection falls back
    /// to each method's default until the owner sets it.
    /// </summary>
    public SafeInt alliance 					= (SafeInt)(-1);
    /// <summary>
    /// Position of this instance's entry in the chosen layout array. At -1 it is unknown, so
    /// propogateUsingID searches for it. Once it is set, propogateUsingID reads that position
    /// directly without checking the entry's id.
    /// </summary>
    public SafeInt layoutIndex                  = (SafeInt)(-1);
    /// <summary>
    /// Per-instance key from the layout JSON. It tells apart entries that share an id, and refresh
    /// refuses to run while it is empty.
    /// </summary>
    public SafeString _id                       = (SafeString)"";
    public SafeInt id 							= (SafeInt)(-1);           
    public SafeString name                      = (SafeString)"unknown structure";
    /// <summary>
    /// Level as stored in the layout. It may be ahead of currentLevel while an upgrade is in
    /// progress. syncLevelFromConvertedID may overwrite it for mines.
    /// </summary>
    public SafeInt level                        = (SafeInt)1;
    /// <summary>
    /// Station level needed to upgrade, copied from the level table. getUpgradableStatus treats -1
    /// here as "already at max".
    /// </summary>
    public SafeInt reqScLvForUp                 = (SafeInt)0;
    public SafeInt reqSBLvForUp                 = (SafeInt)0;
    public SafeInt quantity                     = (SafeInt)0;
    public SafeInt reqScLvforQty                = (SafeInt)0;
    public SafeFloat health 					= (SafeFloat)0;
    public SafeFloat attack 					= (SafeFloat)0;
    public SafeFloat attack1 					= (SafeFloat)0;
	public SafeFloat attack2 					= (SafeFloat)0;
	public SafeFloat attack3 					= (SafeFloat)0;
	public SafeFloat defence 					= (SafeFloat)0;
	public SafeFloat range 						= (SafeFloat)0;
	public SafeFloat range2 					= (SafeFloat)0;
	public SafeFloat rate 						= (SafeFloat)0;
	public SafeFloat duration					= (SafeFloat)0;
    public SafeFloat effectDuration             = (SafeFloat)0;
    public SafeFloat size                       = (SafeFloat)0;
	public SafeFloat stun 						= (SafeFloat)0;
	public SafeFloat splashDamage				= (SafeFloat)0;
	public SafeFloat splashRange				= (SafeFloat)0;
	public SafeFloat burnLength					= (SafeFloat)0;
	public SafeFloat burnDamage					= (SafeFloat)0;
	public SafeFloat recharge					= (SafeFloat)0;
	public SafeInt stock 						= (SafeInt)0;
	public SafeFloat speed 						= (SafeFloat)0;
	public SafeString updated                   = (SafeString)"";
	public SafeInt subSystemID					= (SafeInt)0;
	public SafeInt subSystemAmount				= (SafeInt)0;
	public SafeInt playerLevel                  = (SafeInt)0;
    public SafeInt buildExp 					= (SafeInt)0;
    public SafeInt maxLevel 					= (SafeInt)0;
    public SafeInt useCost 						= (SafeInt)1;
    public SafeInt useMultiplier				= (SafeInt)0;
    public SafeFloat resourcesPerHour			= (SafeFloat)0;
	public SafeInt resource1Cost				= (SafeInt)0;
	public SafeInt resource2Cost				= (SafeInt)0;
	public SafeInt resource3Cost				= (SafeInt)0;
	public SafeInt maxStorage1 					= (SafeInt)0;
	public SafeInt maxStorage2 					= (SafeInt)0;
	public SafeInt maxStorage3 					= (SafeInt)0;
	public SafeInt maxDrones					= (SafeInt)0;
	public SafeInt droneSize					= (SafeInt)0;
	public SafeInt buildTime					= (SafeInt)0;
    /// <summary>
    /// Holds one of the upgrade result codes. It is recomputed at the end of each stat copy.
    /// </summary>
    public SafeInt upgradable 					= (SafeInt)0;
    /// <summary>
    /// Category code from getIDType, rewritten on every stat copy.
    /// </summary>
    public SafeInt idType						= (SafeInt)0;
    public SafeInt researchExp					= (SafeInt)0;
    public SafeInt recoveryTime					= (SafeInt)0;
    public SafeInt recoveryCost					= (SafeInt)0;
    public SafeInt locked						= (SafeInt)0;
    public SafeFloat delay						= (SafeFloat)0;
    public SafeString cool						= (SafeString)"0";
    public SafeInt taPoint						= (SafeInt)0;
    public SafeString debug                     = (SafeString)"";
    public SafeInt energy                       = (SafeInt)0;
    public SafeInt elementLevel                 = (SafeInt)0;

    /// <summary>
    /// Static registry of every live Status, shared across all instances and scenes. Awake adds an
    /// instance and OnDestroy removes it.
    /// </summary>
    private static HashSet<Status> statusList = new HashSet<Status>();

    /// <summary>
    /// Registers the instance. The DATA check only logs a warning: nothing follows it, and loading
    /// happens later through the propogate methods.
    /// </summary>
    private void Awake()
    {
        if(statusList.Contains(this))
        {
            Debug.LogWarning("already list in status", gameObject);
        }
        else
        {
            statusList.Add(this);
        }

        if (SceneSystem.DATA == null)
        {
            Debug.LogWarning("No data to parse");
            return;
        }
    }

    /// <summary>
    /// Drops every subscriber before leaving the registry, so the static set and the event keep no
    /// reference to a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        onRefreshed = null;

        if(statusList.Contains(this))
        {
            statusList.Remove(this);
        }
    }

    /// <summary>
    /// Loads a structure when dataType is ID_TYPE_NONE. For ID_TYPE_SKILL it only logs an error,
    /// and for any other dataType it only stores the id. The layout entry is found through
    /// layoutIndex if already known, otherwise by _id, otherwise by id for drones and capitals
    /// only. After that, mine levels are synced and stats are copied for currentLevel.
    /// </summary>
    public void propogateUsingID(int dataType, int id)
    {
        this.id = (SafeInt)id;

        if(dataType == Status.ID_TYPE_NONE)
        {
            // Chooses the dataList slot: 1 for the player's own base, 2 when visiting or for the
            // enemy side, 15 (the value of ID_STORAGE_2) in replays, and 20 or 3 when isAliment is
            // set. Example: alliance 0, not aliment, not a replay, visiting gives 2.
            int index = 1;

            if (alliance == TYPE_PLAYER)
            {
                if(!isAliment)
                {
                    // In replays the slot number is taken from the ID_STORAGE_2 constant, which is
                    // 15.
                    if (SceneSystem.isReplay)
                    {
                        index = ID_STORAGE_2;
                    }
                    else if(SceneSystem.isVisit)
                    {
                        index = 2; // visiting enemy structures
                    }
                    else
                    {
                        index = 1; // my structure
                    }
                }
                else
                {
                    // Player-side instances with isAliment set read slot 20, whatever the replay
                    // or visit state.
                    index = 20;
                }
            }
            else if(alliance == TYPE_ENEMY)
            {
                if(!isAliment)
                {
                    index = 2;
                }
                else
                {
                    index = 3;
                }
            }

            if (layoutIndex == -1)
            {
                //has to resort to _id in case where the uniqueID might be the same on both sides with different alliance
                if(_id != "")
                {
                    // Linear scan over the layout, matching the stored _id and keeping the first
                    // hit. Its index is cached so later loads skip the search.
                    for(int i=0; i<SceneSystem.DATA.dataList[index][0]["layout"].Count; ++i)
                    {
                        if(SceneSystem.DATA.dataList[index][0]["layout"][i]["_id"].ToString() == _id)
                        {
                            layoutIndex = i;
                            _id = SceneSystem.DATA.dataList[index][0]["layout"][i]["_id"].ToString();
                            level = SceneSystem.DATA.dataList[index][0]["layout"][i]["level"].AsInt;
                            built = SceneSystem.DATA.dataList[index][0]["layout"][i]["built"].ToString();
                            locked = SceneSystem.DATA.dataList[index][0]["layout"][i]["locked"].AsInt;
                            aliment = SceneSystem.DATA.dataList[index][0]["layout"][i]["aliment"];
                            buildExp = SceneSystem.DATA.dataList[index][0]["layout"][i]["buildExp"].AsInt;
                            updated = SceneSystem.DATA.dataList[index][0]["layout"][i]["updated"].ToString();
                            break;
                        }
                    }

                }
                else if (getIDType(id) == Status.ID_TYPE_DRONE || getIDType(id) == Status.ID_TYPE_CAPITAL)
                {
                    // Without an _id, only drones and capitals are matched by id, and the first
                    // entry with that id wins. For every other type with no _id and no
                    // layoutIndex, the fields keep their previous values before the stat copy.
                    for (int i = 0; i < SceneSystem.DATA.dataList[index][0]["layout"].Count; ++i)
                    {
                        if (SceneSystem.DATA.dataList[index][0]["layout"][i]["id"].AsInt == id)
                        {
                            layoutIndex = i;
                            _id = SceneSystem.DATA.dataList[index][0]["layout"][i]["_id"].ToString();

                            // In titan assault, enemy-slot levels come from the enemy data's
                            // taStructuresLevel map, keyed by the id as a string (for example
                            // "500"). An id missing from that map gets level 1.
                            if (SceneSystem.isTitanAssault && index == 2)
                            {
                                if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"][id.ToString()] != null)
                                {
                                    level = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"][id.ToString()].AsInt;
                                }
                                else
                                {
                                    level = 1;
                                }
                            }
                            else
                            {
                                level = SceneSystem.DATA.dataList[index][0]["layout"][i]["level"].AsInt;
                            }

                            built = SceneSystem.DATA.dataList[index][0]["layout"][i]["built"].ToString();
                            locked = SceneSystem.DATA.dataList[index][0]["layout"][i]["locked"].AsInt;
                            aliment = SceneSystem.DATA.dataList[index][0]["layout"][i]["aliment"];
                            break;
                        }
                    }
                }
            }
            else
            {
                // Fast path using the cached position. Only this path loads the sub-system fields
                // and taPoint. buildExp and updated are read only when the entry carries a
                // non-empty _id.
                _id = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["_id"].ToString();
                if (SceneSystem.isTitanAssault && index == 2)
                {
                    if (SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"] != null && SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"][id.ToString()] != null)
                    {
                        level = SceneSystem.DATA.dataList[(int)DataSystem.DataType.Enemy][0]["taStructuresLevel"][id.ToString()].AsInt;
                    }
                    else
                    {
                        level = 1;
                    }
                }
                else
                {
                    level = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["level"].AsInt;
                }

                built = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["built"];
                subSystemID = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["subSystemID"].AsInt;
                subSystemBuilt = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["subSystemBuilt"];
                subSystemAmount = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["subSystemAmount"].AsInt;
                locked = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["locked"].AsInt;
                aliment = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["aliment"];

                if (_id != "")
                {
                    buildExp = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["buildExp"].AsInt;
                    updated = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["updated"].ToString();
                }

                if (SceneSystem.isTitanAssault && index == 2)
                {
                    // Titan assault point value of this enemy structure, taken from the entry's
                    // "point" field.
                    taPoint = SceneSystem.DATA.dataList[index][0]["layout"][(int)layoutIndex]["point"].AsInt;
                }
            }

            // The level sync has to run before the stat copy, because for a mine it replaces
            // level, and currentLevel, which is used for the lookup, depends on it.
            syncLevelFromConvertedID();
            floodStructureData(id, currentLevel);
        }
        else if(dataType == Status.ID_TYPE_SKILL)
        {
            // Skills are not loaded through this path. propogateStatus handles them through
            // floodSkillData.
            Debug.LogError("error");
        }
    }

    /// <summary>
    /// Loads the instance identified by both id and _id from its side's layout. Each null check
    /// returns early, before any field is touched, and the id and _id assignments stay in place.
    /// Finally it routes skills to SkillMap and everything else to StructureMap.
    /// </summary>
    public void propogateStatus(int id, string _id)
    {
        this.id = (SafeInt)id;
        this._id = (SafeString)_id;

		// Same slot choice as in propogateUsingID: player 1, visit 2, replay 15, aliment 20 or 3,
		// enemy 2.
		int index = 1;
		
		if (alliance == TYPE_PLAYER)
		{
            if (!isAliment)
            {
                if (SceneSystem.isReplay)
                {
                    index = ID_STORAGE_2;
                }
                else if (SceneSystem.isVisit)
                {
                    index = 2; // visiting enemy structures
                }
                else
                {
                    index = 1; // my structure
                }
            }
            else
            {
                index = 20;
            }
		}
        else if (alliance == TYPE_ENEMY)
        {
            if (!isAliment)
            {
                index = 2;
            }
            else
            {
                index = 3;
            }
        }

        // A missing list, slot, first record or layout ends the call before any stat copy, so the
        // previous stats stay.
        if (SceneSystem.DATA.dataList == null)
        {
            return;
        }

        if (SceneSystem.DATA.dataList[index] == null)
        {
            return;
        }

        if (SceneSystem.DATA.dataList[index][0] == null)
        {
            return;
        }
		
        if (SceneSystem.DATA.dataList[index][0]["layout"] == null)
        {
            return;
        }

        // The loop does not break. If several entries match both keys, the last one's values and
        // index are the ones kept.
        JSONNode layout = SceneSystem.DATA.dataList[index][0]["layout"].AsArray;
        JSONNode tempNode = null;

        for (int i=0; i<layout.Count; ++i)
        {
            JSONNode obj = layout[i].AsObject;

            // A match needs both the numeric id and the _id, so identical ids on different sides
            // or instances are kept apart.
            if (obj["id"].AsInt == id && obj["_id"].ToString() == _id)
            {
                level = obj["level"].AsInt;

                // Each optional field is copied only when present, so a missing field keeps the
                // instance's previous value.
                if ((tempNode = obj["built"]) != null)
                {
                    built = tempNode;
                }
                if ((tempNode = obj["subSystemID"]) != null)
                {
                    subSystemID = tempNode.AsInt;
                }
                if ((tempNode = obj["subSystemBuilt"]) != null)
                {
                    subSystemBuilt = tempNode;
                }
                if ((tempNode = obj["subSystemAmount"]) != null)
                {
                    subSystemAmount = tempNode.AsInt;
                }
                if ((tempNode = obj["buildExp"]) != null)
                {
                    buildExp = tempNode.AsInt;
                }
                else
                {
                    // buildExp is the one optional field reset instead of kept: it becomes 0 when
                    // the entry lacks it.
                    buildExp = 0;
                }
                if ((tempNode = obj["updated"]) != null)
                {
                    updated = (string)tempNode;
                }
                if ((tempNode = obj["locked"]) != null)
                {
                    locked = tempNode.AsInt;
                }
                if ((tempNode = obj["aliment"]) != null)
                {
                    aliment = tempNode;
                }

                // Cached so a later propogateUsingID can read this entry directly.
                layoutIndex = i;
            }
        }

        // This runs even when nothing matched. In that case the stats come from whatever level the
        // instance already held.
        syncLevelFromConvertedID();

        // Skill ids go to SkillMap and all other ids to StructureMap, both using currentLevel.
        if (getIDType(id) == Status.ID_TYPE_SKILL)
        {
            floodSkillData(id, currentLevel);
        }
        else
        {
            floodStructureData(id, currentLevel);
        }
    }

    /// <summary>
    /// Maps a mine id to the id its data is stored under and returns every other id unchanged.
    /// Example: ID_MINE_2 (20) becomes ID_MINE_DATA_2 (401), and 5 stays 5.
    /// </summary>
    private static int convertID(int id)
    {
        int converted_id = id;

        if (getIDType(id) == ID_TYPE_MINE)
        {
            switch (id)
            {
                case ID_MINE_1: converted_id = ID_MINE_DATA_1; break;
                case ID_MINE_2: converted_id = ID_MINE_DATA_2; break;
                case ID_MINE_3: converted_id = ID_MINE_DATA_3; break;
            }
        }

        return converted_id;
    }

    /// <summary>
    /// Has an effect only for mines, the only ids convertID changes. Level is taken from the first
    /// layout entry whose id is the converted mine-data id, so a placed mine reports the level
    /// recorded for its data id.
    /// </summary>
    private void syncLevelFromConvertedID()
    {
        //when propagate, convert to the correct id
        //carrier share same structures and different situation
        //but the id idential
        //database has information on desing id instead of player id
        int converted_id = convertID(id);
        // The slot choice here has no visit branch and defaults to 0, so a visiting player reads
        // slot 1 in this method while the loaders read slot 2.
        int index = 0;

        if (alliance == TYPE_PLAYER)
        {
            if (!isAliment)
            {
                if (SceneSystem.isReplay)
                {
                    index = ID_STORAGE_2;
                }
                else
                {
                    index = 1;
                }
            }
            else
            {
                index = 20;
            }
        }
        else if (alliance == TYPE_ENEMY)
        {
            if (!isAliment)
            {
                index = 2;
            }
            else
            {
                index = 3;
            }
        }

        // Other ids return without reading the layout, leaving level as the loader set it.
        if (converted_id != id)
        {
            JSONNode layout = SceneSystem.DATA.dataList[index][0]["layout"];

            for (int i = 0; i < layout.Count; ++i)
            {
                JSONNode obj = layout[i];

                // No matching entry leaves level unchanged.
                if (obj["id"].AsInt == converted_id)
                {
                    level = obj["level"].AsInt;
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Copies the stats for the converted id at the given level from StructureMap, then sets
    /// maxLevel, the station's required player level, the upgrade code and the category. The
    /// display name uses the unconverted id.
    /// </summary>
    private void floodStructureData(int id, int level)
    {
        int converted_id = convertID(id);

        // A null result means the table has no row for that id and level. The stat fields then
        // keep their previous values, and only the tail of the method runs.
        StructureLevel data = StructureMap.getLevel(converted_id, level);

        if (data != null)
        {
            // The name comes from the original id. A mine and its data id map to the same text key
            // anyway.
            name = getNameFromID(id);
            reqScLvForUp = data.reqScLvForUp;
            reqSBLvForUp = data.reqSBLvForUp;
            quantity = data.quantity;
            reqScLvforQty = data.reqScLvforQty;
            // Health and resourcesPerHour are truncated through int, so 1234.7 becomes 1234.
            health = (SafeFloat)(int)data.health;
            range = data.range;
            range2 = data.range2;
            attack = data.attack;
            attack1 = data.attack1;
            attack2 = data.attack2;
            attack3 = data.attack3;
            defence = data.defence;
            rate = data.rate;
            splashDamage = data.splashDamage;
            splashRange = data.splashRange;
            speed = data.speed;
            resourcesPerHour = (SafeFloat)(int)data.resourcesPerHour;
            maxStorage1 = data.maxStorage1;
            maxStorage2 = data.maxStorage2;
            maxStorage3 = data.maxStorage3;
            resource1Cost = data.resource1;
            resource2Cost = data.resource2;
            resource3Cost = data.resource3;
            buildTime = data.buildTime;
            maxDrones = data.maxDrones;
            droneSize = data.droneSize;
            researchExp = data.researchExp;
            recoveryTime = data.recoveryTime;
            recoveryCost = data.recoveryCost;
            size = data.size;
            duration = data.duration;
            debug = data.debug;
            elementLevel = data.elementLevel;
            energy = data.energy;
        }
        else
        {
            Debug.LogWarning("Check your structure is not building at level 1!");
        }

        // maxLevel is read under the converted id, so mines use their data id's table.
        if (id != NO_ID)
        {
            maxLevel = StructureMap.getMaxLevel(converted_id);
        }

        // For the space station the player level required for the next level is read from the next
        // row. Example: at level 3 of 10, the level 4 row gives playerLevel. At max level
        // playerLevel is left as it was.
        if (id == ID_SPACE_STATION && level != maxLevel)
        {
            data = StructureMap.getLevel(converted_id, level + 1);
            playerLevel = data.playerLevel;
        }

        // Must come after the copies above, since getUpgradableStatus reads reqScLvForUp and
        // playerLevel, which were just set.
        upgradable = (SafeInt)getUpgradableStatus();
        idType = (SafeInt)getIDType(id);
    }

    /// <summary>
    /// Copies a skill's stats for the level from SkillMap, then sets the upgrade code, research
    /// experience, category and max level.
    /// </summary>
    private void floodSkillData(int id, int level)
    {
        SkillLevel data = SkillMap.getLevel(id, level);
        attack = data.attack;
        defence = data.defence;
        health = data.health;
        rate = data.rate;
        range = data.range;
        speed = data.speed;
        duration = data.duration;
        effectDuration = data.effectDuration;
        stock = data.stock;
        recharge = data.rechargeRate;
        stun = data.stun;
        splashDamage = data.splashDamage;
        splashRange = data.splashRange;
        burnLength = data.burnLength;
        burnDamage = data.burnDamage;
        delay = data.delay;
        cool = data.cool;
        useCost = data.useCost;
        useMultiplier = data.useMultiplier;

        // The upgrade code is computed here, before maxLevel is set further down.
        // getUpgradableStatus asks SkillMap for the max level on its own, so it does not depend on
        // that field.
        upgradable = (SafeInt)getUpgradableStatus();
        researchExp = data.researchExp;
        idType = (SafeInt)getIDType(id);

        if (id != NO_ID)
        {
            // Skipped for NO_ID, which keeps the previous maxLevel.
            maxLevel = SkillMap.getMaxLevel(id);
        }
    }
    
    /// <summary>
    /// Reloads the instance from current data through propogateStatus and then notifies
    /// subscribers. Without an _id it only logs a warning and does not raise onRefreshed.
    /// </summary>
    public void refresh()
    {
        if(_id == "")
        {
            Debug.LogWarning("Cannot propagate an object with no _id " + id);
            return;
        }

        // Passes the stored id and _id, so the instance is matched again by both keys.
        propogateStatus(id, _id);

        // Subscribers run synchronously, after every field has been updated.
        if(onRefreshed != null)
        {
            onRefreshed(this);
        }
    }
	
	/// <summary>
	/// Returns localized display names. Any id without a case gets the literal "unknown structure",
	/// which is not localized.
	/// </summary>
	public static string getNameFromID(int id)
	{
		string name = "unknown structure";

        switch (id)
        {
            case ID_SPACE_STATION:                  name = Localizable.parse("STRUCTURE_NAME_STAR_COMMAND"); break;
            case ID_CAPITAL_1:                      name = Localizable.parse("STRUCTURE_NAME_CAPITAL_1"); break;
            case ID_CAPITAL_2:						name = Localizable.parse("STRUCTURE_NAME_CAPITAL_2"); break;
			case ID_CAPITAL_3:						name = Localizable.parse("STRUCTURE_NAME_CAPITAL_3"); break;
            case ID_CAPITAL_4:                      name = Localizable.parse("STRUCTURE_NAME_CAPITAL_4"); break;
            case ID_CAPITAL_5:                      name = Localizable.parse("STRUCTURE_NAME_CAPITAL_5"); break;
            case ID_RESOURCE_1:						name = Localizable.parse("STRUCTURE_NAME_REFINERY_METAL"); break;
			case ID_RESOURCE_2:						name = Localizable.parse("STRUCTURE_NAME_REFINERY_CRYSTAL"); break;
			case ID_RESEARCH_LAB:					name = Localizable.parse("STRUCTURE_NAME_RESEARCH_FACILITY"); break;
            case ID_SHIP_BAY:                       name = Localizable.parse("STRUCTURE_NAME_CAPITAL_SHIP_BAY"); break;
            case ID_TURRET_1:						name = Localizable.parse("STRUCTURE_NAME_TURRET_CANNON"); break;
			case ID_TURRET_2:						name = Localizable.parse("STRUCTURE_NAME_TURRET_GATTLING"); break;
			case ID_TURRET_3:						name = Localizable.parse("STRUCTURE_NAME_TURRET_MORTOR"); break;
            case ID_TURRET_4:                       name = Localizable.parse("STRUCTURE_NAME_TURRET_RAILGUN"); break;
            case ID_TURRET_5:                       name = Localizable.parse("STRUCTURE_NAME_TURRET_BEAM"); break;
            case ID_TURRET_6:                       name = Localizable.parse("STRUCTURE_NAME_TURRET_WAVE"); break;
            case ID_TURRET_7:                       name = Localizable.parse("STRUCTURE_NAME_TURRET_LASER"); break;
            case ID_PREDATOR:                       name = Localizable.parse("STRUCTURE_NAME_PREDATOR"); break;
            case ID_DRONE_1:						name = Localizable.parse("STRUCTURE_NAME_DRONE_SOLDIER"); break;
			case ID_DRONE_2:						name = Localizable.parse("STRUCTURE_NAME_DRONE_ROCKET"); break;
			case ID_DRONE_3:						name = Localizable.parse("STRUCTURE_NAME_DRONE_HEAVY"); break;
            case ID_DRONE_4:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_GOBLIN"); break;
            case ID_DRONE_5:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_SCRAP"); break;
            case ID_DRONE_6:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_BUG"); break;
            case ID_DRONE_7:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_SAUCER"); break;
            case ID_DRONE_8:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_MINE"); break;
            case ID_DRONE_9:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_MISSILE"); break;
            case ID_DRONE_10:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_SLASH"); break;
            case ID_DRONE_11:                        name = Localizable.parse("STRUCTURE_NAME_DRONE_NINJA"); break;
            case ID_DRONE_BASE:						name = Localizable.parse("STRUCTURE_NAME_DRONE_FACTORY"); break;
			case ID_STORAGE_1:						name = Localizable.parse("STRUCTURE_NAME_STORAGE_METAL"); break;
			case ID_STORAGE_2:						name = Localizable.parse("STRUCTURE_NAME_STORAGE_CRYSTAL"); break;
			case ID_STORAGE_3:						name = Localizable.parse("STRUCTURE_NAME_STORAGE_ANTIMATTER"); break;
			// A mine and its mine-data id share one text key, so either id shows the same name.
			case ID_MINE_1:						    name = Localizable.parse("STRUCTURE_NAME_MINE_SEEKER"); break;
			case ID_MINE_DATA_1:					name = Localizable.parse("STRUCTURE_NAME_MINE_SEEKER"); break;
			case ID_MINE_2:						    name = Localizable.parse("STRUCTURE_NAME_MINE_ION"); break;
			case ID_MINE_DATA_2:					name = Localizable.parse("STRUCTURE_NAME_MINE_ION"); break;
			case ID_MINE_3:						    name = Localizable.parse("STRUCTURE_NAME_MINE_BLAST"); break;
			case ID_MINE_DATA_3:					name = Localizable.parse("STRUCTURE_NAME_MINE_BLAST"); break;
			case ID_ALLIANCE_HALL: 					name = Localizable.parse("STRUCTURE_NAME_ALLIANCE_HALL"); break;
            case ID_SHIELD_PLATFORM: 				name = Localizable.parse("STRUCTURE_NAME_SHIELD_PLATFORM"); break;
            case ID_ANTI_CAPITAL:			        name = Localizable.parse("STRUCTURE_NAME_TURRET_ANTI_CAPITAL"); break;

            // === Skills ===
            case ID_SKILL_1: name =                 Localizable.parse("SKILL_NAME_1"); break;
            case ID_SKILL_2: name =                 Localizable.parse("SKILL_NAME_2"); break;
            case ID_SKILL_3: name =                 Localizable.parse("SKILL_NAME_3"); break;
            case ID_SKILL_4: name =                 Localizable.parse("SKILL_NAME_4"); break;
            case ID_SKILL_5: name =                 Localizable.parse("SKILL_NAME_5"); break;
            case ID_SKILL_6: name =                 Localizable.parse("SKILL_NAME_6"); break;
            case ID_SKILL_7: name =                 Localizable.parse("SKILL_NAME_7"); break;
            case ID_SKILL_8: name =                 Localizable.parse("SKILL_NAME_8"); break;
            case ID_SKILL_9: name =                 Localizable.parse("SKILL_NAME_9"); break;
            case ID_SKILL_10: name =                Localizable.parse("SKILL_NAME_10"); break;
            case ID_SKILL_11: name =                Localizable.parse("SKILL_NAME_11"); break;
            case ID_SKILL_12: name =                Localizable.parse("SKILL_NAME_12"); break;
            case ID_SKILL_14: name =                Localizable.parse("SKILL_NAME_14"); break;
            case ID_SKILL_15: name =                Localizable.parse("SKILL_NAME_15"); break;
            case ID_SKILL_16: name =                Localizable.parse("SKILL_NAME_16"); break;

            // === Titan Assault ===
            case ID_NEUTRAL:                        name = Localizable.parse("STRUCTURE_NAME_NEUTRAL"); break;
            case ID_TA_CORE:						name = Localizable.parse("STRUCTURE_NAME_TA_CORE"); break;
            case ID_TA_SHIELD_GENERATOR:			name = Localizable.parse("STRUCTURE_NAME_TA_SHIELD_GENERATOR"); break;
            case ID_TA_ENERGY_UNIT_S:				name = Localizable.parse("STRUCTURE_NAME_TA_ENERGY_TANK_1"); break;
            case ID_TA_ENERGY_UNIT_M:				name = Localizable.parse("STRUCTURE_NAME_TA_ENERGY_TANK_2"); break;
            case ID_TA_ENERGY_UNIT_L:				name = Localizable.parse("STRUCTURE_NAME_TA_ENERGY_TANK_3"); break;
            case ID_BARRIER:                        name = Localizable.parse("STRUCTURE_NAME_RANGED_BARRIER"); break;
            case ID_ELEMENT_REFINERY:               name = Localizable.parse("STRUCTURE_NAME_ELEMENT_STRUCTURE"); break;
        }
		
		return name;
	}
	
	/// <summary>
	/// Returns the localized short description. Ids without a case get the literal "unknown
	/// structure", and that includes the space station, capitals, individual drones, skills and the
	/// titan assault structures.
	/// </summary>
	public static string getDescriptionFromID(int id)
	{
		string desc = "unknown structure";
		
		switch(id)
		{
			case ID_RESOURCE_1:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_REFINERY_METAL"); break;
			case ID_RESOURCE_2:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_REFINERY_CRYSTAL"); break;
			// ID_RESOURCE_3 reuses the antimatter storage key.
			case ID_RESOURCE_3:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_STORAGE_ANTIMATTER"); break;
			case ID_RESEARCH_LAB:					desc = Localizable.parse("STRUCTURE_DESCRIPTION_RESEARCH_FACILITY"); break;
			case ID_SHIP_BAY:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_CAPITAL_SHIP_BAY"); break;
			case ID_TURRET_1:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_CANNON"); break;
			case ID_TURRET_2:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_GATTLING"); break;
			case ID_TURRET_3:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_MORTOR"); break;
            case ID_TURRET_4:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_RAILGUN"); break;
            case ID_TURRET_5:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_BEAM"); break;
            case ID_TURRET_6:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_WAVE"); break;
            case ID_TURRET_7:                       desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_LASER"); break;
            case ID_PREDATOR:                       desc = Localizable.parse("STRUCTURE_DESCRIPTION_PREDATOR"); break;
            case ID_DRONE_BASE:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_DRONE_FACTORY"); break;
			case ID_STORAGE_1:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_STORAGE_METAL"); break;
			case ID_STORAGE_2:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_STORAGE_CRYSTAL"); break;
			case ID_STORAGE_3:						desc = Localizable.parse("STRUCTURE_DESCRIPTION_STORAGE_ANTIMATTER"); break;
			case ID_MINE_1:						    desc = Localizable.parse("STRUCTURE_DESCRIPTION_MINE_SEEKER"); break;
			case ID_MINE_DATA_1:					desc = Localizable.parse("STRUCTURE_DESCRIPTION_MINE_SEEKER"); break;
			case ID_MINE_2:						    desc = Localizable.parse("STRUCTURE_DESCRIPTION_MINE_ION"); break;
			case ID_MINE_DATA_2:					desc = Localizable.parse("STRUCTURE_DESCRIPTION_MINE_ION"); break;
			case ID_MINE_3:						    desc = Localizable.parse("STRUCTURE_DESCRIPTION_MINE_BLAST"); break;
			case ID_MINE_DATA_3:					desc = Localizable.parse("STRUCTURE_DESCRIPTION_MINE_BLAST"); break;
			case ID_ALLIANCE_HALL: 					desc = Localizable.parse("STRUCTURE_DESCRIPTION_ALLIANCE_HALL"); break;
            case ID_SHIELD_PLATFORM: 				desc = Localizable.parse("STRUCTURE_DESCRIPTION_SHIELD_PLATFORM"); break;
            case ID_ANTI_CAPITAL:			        desc = Localizable.parse("STRUCTURE_DESCRIPTION_TURRET_ANTI_CAPITAL"); break;

            case ID_BARRIER:                        desc = Localizable.parse("STRUCTURE_DESCRIPTION_RANGED_BARRIER"); break;
            case ID_ELEMENT_REFINERY:               desc = Localizable.parse("STRUCTURE_DESCRIPTION_ELEMENT_STRUCTURE"); break;
        }

		return desc;
	}

    /// <summary>
    /// Returns the localized info text. It covers more ids than getDescriptionFromID, including the
    /// station, capitals, drones and skills. Any id without a case still gets the literal "unknown
    /// structure".
    /// </summary>
    public static string getInfoDescFromID(int id)
    {
        string desc = "unknown structure";

        switch (id)
        {
            case ID_SPACE_STATION:                  desc = Localizable.parse("STRUCTURE_INFO_DESC_STAR_COMMAND"); break;
            case ID_CAPITAL_1:                      desc = Localizable.parse("STRUCTURE_INFO_DESC_CAPITAL_SHIP_01"); break;
            case ID_CAPITAL_2:						desc = Localizable.parse("STRUCTURE_INFO_DESC_CAPITAL_SHIP_02"); break;
            case ID_CAPITAL_3:						desc = Localizable.parse("STRUCTURE_INFO_DESC_CAPITAL_SHIP_03"); break;
            case ID_CAPITAL_4:                      desc = Localizable.parse("STRUCTURE_INFO_DESC_CAPITAL_SHIP_04"); break;
            case ID_CAPITAL_5:                      desc = Localizable.parse("STRUCTURE_INFO_DESC_CAPITAL_SHIP_05"); break;
            case ID_RESOURCE_1:						desc = Localizable.parse("STRUCTURE_INFO_DESC_REFINERY_01"); break;
            case ID_RESOURCE_2:						desc = Localizable.parse("STRUCTURE_INFO_DESC_REFINERY_02"); break;
            case ID_RESEARCH_LAB:					desc = Localizable.parse("STRUCTURE_INFO_DESC_RESEARCH_FACILITY"); break;
            case ID_SHIP_BAY:						desc = Localizable.parse("STRUCTURE_INFO_DESC_CAPITAL_SHIP_BAY"); break;
            case ID_TURRET_1:						desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_01"); break;
            case ID_TURRET_2:						desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_02"); break;
            case ID_TURRET_3:						desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_03"); break;
            case ID_TURRET_4:						desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_04"); break;
            case ID_TURRET_5:						desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_05"); break;
            case ID_TURRET_6:						desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_06"); break;
            case ID_TURRET_7:                       desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_07"); break;
            case ID_PREDATOR:                       desc = Localizable.parse("STRUCTURE_INFO_DESC_PREDATOR"); break;
            case ID_DRONE_1:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_01"); break;
            case ID_DRONE_2:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_02"); break;
            case ID_DRONE_3:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_03"); break;
            case ID_DRONE_4:                        desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_04"); break;
            case ID_DRONE_5:                        desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_05"); break;
            case ID_DRONE_6:                        desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_06"); break;
            case ID_DRONE_7:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_07"); break;
            case ID_DRONE_8:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_08"); break;
            case ID_DRONE_9:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_09"); break;
            case ID_DRONE_10:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_SLASH"); break;
            case ID_DRONE_11:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_NINJA"); break;
            case ID_DRONE_BASE:						desc = Localizable.parse("STRUCTURE_INFO_DESC_DRONE_FACTORY"); break;
            case ID_STORAGE_1:						desc = Localizable.parse("STRUCTURE_INFO_DESC_STORAGE_01"); break;
            case ID_STORAGE_2:						desc = Localizable.parse("STRUCTURE_INFO_DESC_STORAGE_02"); break;
            case ID_STORAGE_3:						desc = Localizable.parse("STRUCTURE_INFO_DESC_STORAGE_03"); break;
            case ID_MINE_1:						    desc = Localizable.parse("STRUCTURE_INFO_DESC_MINE_01"); break;
            case ID_MINE_DATA_1:					desc = Localizable.parse("STRUCTURE_INFO_DESC_MINE_01"); break;
            case ID_MINE_2:						    desc = Localizable.parse("STRUCTURE_INFO_DESC_MINE_02"); break;
            case ID_MINE_DATA_2:					desc = Localizable.parse("STRUCTURE_INFO_DESC_MINE_02"); break;
            case ID_MINE_3:						    desc = Localizable.parse("STRUCTURE_INFO_DESC_MINE_03"); break;
            case ID_MINE_DATA_3:					desc = Localizable.parse("STRUCTURE_INFO_DESC_MINE_03"); break;
            case ID_ALLIANCE_HALL: 					desc = Localizable.parse("STRUCTURE_INFO_DESC_ALLIANCE_HALL"); break;
            case ID_SHIELD_PLATFORM: 				desc = Localizable.parse("STRUCTURE_INFO_DESC_SHIELD_PLATFORM"); break;
            case ID_ANTI_CAPITAL:			        desc = Localizable.parse("STRUCTURE_INFO_DESC_TURRET_08"); break;

            case ID_SKILL_1:                        desc = Localizable.parse("SKILL_INFO_DESC_01"); break;
            case ID_SKILL_2:                        desc = Localizable.parse("SKILL_INFO_DESC_02"); break;
            case ID_SKILL_3:                        desc = Localizable.parse("SKILL_INFO_DESC_03"); break;
            case ID_SKILL_4:                        desc = Localizable.parse("SKILL_INFO_DESC_04"); break;
            case ID_SKILL_5:                        desc = Localizable.parse("SKILL_INFO_DESC_05"); break;
            case ID_SKILL_6:                        desc = Localizable.parse("SKILL_INFO_DESC_06"); break;
            case ID_SKILL_7:                        desc = Localizable.parse("SKILL_INFO_DESC_07"); break;
            case ID_SKILL_8:                        desc = Localizable.parse("SKILL_INFO_DESC_08"); break;
            case ID_SKILL_9:                        desc = Localizable.parse("SKILL_INFO_DESC_09"); break;
            case ID_SKILL_10:                       desc = Localizable.parse("SKILL_INFO_DESC_10"); break;
            case ID_SKILL_11:                       desc = Localizable.parse("SKILL_INFO_DESC_11"); break;
            case ID_SKILL_12:                       desc = Localizable.parse("SKILL_INFO_DESC_12"); break;
            case ID_SKILL_14:                       desc = Localizable.parse("SKILL_INFO_DESC_14"); break;
            case ID_SKILL_15:                       desc = Localizable.parse("SKILL_INFO_DESC_15"); break;
            case ID_SKILL_16:                       desc = Localizable.parse("SKILL_INFO_DESC_16"); break;

            case ID_BARRIER:                        desc = Localizable.parse("STRUCTURE_INFO_DESC_RANGED_BARRIER"); break;
            case ID_ELEMENT_REFINERY:               desc = Localizable.parse("STRUCTURE_INFO_DESC_ELEMENT_STRUCTURE"); break;
        }

        return desc;
    }
    
    /// <summary>
    /// Decides whether this instance can be upgraded now. For the station (id 0) the only test is
    /// the player's level against playerLevel. For everything else it returns max-reached first,
    /// then station level too low, otherwise UPGRADABLE. It compares the stored level, not
    /// currentLevel.
    /// </summary>
    public int getUpgradableStatus()
    {
		// Slot choice with no visit branch and a default of 0, matching syncLevelFromConvertedID.
		int index = 0;
		
		if (alliance == TYPE_PLAYER)
		{
            if (!isAliment)
            {
                if (SceneSystem.isReplay)
                {
                    index = ID_STORAGE_2;
                }
                else
                {
                    index = 1;
                }
            }
            else
            {
                index = 20;
            }
		}
        else if (alliance == TYPE_ENEMY)
        {
            if (!isAliment)
            {
                index = 2;
            }
            else
            {
                index = 3;
            }
        }

        // The station is gated only by the player's level. This branch never returns
        // UPGRADE_MAX_LEVEL_REACHED.
        if (id == 0)
        {
            // This local has the same name as the field, so this.playerLevel on the next line
            // refers to the field, the requirement set by floodStructureData.
            int playerLevel = SceneSystem.DATA.dataList[index][0]["level"].AsInt;
            if (playerLevel < this.playerLevel)
            {
                return UPGRADE_PLAYER_LEVEL_TOO_LOW;
            }
        }
        else
        {
            // Current station level comes from the data system. It is the bar compared against
            // reqScLvForUp.
            int spaceStationLevel = SceneSystem.DATA.getStarCommandLevel(ID_SPACE_STATION);
            int maxLv = 0;

            if (getIDType(id) == ID_TYPE_SKILL)
            {
                maxLv = SkillMap.getMaxLevel(id);
            }
            else
            {
                maxLv = StructureMap.getMaxLevel(id);
            }

            // A requirement of -1 or a level at or above the table's max counts as fully upgraded.
            // The max level is looked up with the unconverted id.
            if (reqScLvForUp == NO_ID || level >= maxLv)
            {
                return UPGRADE_MAX_LEVEL_REACHED;
            }

            // Example: level 3, max 10, required station level 5 and station at 4 gives
            // UPGRADE_SC_LEVEL_TOO_LOW. With the station at 5 the result is UPGRADABLE.
            if (spaceStationLevel < reqScLvForUp)
            {
                return UPGRADE_SC_LEVEL_TOO_LOW;
            }
        }
		
		return UPGRADABLE;
    }

    /// <summary>
    /// Classifies an id by fixed membership lists. Any id not listed, such as the station,
    /// storages, the drone base and the titan assault structures, is ID_TYPE_NONE.
    /// </summary>
    public static int getIDType(int id)
    {
        int idType = ID_TYPE_NONE;

        if (id == ID_CAPITAL_1 || id == ID_CAPITAL_2
            || id == ID_CAPITAL_3 || id == ID_CAPITAL_4 || id == ID_CAPITAL_5 || id == ID_BOSS_CAPITAL_1)
        {
            idType = ID_TYPE_CAPITAL;
        }
        else if (id == ID_DRONE_1 || id == ID_DRONE_2
			|| id == ID_DRONE_3 || id == ID_DRONE_4 || id == ID_DRONE_5 || id == ID_DRONE_6 || 
                 id == ID_DRONE_7 || id == ID_DRONE_8 || id == ID_DRONE_9 || id == ID_DRONE_10 || id == ID_DRONE_11)
        {
            idType = ID_TYPE_DRONE;
        }
        else if (id == ID_SKILL_1 || id == ID_SKILL_2 || id == ID_SKILL_3 || id == ID_SKILL_4
            || id == ID_SKILL_5 || id == ID_SKILL_6 || id == ID_SKILL_7 || id == ID_SKILL_8
            || id == ID_SKILL_9 || id == ID_SKILL_10 || id == ID_SKILL_11 || id == ID_SKILL_12
            || id == ID_SKILL_14 || id == ID_SKILL_15 || id == ID_SKILL_16)
        {
            idType = ID_TYPE_SKILL;
        }
        else if (id == ID_MINE_1 || id == ID_MINE_2 || id == ID_MINE_3)
        {
            // Placed mine ids count as MINE, while their 400-range data ids count as MINE_DATA.
            // convertID relies on this difference.
            idType = ID_TYPE_MINE;
        }
        else if (id == ID_TURRET_1 || id == ID_TURRET_2 || id == ID_TURRET_3 || id == ID_TURRET_4 || id == ID_TURRET_5 || id == ID_TURRET_6 || id == ID_TURRET_7)
        {
            idType = ID_TYPE_TURRET;
        }
        else if (id == ID_RESOURCE_1 || id == ID_RESOURCE_2 || id == ID_RESOURCE_3)
        {
            idType = ID_TYPE_RESOURCE;
        }
        else if (id == ID_MINE_DATA_1 || id == ID_MINE_DATA_2 || id == ID_MINE_DATA_3)
        {
            idType = ID_TYPE_MINE_DATA;
        }

        return idType;
    }
	
	/// <summary>
	/// True for drones, skills and mine-data ids. Placed mine ids are not researchable, while their
	/// data ids are.
	/// </summary>
	public static bool isResearchable(int id)
	{
		int idType = getIDType(id);
		return idType == Status.ID_TYPE_DRONE || idType == Status.ID_TYPE_SKILL || idType == Status.ID_TYPE_MINE_DATA;
	}

    /// <summary>
    /// Returns the registry set itself, not a copy. Changes made through it alter the registry.
    /// Enumerating it while a Status is created or destroyed changes the set during enumeration,
    /// which HashSet rejects.
    /// </summary>
    public static HashSet<Status> getAllStatusObject()
    {
        return statusList;
    }

    //=== Cache ===

    public string built
    {
        get { return _built; }
        // Reparses only when the string changes, so builtDateTime stays in step with the string
        // without parsing it on every write. Until the first differing write, builtDateTime is the
        // default DateTime.
        set
        {
            if (_built != value)
            {
                _built = value;
                builtDateTime = TimeSystem.parseDateTime(_built);
            }
        }
    }

    /// <summary>
    /// Cached parse of built, read by currentLevel on every access.
    /// </summary>
    public DateTime builtDateTime { get; private set; }

    /// <summary>
    /// Same caching pattern as built, for the sub-system timestamp.
    /// </summary>
    public string subSystemBuilt
    {
        get { return _subSystemBuilt; }
        set
        {
            if (_subSystemBuilt != value)
            {
                _subSystemBuilt = value;
                subSystemBuiltDateTime = TimeSystem.parseDateTime(_subSystemBuilt);
            }
        }
    }

    public DateTime subSystemBuiltDateTime { get; private set; }

    /// <summary>
    /// Same caching pattern. The layout's "aliment" field is stored as a string and parsed into
    /// alimentDateTime.
    /// </summary>
    public string aliment
    {
        get { return _aliment; }
        set
        {
            if (_aliment != value)
            {
                _aliment = value;
                alimentDateTime = TimeSystem.parseDateTime(_aliment);
            }
        }
    }

    public DateTime alimentDateTime { get; private set; }

    //==============

    public float damagePerSecond
    {
        // Divides attack by rate when rate is positive, for example 100 / 0.5 = 200. A rate of 0
        // or below returns attack unchanged, which avoids a division by zero.
        get
        {
            if (rate > 0)
            {
                return attack / rate;
            }
            else
            {
                return attack;
            }
        }
    }

    public const float TURRET_3_SAFE_RANGE = 0.35f;

    /// <summary>
    /// Builds a new array on each access, so callers may change it freely. None of the ids marked
    /// Obsolete are included, and several others, such as ID_DRONE_4 to ID_DRONE_6, the last two
    /// capitals and some skills, are left out as well.
    /// </summary>
    public static int[] allPlayerSideIDs
    {
        get
        {
            return new int[]
            {
                ID_SPACE_STATION, ID_RESOURCE_1, ID_RESOURCE_2, ID_RESEARCH_LAB, ID_SHIP_BAY, ID_TURRET_2, ID_TURRET_3, ID_TURRET_4, ID_TURRET_5, ID_TURRET_7, 
                ID_BARRIER, ID_PREDATOR,
                ID_DRONE_1, ID_DRONE_2, ID_DRONE_3, ID_DRONE_7, ID_DRONE_8, ID_DRONE_9, ID_DRONE_10, ID_DRONE_11,
                ID_DRONE_BASE, ID_STORAGE_1, ID_STORAGE_2, ID_STORAGE_3, ID_MINE_2, ID_MINE_3, ID_MINE_DATA_2, ID_MINE_DATA_3, ID_ALLIANCE_HALL, ID_ELEMENT_REFINERY,
                ID_CAPITAL_1, ID_CAPITAL_2, ID_CAPITAL_3,
                ID_SKILL_1, ID_SKILL_3, ID_SKILL_4, ID_SKILL_11, ID_SKILL_12, ID_SKILL_14, ID_SKILL_15, ID_SKILL_16
            };
        }
    }
}
