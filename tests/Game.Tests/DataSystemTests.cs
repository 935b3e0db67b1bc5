/*
 * Checks DataList's bounds and reset, then DataSystem's derived values. load fills the master list
 * (0), the settings (6), the enemy (2) and the player (1). entry builds a layout entry whose built
 * time is At(builtHours) and whose _id is unique per id, level and time; a positive offset marks
 * work still under way. The tests read resources, diamond costs, base area, build limits,
 * construction and production, and VIP state from these lists.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class DataSystemTests : GameTest
{
	[Fact]
	public void DataListChecksItsIndexBeforeTellingAndResetKeepsItsLength()
	{
		// A DataList of 2 holds indices 0 and 1; onSetData is told the index of each set.
		DataList list = new DataList(2);
		List<int> told = new List<int>();
		list.onSetData += told.Add;

		list[1] = J("[1]");
		// The out-of-range set throws before telling, so told still holds only 1.
		Assert.Throws<IndexOutOfRangeException>(() => list[2] = J("[2]"));
		Assert.Equal(new[] { 1 }, told);

		// reset empties the entries but keeps the length: index 1 reads null and can be set again,
		// and index 2 still throws on read.
		list.reset();
		Assert.Null(list[1]);
		list[1] = J("[3]");
		Assert.Equal(new[] { 1, 1 }, told);
		Assert.Throws<IndexOutOfRangeException>(() => list[2]);
	}

	static DataSystem load(string layout, string enemyLayout = "[]")
	{
		DataSystem data = NewData();
		// The star command's gridSize grows 20, 24, 28 by level; the metal entry's quantity rises
		// as reqScLvforQty rises.
		data.dataList[0] = J("""
			[{"id": 0, "name": "sc", "levelCap": 3, "levels": {"1": {"gridSize": 20}, "2": {"gridSize": 24}, "3": {"gridSize": 28}}},
			 {"id": 2, "name": "metal", "levelCap": 3, "levels": {"1": {"quantity": 1, "reqScLvforQty": 1, "resourcesPerHour": 100},
				"2": {"quantity": 2, "reqScLvforQty": 3, "resourcesPerHour": 200}, "3": {"quantity": 3, "reqScLvforQty": 5}}},
			 {"id": 10, "name": "drone", "levelCap": 3, "levels": {"1": {}}}]
			""");
		// One diamond buys 60 seconds, 100 resource1 or 1 resource3; VIP levels start at 0, 100
		// and 300 points.
		data.dataList[6] = J("""
			{"diamondRate": {"time": 60, "resource1": 100, "resource3": 1},
			 "vip": [{"requirePoint": 0, "resourceGainRate": 100},
				{"requirePoint": 100, "resourceGainRate": 110, "shorten": {"0": {"interval": 3600, "value": 300}}},
				{"requirePoint": 300, "resourceGainRate": 150}]}
			""");
		data.dataList[2] = J("[{\"layout\": " + enemyLayout + "}]");
		// 150 points put the player at VIP level 1; the construction shortening was used half an
		// hour ago.
		data.dataList[1] = J("[{\"resource1\": 100, \"resource2\": 50, \"resource3\": 0, \"vip\": {\"point\": 150, \"shortenUsed\": {\"0\": \""
			+ At(-0.5) + "\"}}, \"layout\": " + layout + "}]");
		return data;
	}

	static string entry(int id, int level, double builtHours)
	{
		return "{\"_id\": \"" + id + "-" + level + "-" + builtHours + "\", \"id\": " + id + ", \"level\": " + level + ", \"built\": \"" + At(builtHours) + "\"}";
	}

	[Fact]
	public void ResourcesAndDiamondCosts()
	{
		DataSystem data = load("[]");

		// Holding exactly the cost is enough; one more of any resource is not.
		Assert.True(data.hasEnoughResources(100, 50, 0));
		Assert.False(data.hasEnoughResources(101, 0, 0));
		Assert.False(data.hasEnoughResources(0, 51, 0));
		Assert.False(data.hasEnoughResources(0, 0, 1));

		// Rounded up; nothing for nothing.
		Assert.Equal(1, DataSystem.calcDiamondCostOfTime(60));
		// 61 seconds over 60 is 1.02, rounded up to 2.
		Assert.Equal(2, DataSystem.calcDiamondCostOfTime(61));
		Assert.Equal(0, DataSystem.calcDiamondCostOfTime(0));
		Assert.Equal(0, DataSystem.calcDiamondCostOfTime(-30));
		// 250 over 100 is 2.5, rounded up to 3.
		Assert.Equal(3, DataSystem.calcDiamondCostOfResource1(250));
		Assert.Equal(7, DataSystem.calcDiamondCostOfResource3(7));
	}

	[Fact]
	public void BaseAreaAndBuildLimitsFollowTheFinishedStarCommandLevel()
	{
		// The star command is being upgraded to 3: level 2 counts.
		DataSystem data = load("[" + entry(0, 3, 1) + "," + entry(2, 1, -1) + "]", "[]");

		// The star command is still upgrading to 3 for another hour, so level 2 counts and the
		// area is 24.
		Assert.Equal(2, data.getStarCommandLevel());
		Assert.Equal(24, data.getBaseAreaSize(0));
		// A base without a star command (a titan area) has the largest area.
		Assert.Equal(28, data.getBaseAreaSize(1));

		// At star command level 2, only metal level 1 needs 2 or less, so its quantity of 1
		// applies.
		Assert.Equal(1, data.getMaxBuildableAtCurrentSCLevel(2));
		Assert.Equal(3, data.getNextReqScLvforQty(2));
		Assert.Equal(0, data.getMaxBuildableWithSCLevel(2, 0));
		// Level 9 meets all of the levels, so the quantity is 3; level 0 meets none.
		Assert.Equal(3, data.getMaxBuildableWithSCLevel(2, 9));
		Assert.Equal(1, data.getPlayerStructureAmountByID(2));
	}

	[Fact]
	public void ConstructionCountAndProductionSkipResearchAndUnfinishedWork()
	{
		// The refinery still building to level 1 adds nothing to production.
		DataSystem data = load("[" + entry(0, 3, 1) + "," + entry(2, 2, -1) + "," + entry(2, 1, 1) + "," + entry(2, 2, 1) + "," + entry(10, 2, 1) + "]");

		// The star command and two refineries are building; the drone's research does not count.
		Assert.Equal(3, data.currentConstructionAmount);
		// 200 + 100 (the one upgrading to 2 still produces at 1), at VIP level 1's 110%.
		Assert.Equal(new[] { 330, 0, 0 }, data.getBaseTotalResourcesPerHour());
	}

	[Fact]
	public void VipLevelProgressAndShortening()
	{
		DataSystem data = load("[]");
		VipSystem vip = data.vipSystem;

		// 150 points lie between 100 and 300: progress is (150-100)/(300-100) = 0.25, and the rate
		// is 110 over 100.
		Assert.Equal(1, vip.level);
		Assert.Equal(300, vip.nextLevelPoint);
		Assert.Equal(0.25f, vip.pointProgress);
		Assert.Equal(1.1f, vip.getResourceGainRate(), 5);
		// Used half an hour ago with an hour's interval: cooling down; research is not shortened at all.
		Assert.True(vip.checkCoolTime(VipShortenMode.Construction));
		Assert.False(vip.canShorten(VipShortenMode.Construction));
		Assert.False(vip.canShorten(VipShortenMode.Research));

		// The VIP object reads list 1 anew, so new data takes effect at once; two hours ago is
		// past the 3600-second interval.
		data.dataList[1] = J("[{\"vip\": {\"point\": 150, \"shortenUsed\": {\"0\": \"" + At(-2) + "\"}}}]");
		Assert.True(vip.canShorten(VipShortenMode.Construction));

		data.dataList[1] = J("[{\"vip\": {\"point\": 500}}]");
		// 500 points pass the top level's 300, so progress is capped at 1 and the next-level point
		// stays at the top level's 300.
		Assert.Equal(2, vip.level);
		Assert.Equal(1f, vip.pointProgress);
		Assert.Equal(300, vip.nextLevelPoint);
	}
}
