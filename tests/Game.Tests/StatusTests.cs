/*
 * Checks how Status maps IDs to types and research, and how propogateStatus builds a structure's
 * stats from the JSON tables that load puts in place. load fills the structure table at
 * dataList[0], the skill table at dataList[4], the player side's layout at dataList[1] and the
 * enemy side's layout at dataList[2]. propagate then adds a Status to a new GameObject and
 * propagates it by id and _id. The data must be loaded before propagate runs; refresh reads it
 * again after the player level changes.
 */
using SimpleJSON;
using UnityEngine;
using Xunit;

public class StatusTests : GameTest
{
	[Fact]
	public void IdTypesAndResearchableIds()
	{
		Assert.Equal(Status.ID_TYPE_CAPITAL, Status.getIDType(Status.ID_BOSS_CAPITAL_1));
		Assert.Equal(Status.ID_TYPE_DRONE, Status.getIDType(Status.ID_DRONE_11));
		Assert.Equal(Status.ID_TYPE_SKILL, Status.getIDType(Status.ID_SKILL_16));
		Assert.Equal(Status.ID_TYPE_MINE, Status.getIDType(Status.ID_MINE_2));
		Assert.Equal(Status.ID_TYPE_MINE_DATA, Status.getIDType(Status.ID_MINE_DATA_2));
		Assert.Equal(Status.ID_TYPE_TURRET, Status.getIDType(Status.ID_TURRET_7));
		Assert.Equal(Status.ID_TYPE_RESOURCE, Status.getIDType(Status.ID_RESOURCE_2));
		// ID_SPACE_STATION and ID_ELEMENT_REFINERY fall in no type group.
		Assert.Equal(Status.ID_TYPE_NONE, Status.getIDType(Status.ID_SPACE_STATION));
		Assert.Equal(Status.ID_TYPE_NONE, Status.getIDType(Status.ID_ELEMENT_REFINERY));

		// Drones, skills and mine data are researchable; mines, capitals and turrets are not.
		Assert.True(Status.isResearchable(Status.ID_DRONE_1));
		Assert.True(Status.isResearchable(Status.ID_SKILL_1));
		Assert.True(Status.isResearchable(Status.ID_MINE_DATA_3));
		Assert.False(Status.isResearchable(Status.ID_MINE_3));
		Assert.False(Status.isResearchable(Status.ID_CAPITAL_1));
		Assert.False(Status.isResearchable(Status.ID_TURRET_2));
	}

	static DataSystem load(int playerLevel)
	{
		SceneSystem.SCENE = SceneSystem.SCENE_HOME;
		DataSystem data = NewData();
		// The metal entry has a levelCap of 5 but only three levels. Its levels 1 and 2 each carry
		// reqScLvForUp, the star command level needed to leave that level.
		data.dataList[0] = J("""
			[{"id": 0, "name": "sc", "levelCap": 3, "levels": {"1": {"playerLevel": 1}, "2": {"playerLevel": 5}, "3": {"playerLevel": 9}}},
			 {"id": 2, "name": "metal", "levelCap": 5, "levels": {"1": {"health": 152.8, "resourcesPerHour": 100.7, "reqScLvForUp": 2},
				"2": {"health": 300, "reqScLvForUp": 3}, "3": {"health": 500}}},
			 {"id": 401, "name": "mine", "levelCap": 2, "levels": {"1": {"attack": 10}, "2": {"attack": 20}}}]
			""");
		data.dataList[4] = J("""[{"id": 300, "name": "rage", "levelCap": 3, "levels": {"1": {"attack": 5}, "2": {"attack": 8}, "3": {"attack": 9}}}]""");
		// Entry b is stored at level 2 with its built time in the future, so it stands for an
		// upgrade not yet finished. Entry p has no built field.
		data.dataList[1] = J("[{\"level\": " + playerLevel + ", \"layout\": ["
			+ "{\"_id\": \"sc\", \"id\": 0, \"level\": 2, \"built\": \"" + At(-1) + "\"},"
			+ "{\"_id\": \"a\", \"id\": 2, \"level\": 1, \"built\": \"" + At(-1) + "\"},"
			+ "{\"_id\": \"b\", \"id\": 2, \"level\": 2, \"built\": \"" + At(1) + "\"},"
			+ "{\"_id\": \"c\", \"id\": 2, \"level\": 2, \"built\": \"" + At(-1) + "\"},"
			+ "{\"_id\": \"d\", \"id\": 2, \"level\": 3, \"built\": \"" + At(-1) + "\"},"
			+ "{\"_id\": \"p\", \"id\": 20, \"level\": 1},"
			+ "{\"_id\": \"q\", \"id\": 401, \"level\": 2, \"built\": \"" + At(-1) + "\"},"
			+ "{\"_id\": \"s\", \"id\": 300, \"level\": 2, \"built\": \"" + At(-1) + "\"}]}]");
		data.dataList[2] = J("""[{"layout": [{"_id": "a", "id": 2, "level": 3}]}]""");
		return data;
	}

