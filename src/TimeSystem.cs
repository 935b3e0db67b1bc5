using System;
using System.Globalization;

/// <summary>
/// Server-aligned clock and the date text helpers. Dates travel as UTC text
/// ("yyyy-MM-ddTHH:mm:ssZ"; "yyyy-MM-dd HH:mm:ss" without a zone is read as UTC too). The login
/// reply's server time sets the offset, so UtcNow follows the server's clock.
/// </summary>
public static class TimeSystem
{
	static TimeSpan serverOffset = TimeSpan.Zero;

	public static DateTime UtcNow
	{
		get { return DateTime.UtcNow + serverOffset; }
	}

	public static void setServerTime(string serverTime)
	{
		serverOffset = parseDateTime(serverTime) - DateTime.UtcNow;
	}

	public static string format(DateTime dateTime)
	{
		return dateTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// An empty or missing date reads as DateTime.MinValue, which is always in the past.
	/// </summary>
	public static DateTime parseDateTime(string date)
	{
		if (string.IsNullOrEmpty(date)) {
			return DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
		}
		return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
	}

	public static bool timeInPast(DateTime dateTime)
	{
		return dateTime <= UtcNow;
	}

	public static bool timeInPast(string date)
	{
		return timeInPast(parseDateTime(date));
	}

	public static string addTimeToNow(int days, int hours, int minutes, int seconds)
	{
		return format(UtcNow + new TimeSpan(days, hours, minutes, seconds));
	}

	/// <summary>
	/// The time from now until the date: positive for a date ahead, negative for one gone by.
	/// </summary>
	public static TimeSpan stringDateToTimeSpan(string date)
	{
		return parseDateTime(date) - UtcNow;
	}

	/// <summary>
	/// from minus to; for example now and an attack date give the time since the attack.
	/// </summary>
	public static TimeSpan stringDateDiff(string from, string to)
	{
		return parseDateTime(from) - parseDateTime(to);
	}

	public static string secondsToTime(int seconds)
	{
		return timeSpanToTime(TimeSpan.FromSeconds(seconds));
	}

	/// <summary>
	/// The length of the span, whatever its sign. As a clock: "m:ss" or "h:mm:ss". Otherwise the
	/// two largest units, such as "2d 5h", "3h 20m", "4m 10s" or "9s", and empty for a zero span.
	/// </summary>
	public static string timeSpanToTime(TimeSpan span, bool clock = false)
	{
		span = span.Duration();
		int hours = (int)span.TotalHours;
		if (clock) {
			if (hours > 0) {
				return string.Format("{0}:{1:00}:{2:00}", hours, span.Minutes, span.Seconds);
			}
			return string.Format("{0}:{1:00}", span.Minutes, span.Seconds);
		}
		if (span.Days > 0) {
			return string.Format("{0}d {1}h", span.Days, span.Hours);
		}
		if (span.Hours > 0) {
			return string.Format("{0}h {1}m", span.Hours, span.Minutes);
		}
		if (span.Minutes > 0) {
			return string.Format("{0}m {1}s", span.Minutes, span.Seconds);
		}
		if (span.Seconds > 0) {
			return string.Format("{0}s", span.Seconds);
		}
		return string.Empty;
	}
}
