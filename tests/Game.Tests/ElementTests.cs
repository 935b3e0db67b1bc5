/*
 * Checks how element data is read and used. ElementBoard maps each color and slot to an
 * ElementType, with power read as pow over 100, and compares new elements against it.
 * ElementGenerationData reads a refining job and its instant cost. ElementSystem combines the
 * player's refinery, quartzes, running job and merchant with the settings to decide what can be
 * made or bought. generating and player build that player JSON with times offset from now.
 */
using System;
using Xunit;

public class ElementTests : GameTest
{
	[Fact]
	public void BoardReadsKnownColorsFillsEveryTypeAndKeepsEnumOrder()
	{
		// r1 is DroneAttackUp, g2 CapitalShipHPUp and b3 BattleRewardUp; p matches no type.
		ElementBoard board = new ElementBoard(J("""
			{"b": {"3": {"level": 1, "pow": 40}}, "r": {"1": {"level": 2, "pow": 250}},
			 "p": {"1": {"level": 5, "pow": 999}}, "g": {"2": {"level": 1, "pow": 100}}}
			"""));

		ElementType[] types = (ElementType[])Enum.GetValues(typeof(ElementType));
		// The board holds one entry for every enum value, in enum order, including types the JSON
		// lacks.
		Assert.Equal(types, board.hasElements.ConvertAll(e => e.type).ToArray());
		// 250 over 100 is 2.5; 100 gives 1 and 40 gives 0.4.
		Assert.Equal(2.5f, board.getElementPower(ElementType.DroneAttackUp));
		Assert.Equal(1f, board.getElementPower(ElementType.CapitalShipHPUp));
		Assert.Equal(0.4f, board.getElementPower(ElementType.BattleRewardUp));
		Assert.True(board.getElementData(ElementType.MineAttackUp).isEmpty);

		// prev and next wrap around the ends.
		ElementData first = board.hasElements[0], last = board.hasElements[types.Length - 1];
		// The first entry's previous is the last entry, and the last entry's next is the first.
		Assert.Same(last, board.getPrevElementData(first));
		Assert.Same(first, board.getNextElementData(last));
		Assert.Same(board.hasElements[1], board.getNextElementData(first));

		// A null JSON leaves the board as it was.
		board.setFromJson(null);
		Assert.Equal(2.5f, board.getElementPower(ElementType.DroneAttackUp));
	}

	[Fact]
	public void CollectStateComparesPowerOnlyAndAnEmptySlotIsSet()
	{
		ElementBoard board = new ElementBoard(J("""{"r": {"1": {"level": 2, "pow": 250}}}"""));

		// Level is ignored: level 3 at pow 250 equals the held level 2 at pow 250.
		Assert.Equal(ElementCollectState.Equal, board.getElementCollectState(new ElementData(3, 250, "r", "1")));
		Assert.Equal(ElementCollectState.Upper, board.getElementCollectState(new ElementData(1, 300, "r", "1")));
		Assert.Equal(ElementCollectState.Lower, board.getElementCollectState(new ElementData(5, 100, "r", "1")));
		// Slot r2 is empty, so any element there is Set, even at power 0.
		Assert.Equal(ElementCollectState.Set, board.getElementCollectState(new ElementData(1, 0, "r", "2")));
	}

	[Fact]
	public void GenerationReadsItsSlotAndUtcTimes()
	{
		ElementGenerationData generation = new ElementGenerationData();
		generation.setFromJson(J("""
			{"genStart": "2030-01-01T00:00:00Z", "genEnd": "2030-01-01T02:30:00Z", "level": 2, "pow": 150, "color": "g", "slot": "3"}
			"""));

		Assert.True(generation.initialized);
		// genEnd becomes refineEnd and keeps its UTC kind.
		Assert.Equal(new DateTime(2030, 1, 1, 2, 30, 0, DateTimeKind.Utc), generation.refineEnd);
		Assert.Equal(DateTimeKind.Utc, generation.refineEnd.Kind);
		Assert.Equal(ElementType.CommandCenterHPUp, generation.elementData.type);
		// ElementData.power holds the raw pow of 150, not the board's pow over 100.
		Assert.Equal(150, (int)generation.elementData.power);
	}

	[Fact]
	public void InstantGenerationCostsTheTimeLeft()
	{
		// The cost reads diamondRate time from the settings: one hour is 3600 / 60 = 60 diamonds,
		// or 59 once the test's own time has passed.
		NewData().dataList[6] = J("""{"diamondRate": {"time": 60}}""");
		ElementGenerationData generation = new ElementGenerationData();
		generation.setFromJson(J(generating(1)));

		// One hour left at 60 seconds a diamond.
		Assert.InRange(generation.requireInstantDiamonds, 59, 60);
	}

