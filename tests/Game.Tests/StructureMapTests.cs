/*
 * Checks how StructureMap and SkillMap turn the level tables in dataList[0] and dataList[4] into
 * one-based per-level records, including the fallbacks past the last level and the caps on the
 * maximum level. Each test loads its table into fresh data from NewData first.
 */
using Xunit;

public class StructureMapTests : GameTest
{
	/// <summary>
	/// bay has a levelCap of 2 but three levels. Its level 2 sets its own level field to 7.
	/// gattling skips key "2".
	/// </summary>
	const string STRUCTURES = """
		[{"id": 6, "name": "bay", "levelCap": 2, "levels": {
			"1": {"dronesSize": 4, "attack": 30, "rate": 2, "buildTime": 60},
			"2": {"level": 7, "debug": "second"},
			"3": {"resource1": 900}}},
		 {"id": 50, "name": "hall", "levelCap": 10, "levels": {"1": {"gridSize": 4}}},
		 {"id": 8, "name": "gattling", "levelCap": 9, "levels": {"1": {"health": 100}, "3": {"health": 300}}}]
		""";

	[Fact]
	public void LevelsLoadFromTheStructureList()
	{
		NewData().dataList[0] = J(STRUCTURES);

		StructureLevel first = StructureMap.getLevel(6, 1);
		Assert.Equal(1, (int)first.level);
		Assert.Equal("bay", (string)first.name);
		Assert.Equal(4, (int)first.droneSize);
		Assert.Equal(60, (int)first.buildTime);
		// damagePerSecond is derived rather than stored: this level's attack of 30 and rate of 2
		// yield 15.
		Assert.Equal(15f, first.damagePerSecond);
		// A level's own level field, here 7, wins over its key.
		Assert.Equal(7, (int)StructureMap.getLevel(6, 2).level);
		Assert.Equal("second", (string)StructureMap.getLevel(6, 2).debug);
		Assert.Equal(900, (int)StructureMap.getLevel(6, 3).resource1);

		// Levels are read by key "1".."count": a gap leaves that level empty and drops the last key.
		StructureLevel[] gattling = StructureMap.getLevels(8);
		// With two keys, "1" and "2" are read: "2" is missing, so it becomes an empty level 2 with
		// health 0, and "3" is never read.
		Assert.Equal(2, gattling.Length);
		Assert.Equal(100, (int)gattling[0].health);
		Assert.Equal(2, (int)gattling[1].level);
		Assert.Equal(0, (int)gattling[1].health);
	}

	[Fact]
	public void GetLevelIsOneBasedWithFallbacksAndMaxLevelIsCapped()
	{
		NewData().dataList[0] = J(STRUCTURES);

		// Above the loaded levels: the last one; a single-level structure gives it for any level.
		Assert.Equal(900, (int)StructureMap.getLevel(6, 12).resource1);
		// hall has a single level, so both level 0 and level 5 give its gridSize of 4.
		Assert.Equal(4, (int)StructureMap.getLevel(50, 0).gridSize);
		Assert.Equal(4, (int)StructureMap.getLevel(50, 5).gridSize);
		// bay has several levels, so level 0 finds nothing; unknown IDs also give null.
		Assert.Null(StructureMap.getLevel(6, 0));
		Assert.Null(StructureMap.getLevel(-1, 1));
		Assert.Null(StructureMap.getLevel(99, 1));

		// The maximum is capped by levelCap: bay's cap of 2 beats its three levels, and hall's cap
		// of 10 gives way to its one level. An unknown ID gives 0.
		Assert.Equal(2, StructureMap.getMaxLevel(6));
		Assert.Equal(1, StructureMap.getMaxLevel(50));
		Assert.Equal(0, StructureMap.getMaxLevel(99));
	}

	[Fact]
	public void SkillLevelsAreOneBasedAndCapped()
	{
		DataSystem data = NewData();
		data.dataList[4] = J("""
			[{"id": 300, "name": "rage", "levelCap": 2, "levels": {"1": {"attack": 5, "cool": "30"}, "2": {"attack": 8}, "3": {"attack": 9}}},
			 {"id": 301, "name": "slam", "levels": {"1": {"attack": 1}}}]
			""");

		Assert.Equal(8f, (float)SkillMap.getLevel(300, 2).attack);
		Assert.Equal(2, (int)SkillMap.getLevel(300, 2).level);
		Assert.Equal("30", (string)SkillMap.getLevel(300, 1).cool);
		// Level 7 falls back to the last loaded level, 3, with attack 9, even though levelCap is
		// 2.
		Assert.Equal(9f, (float)SkillMap.getLevel(300, 7).attack);
		// Unlike StructureMap, no single-level fallback: level 0 is never valid.
		Assert.Null(SkillMap.getLevel(301, 0));
		Assert.Null(SkillMap.getLevel(-1, 1));
		// rage is capped at 2 by its levelCap. slam has no levelCap and gives 0 despite having one
		// level.
		Assert.Equal(2, SkillMap.getMaxLevel(300));
		Assert.Equal(0, SkillMap.getMaxLevel(301));
	}
}
