using System;
using Assets.Scripts.Cutscene;

/// <summary>
/// The game's clock: the device's system time as Unix time (UTC seconds or milliseconds since
/// 1970-01-01), and conversions between Unix time and DateTime.
/// </summary>
public static class DateTimeUtils
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int GetCurrentTime()
    {
        return DateTimeToUnixTime(DateTime.UtcNow);
    }

    public static long GetCurrentTimeInMs()
    {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }

    /// <summary>
    /// A local time is converted to UTC first; a time of unspecified kind (a parsed date) is taken
    /// as UTC.
    /// </summary>
    public static int DateTimeToUnixTime(DateTime dateTime)
    {
        if (dateTime.Kind == DateTimeKind.Local)
        {
            dateTime = dateTime.ToUniversalTime();
        }
        return (int)(new DateTime(dateTime.Ticks, DateTimeKind.Utc) - UnixEpoch).TotalSeconds;
    }

    /// <summary>
    /// The UTC date and time of a Unix time in seconds.
    /// </summary>
    public static DateTime UnixTimeToDateTime(int unixTime)
    {
        return UnixEpoch.AddSeconds(unixTime);
    }

    /// <summary>
    /// Tests the device's local hour: Morning 6-11, Day 12-17, Evening 18-21, Night 22-5.
    /// </summary>
    public static bool IsTimeOfDay(TimeOfDay timeOfDay)
    {
        int hour = DateTime.Now.Hour;
        switch (timeOfDay)
        {
            case TimeOfDay.Morning:
                return hour >= 6 && hour < 12;
            case TimeOfDay.Day:
                return hour >= 12 && hour < 18;
            case TimeOfDay.Evening:
                return hour >= 18 && hour < 22;
            case TimeOfDay.Night:
                return hour >= 22 || hour < 6;
        }
        return false;
    }
}
