/*
 * Converts between Unix timestamps in seconds, DateTime values and display strings, and estimates
 * the server clock. The local offset is captured once when the class loads, so the local-day
 * helpers keep using that fixed offset. GetCurrentServerTime relies on ServerTimestamp and
 * OurTimestamp being stored together at one sync point. The duration formatters treat their
 * argument as a span of seconds, not a point in time.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class TimeUtils
{
    public static readonly long EPOCH_TICKS = new DateTime(1970, 1, 1).Ticks;

    /// <summary>
    /// Offset of local time from UTC in seconds at startup, e.g. 7200 for UTC+2.
    /// </summary>
    public static readonly long LOCAL_TO_UTC_DIFF = (long)new DateTimeOffset(DateTime.Now).Offset.TotalSeconds;
    
    public const int SECONDS_PER_DAY = 86400;

    public const int SECOND_PER_HOUR = 3600;

    public static long ServerTimestamp;

    public static long OurTimestamp;

    public static string GetTimeZone()
    {
        // The sign is negated because Etc/GMT zone names use the inverted sign. UTC+2 gives
        // "Etc/GMT-2", UTC-5 gives "Etc/GMT+5", and UTC gives "Etc/GMT". Half-hour offsets are
        // rounded to a whole hour.
        int this_hour = -Mathf.RoundToInt((float)DateTimeOffset.Now.Offset.TotalSeconds / SECOND_PER_HOUR);
        string this_tmz = "Etc/GMT";
        if (this_hour > 0)
        {
            this_tmz += ("+" + this_hour);
        }
        if (this_hour < 0)
        {
            this_tmz += this_hour;
        }
        return this_tmz;
    }
    
    public static long GetTimestampNow()
    {
        return TimeUtils.ConvertDateTimeToTimestamp(DateTime.UtcNow);
    }
    
    public static long GetLocalMidnightFromUTCTimestamp(long timestamp)
    {
        // The result is local midnight in the shifted local seconds, not a UTC instant. Timestamp
        // 90000 with offset 7200 gives 97200; subtracting 97200 % 86400 (10800) leaves 86400.
        long local_timestamp = timestamp + TimeUtils.LOCAL_TO_UTC_DIFF;
        return local_timestamp - local_timestamp % TimeUtils.SECONDS_PER_DAY;
    }
    
    public static bool IsTheSameDay(long first, long second)
    {
        return TimeUtils.GetLocalMidnightFromUTCTimestamp(first) == TimeUtils.GetLocalMidnightFromUTCTimestamp(second);
    }
    
    public static long GetCurrentServerTime()
    {
        // Adds the seconds elapsed locally since the sync: server 1000, ours 990 and now 1000 give
        // 1010. If neither value has been set, this returns local now.
        return TimeUtils.ServerTimestamp + (TimeUtils.GetTimestampNow() - TimeUtils.OurTimestamp);
    }
    
    public static long ConvertDateTimeToTimestamp(DateTime date)
    {
        // Uses the ticks as they are, so the argument must already be in UTC to give a true Unix
        // time.
        return (date.Ticks - TimeUtils.EPOCH_TICKS) / TimeSpan.TicksPerSecond;
    }

    public static DateTime ConvertTimestampToLocalDateTime(long timestamp)
    {
         System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
         dtDateTime = dtDateTime.Add(TimeSpan.FromSeconds(timestamp));
         return dtDateTime.ToLocalTime();
    }
    
    public static long ConvertUtcTimestampToLocal(long timestamp)
    {
        return timestamp + TimeUtils.LOCAL_TO_UTC_DIFF; 
    }
    
    public static long GetTimestampNowMidnight()
    {
        return TimeUtils.GetLocalMidnightFromUTCTimestamp((DateTime.UtcNow.Ticks - TimeUtils.EPOCH_TICKS) / TimeSpan.TicksPerSecond);
    }

    public static long AddDaysToTimestamp(long timestamp, int days)
    {
        return timestamp + days * TimeUtils.SECONDS_PER_DAY;
    }

    public static string ConvertTimestampToDateFormat(long timestamp)
    {
        // Hours are not wrapped at 24: 90061 seconds gives "25:01:01".
        long seconds = timestamp % 60;
        string str_sec = ((seconds < 10 ? "0" : String.Empty) + seconds);
        
        long minutes = (timestamp / 60) % 60;
        string str_min = ((minutes < 10 ? "0" : String.Empty) + minutes);
        
        long hours = timestamp / SECOND_PER_HOUR;
        string str_hours = ((hours < 10 ? "0" : String.Empty) + hours);
        
        return str_hours + ":" + str_min + ":" + str_sec;
    }

    public static string ConvertTimestampToHoursAndMinutes(long timestamp)
    {
        // Seconds are dropped, not rounded: 3659 gives "01:00".
        long minutes = (timestamp / 60) % 60;
        string str_min = ((minutes < 10 ? "0" : String.Empty) + minutes);
        
        long hours = timestamp / SECOND_PER_HOUR;
        string str_hours = ((hours < 10 ? "0" : String.Empty) + hours);
        
        return str_hours + ":" + str_min;
    }

    public static string ConvertTimestampToSignificantParts(long timestamp)
    {
        long seconds = timestamp % 60;
        long minutes = (timestamp / 60) % 60;
        long hours = (timestamp / SECOND_PER_HOUR) % 24;
        long days = (timestamp / SECONDS_PER_DAY);

        // Shows the leading non-zero unit and the one below it. 3725 gives hours 1 and minutes 2,
        // and 90061 gives days 1 and hours 1. A zero lower unit is still printed.
        if (days == 0 && hours == 0 && minutes == 0)
        {
            string isd_seconds = LocalizationManager.GetText("IDS_FORMAT_TIME_SECONDS");
            return seconds + isd_seconds;
        }

        if (days == 0 && hours == 0)
        {
            string isd_minutes = LocalizationManager.GetText("IDS_FORMAT_TIME_MINUTES");
            string isd_seconds = LocalizationManager.GetText("IDS_FORMAT_TIME_SECONDS");
            return minutes + isd_minutes + " " + seconds + isd_seconds;
        }

        if (days == 0)
        {
            string isd_hours = LocalizationManager.GetText("IDS_FORMAT_TIME_HOURS");
            string isd_minutes = LocalizationManager.GetText("IDS_FORMAT_TIME_MINUTES");
            return hours + isd_hours + " " + minutes + isd_minutes;

        }
        
        string isd_days = LocalizationManager.GetText("IDS_FORMAT_TIME_DAYS");
        string isd_hoursa = LocalizationManager.GetText("IDS_FORMAT_TIME_HOURS");
        return days + isd_days + " " + hours + isd_hoursa;
    }

    public static string GetDayMonthDate(DateTime date)
    {
        CultureInfo culture = Utilities.GetCultureInfo();
        // Strips everything except day and month tokens and separators, which removes the year
        // from the culture's short date. For "dd/MM/yyyy" this leaves "dd/MM/", for "dd.MM.yyyy" "dd.MM.".
        Regex dateFormatRegex = new Regex(@"[^dM/. -]");
        string shortDatePattern = culture.DateTimeFormat.ShortDatePattern;

        shortDatePattern = dateFormatRegex.Replace(shortDatePattern, string.Empty);

        // Removes a separator left at either end: "yyyy/MM/dd" becomes "/MM/dd" and then "MM/dd",
        // and en-US "M/d/yyyy" ends as "M/d".
        if (shortDatePattern.StartsWith("/") || shortDatePattern.StartsWith("-") || shortDatePattern.StartsWith("."))
        {
            shortDatePattern = shortDatePattern.Substring(1, shortDatePattern.Length - 1);
        }

        if (shortDatePattern.EndsWith("/") || shortDatePattern.EndsWith("-") || shortDatePattern.EndsWith("."))
        {
            shortDatePattern = shortDatePattern.Substring(0, shortDatePattern.Length - 1);
        }
        
        return date.ToString(shortDatePattern, culture);
    }
    
    /// <summary>
    /// Declaration order must match calendar order, since the month number minus one is cast to
    /// this enum to build the localization key.
    /// </summary>
    public enum MonthText
    {
        IDS_JANUARY,
        IDS_FEBRUARY,
        IDS_MARCH,
        IDS_APRIL,
        IDS_MAY,
        IDS_JUNE,
        IDS_JULY,
        IDS_AUGUST,
        IDS_SEPTEMBER,
        IDS_OCTOBER,
        IDS_NOVEMBER,
        IDS_DECEMBER
    }
    
    public static string GetDayFullMonthDate(DateTime date)
    {
        // example: January 30
        string datePattern = date.ToString("M", new DateTimeFormatInfo());

        // The pattern above comes from a new DateTimeFormatInfo, which holds invariant-culture
        // patterns. Only its day digits are reused, next to the localized month name upper-cased
        // in the current culture.
        string monthName = LocalizationManager.GetText(((MonthText)(date.Month - 1)).ToString()).ToUpper();

        Match match = Regex.Match(datePattern, @"^\d");
        if (match.Success)
        {
            return match.Value + " " + monthName;
        }
        
        // In the invariant month-day pattern the day is two-digit and last, so 5 January becomes
        // the month text followed by "05".
        match = Regex.Match(datePattern, @"(\d+)$");
        if (match.Success)
        {
            return monthName + " " + match.Value;
        }

        return datePattern;
    }

    public static int GetNormalizedDayOfWeek(DayOfWeek dayOfWeek)
    {
        // Makes Monday 0 through Saturday 5 and Sunday 6, since DayOfWeek starts at Sunday 0.
        return dayOfWeek == DayOfWeek.Sunday ? 6 : dayOfWeek - DayOfWeek.Monday;
    }
}
