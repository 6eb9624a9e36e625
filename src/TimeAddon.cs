/*
 * Static helpers for Unix-second timestamps and for turning a count of seconds into short text.
 * Timestamps are cut to whole seconds, so a deadline stored with GetUnixTimeAfterSeconds can later
 * be compared with GetSecondsUntilUnixTime.
 */
using System;

public class TimeAddon {
	public enum TimeFormatOptions { DaysHoursMinutesSeconds, DaysHoursMinutes, DaysHours, HoursMinutesSeconds, HoursMinutes, MinutesSeconds, Hours, Seconds };
	
	public static int GetUnixTimeNow() {
		// This counts from the UTC clock, so the value does not depend on the local time zone.
		return (int) (DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).TotalSeconds;
	}	
	
	/// <summary>
	/// Negative once the given time has passed.
	/// </summary>
	public static int GetSecondsUntilUnixTime(int unixTime) {
        return unixTime - GetUnixTimeNow();
	}
	
	public static int GetUnixTimeAfterSeconds(int seconds) {
		return GetUnixTimeNow() + seconds;
	}
	
	/// <summary>
	/// Uses the local clock, unlike the Unix helpers, and gives fractional seconds since local
	/// midnight.
	/// </summary>
	public static float GetSecondsSinceToday() {
		return (float) DateTime.Now.Subtract(DateTime.Today).TotalSeconds;
	}
	
	public static int GetSecondsOfADay() {
		return 86400;
	}
	
	/// <summary>
	/// The largest unit uses a Total value, so it is not capped: 90061 seconds gives "1d : 1h : 1m
	/// : 01s" with days, but "25h : 1m : 01s" with HoursMinutesSeconds. Seconds shows only the
	/// seconds part, so 90 gives "30s".
	/// </summary>
	public static string ConvertSecondsToTimeString(int seconds, TimeFormatOptions timeFormatOption) {
		
		TimeSpan time = TimeSpan.FromSeconds(seconds);
		if (timeFormatOption == TimeFormatOptions.DaysHoursMinutesSeconds) {
			
			return string.Format("{0:D1}d : {1:D1}h : {2:D1}m : {3:D2}s", (int)time.TotalDays, time.Hours, time.Minutes, time.Seconds);
		}else if(timeFormatOption == TimeFormatOptions.HoursMinutesSeconds) {
			return string.Format("{0:D1}h : {1:D1}m : {2:D2}s", (int)time.TotalHours, time.Minutes, time.Seconds);
		}else if(timeFormatOption == TimeFormatOptions.DaysHoursMinutes) {
			return string.Format("{0:D1}d : {1:D1}h : {2:D2}m", (int)time.TotalDays, time.Hours, time.Minutes);
		} else if (timeFormatOption == TimeFormatOptions.DaysHours) {
			return string.Format("{0:D1}d : {1:D1}h", (int)time.TotalDays, time.Hours);
		
		} else if (timeFormatOption == TimeFormatOptions.HoursMinutes) {
			return string.Format("{0:D1}h : {1:D1}m", (int)time.TotalHours, time.Minutes);
		}	
		else if (timeFormatOption == TimeFormatOptions.MinutesSeconds) {
			return string.Format("{0:D1}m : {1:D2}s", (int)time.TotalMinutes, time.Seconds);
		} else if (timeFormatOption == TimeFormatOptions.Hours) {
			return string.Format("{0:D1}h", (int)time.TotalHours);
		
		} else if (timeFormatOption == TimeFormatOptions.Seconds) {
			return string.Format("{0:D1}s", time.Seconds);
		
		}
		
		return string.Empty;
	
	}
}
