/*
 * Static queries that the home screen uses to count what the player can build, upgrade or research
 * right now. The build and upgrade checks compare the player's three resource amounts from
 * SceneSystem.DATA with first-level or next-level costs. The two properties scan every Status
 * object for player items whose builtDateTime is not yet in the past.
 */
using System.Collections.Generic;

public class HomeSystem
{
    public HomeSystem()
    {
    }

    /// <summary>
    /// Holds one upgradable structure: its next level, numeric id and string id. With no Equals
    /// override, a HashSet of these keeps one entry per instance created.
    /// </summary>
    public class UpgragableData
    {
        public readonly int nextLevel;
        public readonly int id;
        public readonly string _id;
        public UpgragableData(int nextLevel, int id, string _id)
        {
            this.nextLevel = nextLevel;
            this.id = id;
            this._id = _id;
        }
    }


    // 建築可能な施設が存在するか？
    public static int canNewBuildCount()
    {
        return canNewBuildTypes().Count;
    }

    /// <summary>
    /// Returns an empty set outside the home scene and skips capitals and researchable ids. An id
    /// qualifies when the owned count is below the star-command limit (2 owned with a limit of 3
    /// passes) or, if none is owned, the limit is above zero. Its first-level cost must also fit
    /// all three resource amounts.
    /// </summary>
    public static HashSet<int> canNewBuildTypes()
    {
        var ret = new HashSet<int>();

        // ホーム画面で無い
        if (!SceneSystem.isHome)
        {
            return ret;
        }

        var data = SceneSystem.DATA;

        // プレイヤー構造物リスト
        Dictionary<int, int> playerStructureList = data.getPlayerStructureAmountAllID();

        int resources1Amount = data.getResourceValue(Status.TYPE_PLAYER, DataSystem.RESOURCES_1_ID);
        int resources2Amount = data.getResourceValue(Status.TYPE_PLAYER, DataSystem.RESOURCES_2_ID);
        int resources3Amount = data.getResourceValue(Status.TYPE_PLAYER, DataSystem.RESOURCES_3_ID);
        int starCommandLevel = data.getStarCommandLevel(Status.TYPE_PLAYER);

        foreach (int id in Status.allPlayerSideIDs)
        {
            if (Status.isResearchable(id)
                || Status.getIDType(id) == Status.ID_TYPE_CAPITAL 
                )
            {
                continue; // 艦船、研究対象は除く
            }

            int maxBuildableID = data.getMaxBuildableWithSCLevel(id, starCommandLevel);
            
            bool canBuild = false;
            if (playerStructureList.ContainsKey(id))
            {
                if (playerStructureList[id] < maxBuildableID)
                {
                    canBuild = true;
                }
            }
            else if(maxBuildableID > 0)
            {
                canBuild = true;
            }

            if (canBuild)
            {
                StructureLevel structureLevel = StructureMap.getLevel(id, StructureLevel.FIRST_LEVEL);
                if (structureLevel.resource1 <= resources1Amount
                    && structureLevel.resource2 <= resources2Amount
                    && structureLevel.resource3 <= resources3Amount)
                {
                    ret.Add(id);
                }
            }
        }
        return ret;
    }

    public static int canUpgradeCount()
    {
        return canUpgradeTypes().Count;
    }

    /// <summary>
    /// Each Buildable instance that can pay its next-level costs and whose status.upgradable equals
    /// 0 adds a new entry, so the count equals the number of qualifying structures.
    /// </summary>
    public static HashSet<UpgragableData> canUpgradeTypes()
    {
        DataSystem data = SceneSystem.DATA;

        int resource1Amount = data.getResourceValue(Status.TYPE_PLAYER, DataSystem.RESOURCES_1_ID);
        int resource2Amount = data.getResourceValue(Status.TYPE_PLAYER, DataSystem.RESOURCES_2_ID);
        int resource3Amount = data.getResourceValue(Status.TYPE_PLAYER, DataSystem.RESOURCES_3_ID);
        HashSet<UpgragableData> targetTypes = new HashSet<UpgragableData>();

        foreach (var structure in Buildable.instances)
        {
            if (structure.nextLevelCost1 <= resource1Amount
                && structure.nextLevelCost2 <= resource2Amount
                && structure.nextLevelCost3 <= resource3Amount
                && structure.status.upgradable == 0
                )
            {
                targetTypes.Add(new UpgragableData(structure.nextLevel, structure.id, structure.status._id));
            }
        }
        return targetTypes;
    }


    /// <summary>
    /// Returns true as soon as any player-owned, non-researchable status has a builtDateTime not
    /// yet in the past; otherwise returns false after the full scan.
    /// </summary>
    public static bool buildingStructure
    {
        get
        {
            foreach (var status in Status.getAllStatusObject())
            {
                if(status.alliance == Status.TYPE_PLAYER)
                {
                    if(!Status.isResearchable(status.id))
                    {
                        if(!TimeSystem.timeInPast(status.builtDateTime))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Research is free only when no player research target and no research facility is still
    /// building.
    /// </summary>
    public static bool canResearch
    {
        get
        {
            bool result = true;
            foreach (var status in Status.getAllStatusObject())
            {
                if(status.alliance == Status.TYPE_PLAYER)
                {
                    if(Status.isResearchable(status.id) || status.id == Status.ID_RESEARCH_LAB)
                    {
                        // The scan does not stop at the first match; any unfinished player
                        // research target or research lab makes the result false.
                        if(!TimeSystem.timeInPast(status.builtDateTime))
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
    }
}