	/// <summary>
	/// The side is set before propogateStatus because it decides which layout the _id is looked up
	/// in.
	/// </summary>
	static Status propagate(int id, string _id, int alliance = Status.TYPE_PLAYER)
	{
		Status status = new GameObject("status " + _id).AddComponent<Status>();
		status.alliance = alliance;
		status.propogateStatus(id, _id);
		return status;
	}

	[Fact]
	public void StructureStatsComeFromTheFinishedLevelOfItsSidesLayout()
	{
		load(1);

		Status a = propagate(2, "a");
		// The 152.8 health and 100.7 per hour come back as 152 and 100, truncated to whole
		// numbers. maxLevel is 3, the number of defined levels, not the levelCap of 5.
		Assert.Equal(152f, (float)a.health);
		Assert.Equal(100f, (float)a.resourcesPerHour);
		Assert.Equal(3, (int)a.maxLevel);
		Assert.Equal(Status.ID_TYPE_RESOURCE, (int)a.idType);
		// Level 1 needs star command level 2 to upgrade, and sc is at level 2, so the upgrade is
		// allowed.
		Assert.Equal(Status.UPGRADABLE, (int)a.upgradable);

		// Upgrading to 2: level 2 is stored, level 1 counts until built.
		Status b = propagate(2, "b");
		Assert.Equal(2, (int)b.level);
		Assert.Equal(1, b.currentLevel);
		Assert.Equal(152f, (float)b.health);

		Status c = propagate(2, "c");
		Assert.Equal(300f, (float)c.health);
		// Level 2 needs star command 3, but sc is only at level 2. d, at level 3, is already at
		// maxLevel 3.
		Assert.Equal(Status.UPGRADE_SC_LEVEL_TOO_LOW, (int)c.upgradable);
		Assert.Equal(Status.UPGRADE_MAX_LEVEL_REACHED, (int)propagate(2, "d").upgradable);

		// On the enemy side, a is read from dataList[2], where it is at level 3, giving 500
		// health.
		Assert.Equal(500f, (float)propagate(2, "a", Status.TYPE_ENEMY).health);
	}

	[Fact]
	public void StarCommandUpgradeWaitsForThePlayerLevelOfItsNextLevel()
	{
		// At player level 3 with sc at level 2, the next level's playerLevel of 9 is reported, and
		// the upgrade waits for it.
		DataSystem data = load(3);
		Status station = propagate(0, "sc");
		Assert.Equal(9, (int)station.playerLevel);
		Assert.Equal(Status.UPGRADE_PLAYER_LEVEL_TOO_LOW, (int)station.upgradable);

		// The handler counts refreshes. Setting the level to 9 and calling refresh once fires it
		// exactly once and lifts the block.
		int refreshed = 0;
		station.onRefreshed += s => refreshed++;
		data.dataList[1][0]["level"] = new JSONData(9);
		station.refresh();
		Assert.Equal(1, refreshed);
		Assert.Equal(Status.UPGRADABLE, (int)station.upgradable);
	}

	[Fact]
	public void MinesTakeTheResearchedDataLevelAndSkillsTheSkillTable()
	{
		load(1);

		// p is stored at level 1 but reports level 2 and attack 20. These match level 2 of table
		// entry 401, which q holds at level 2.
		Status mine = propagate(Status.ID_MINE_2, "p");
		Assert.Equal(2, (int)mine.level);
		Assert.Equal(20f, (float)mine.attack);
		Assert.Equal(2, (int)mine.maxLevel);
		Assert.Equal(Status.ID_TYPE_MINE, (int)mine.idType);

		// s comes from the skill table: level 2 gives attack 8, and levelCap 3 gives maxLevel 3.
		Status skill = propagate(Status.ID_SKILL_1, "s");
		Assert.Equal(8f, (float)skill.attack);
		Assert.Equal(3, (int)skill.maxLevel);
		Assert.Equal(Status.ID_TYPE_SKILL, (int)skill.idType);
		Assert.Equal(Status.UPGRADABLE, (int)skill.upgradable);
	}
}
