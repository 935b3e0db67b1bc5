/*
 * Checks TimeSystem's conversions between server date strings, DateTime values and display text.
 * Both the Z-suffixed form and the space-separated form parse to the same UTC value. Empty counts
 * as past. Spans show as their two largest units or as a clock.
 */
using System;
using Xunit;

public class TimeSystemTests : GameTest
{
	[Fact]
	public void ServerDatesAreUtcAndEmptyIsLongPast()
	{
		DateTime expected = new DateTime(2030, 5, 6, 7, 8, 9, DateTimeKind.Utc);
		Assert.Equal(expected, TimeSystem.parseDateTime("2030-05-06T07:08:09Z"));
		Assert.Equal(expected, TimeSystem.parseDateTime("2030-05-06 07:08:09"));
		Assert.Equal(DateTimeKind.Utc, TimeSystem.parseDateTime("2030-05-06 07:08:09").Kind);
		Assert.Equal("2030-05-06T07:08:09Z", TimeSystem.format(expected));

		Assert.True(TimeSystem.timeInPast(""));
		Assert.True(TimeSystem.timeInPast("2000-01-01T00:00:00Z"));
		Assert.False(TimeSystem.timeInPast(TimeSystem.addTimeToNow(0, 1, 0, 0)));
		// Ten minutes ahead reads as 598 to 600 seconds, leaving room for time passing between the
		// two calls.
		Assert.InRange(TimeSystem.stringDateToTimeSpan(TimeSystem.addTimeToNow(0, 0, 10, 0)).TotalSeconds, 598, 600);
		// The second date is subtracted from the first: 05:00 minus 07:00 gives minus two hours.
		Assert.Equal(TimeSpan.FromHours(-2), TimeSystem.stringDateDiff("2030-05-06T05:00:00Z", "2030-05-06T07:00:00Z"));
	}

	[Fact]
	public void SpansShowTheirTwoLargestUnitsOrAClock()
	{
		Assert.Equal("2d 5h", TimeSystem.timeSpanToTime(new TimeSpan(2, 5, 30, 0)));
		Assert.Equal("3h 20m", TimeSystem.timeSpanToTime(new TimeSpan(3, 20, 15)));
		Assert.Equal("4m 10s", TimeSystem.secondsToTime(250));
		Assert.Equal("9s", TimeSystem.secondsToTime(9));
		// Zero gives an empty string, and a negative count shows the same as its positive value.
		Assert.Equal(string.Empty, TimeSystem.secondsToTime(0));
		Assert.Equal("4m 10s", TimeSystem.secondsToTime(-250));

		// In clock form, days fold into hours: 1 day and 2 hours show as 26.
		Assert.Equal("26:00:05", TimeSystem.timeSpanToTime(new TimeSpan(1, 2, 0, 5), true));
		Assert.Equal("4:05", TimeSystem.timeSpanToTime(TimeSpan.FromSeconds(245), true));
	}
}