	/// <summary>
	/// The job started an hour ago and ends endHours from now.
	/// </summary>
	static string generating(double endHours)
	{
		return "{\"genStart\": \"" + At(-1) + "\", \"genEnd\": \"" + At(endHours) + "\", \"level\": 1, \"pow\": 10, \"color\": \"r\", \"slot\": \"1\"}";
	}

	/// <summary>
	/// Refinery levels 1 and 2 make element levels 1 and 2; level 3 makes no higher level.
	/// </summary>
	const string REFINERY = """
		[{"id": 700, "name": "refinery", "levelCap": 3, "levels": {"1": {"elementLevel": 1}, "2": {"elementLevel": 2}, "3": {"elementLevel": 2}}}]
		""";

	static string player(int refineryLevel, double builtHours, string generating, string merchant = "null", int vipPoint = 0)
	{
		// Quartzes: r1 25, r2 10, r3 30, g1 5.
		return "[{\"vip\": {\"point\": " + vipPoint + "}, \"layout\": [{\"_id\": \"e\", \"id\": 700, \"level\": " + refineryLevel
			+ ", \"built\": \"" + At(builtHours) + "\"}], \"elementSystem\": {\"quartzes\": {\"r1\": 25, \"r2\": 10, \"r3\": 30, \"g1\": 5},"
			+ " \"generating\": " + generating + ", \"merchant\": " + merchant + "}}]";
	}

	[Fact]
	public void RefineryDecidesWhatQuartzesMakeAndWhenGenerationMayStart()
	{
		DataSystem data = NewData();
		data.dataList[0] = J(REFINERY);
		// Ten quartzes make one element; genTime lists the seconds for each element level.
		data.dataList[6] = J("""{"vip": [{"requirePoint": 0}], "elementSystem": {"quartzToElement": 10, "genTime": [60, 120, 180]}}""");
		ElementSystem elements = data.elementSystem;

		data.dataList[1] = J(player(2, -1, "null"));
		Assert.Equal(2, elements.getCanGenarateElementLevel());
		// Every level up to 2 counts: r1 25/10 = 2 plus r2 10/10 = 1 gives 3; r3 is above level 2,
		// and g1's 5 is under 10.
		Assert.Equal(3, elements.getGeneretableQuartzCount("r"));
		Assert.Equal(0, elements.getGeneretableQuartzCount("g"));
		Assert.Equal(ElementGenerationState.NonGeneration, elements.getGenerationState());
		Assert.True(elements.canGenerationElement());
		// Refinery level 2 is the lowest whose elementLevel reaches 2; no level reaches 3, so the
		// result is -1.
		Assert.Equal(2, elements.getRequireElementRefineryLevel(2));
		Assert.Equal(-1, elements.getRequireElementRefineryLevel(3));
		Assert.Equal(120, elements.getElementGenTime(2));

		// An upgrade in progress still makes the previous level's elements, and blocks generation.
		data.dataList[1] = J(player(2, 1, "null"));
		// An upgrade to 2 still counts as level 1, so only r1 counts: 25/10 = 2.
		Assert.Equal(1, elements.getCanGenarateElementLevel());
		Assert.Equal(2, elements.getGeneretableQuartzCount("r"));
		Assert.False(elements.canGenerationElement());
		data.dataList[1] = J(player(1, 1, "null"));
		// A refinery still building to level 1 makes no level.
		Assert.Equal(0, elements.getCanGenarateElementLevel());

		// A job ending an hour from now is Generating and blocks a new job; one that ended half an
		// hour ago is Generated.
		data.dataList[1] = J(player(2, -1, generating(1)));
		Assert.Equal(ElementGenerationState.Generating, elements.getGenerationState());
		Assert.False(elements.canGenerationElement());
		data.dataList[1] = J(player(2, -1, generating(-0.5)));
		Assert.Equal(ElementGenerationState.Generated, elements.getGenerationState());
	}

	[Fact]
	public void QuartzMerchantSellsWhileVisitingUnsoldAndWithinTheVipCount()
	{
		DataSystem data = NewData();
		data.dataList[0] = J(REFINERY);
		data.dataList[6] = J("""{"vip": [{"requirePoint": 0, "buyQuartzCount": 1}, {"requirePoint": 100, "buyQuartzCount": 2}]}""");
		// Each call rebuilds the player with one purchase already made and the given limit, price
		// and VIP points.
		Func<string, int, int, bool> canBuy = (limit, price, vip) => {
			data.dataList[1] = J(player(1, -1, "null", "{\"limitDate\": \"" + limit + "\", \"price\": " + price + ", \"buyCount\": 1}", vip));
			return data.elementSystem.canBuyQuartzFlag;
		};

		// At 0 points the VIP count of 1 is used up; at 100 points the count of 2 allows one more.
		Assert.False(canBuy(At(1), 100, 0));
		Assert.True(canBuy(At(1), 100, 100));
		// A price of -1 blocks the purchase, and so does a limit date in the past.
		Assert.False(canBuy(At(1), -1, 100));
		Assert.False(canBuy(At(-1), 100, 100));
	}
}
