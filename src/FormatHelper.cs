/*
 * Text helpers with invariant-culture numbers: durations from seconds or milliseconds, and English
 * ordinals.
 */
using System;
using System.Globalization;

public static class FormatHelper
{
    public static NumberFormatInfo numberFormatter = CultureInfo.InvariantCulture.NumberFormat;

    public static string FormatSeconds(int seconds)
    {
        string sign = seconds < 0 ? "-" : string.Empty;
        TimeSpan time = TimeSpan.FromSeconds(Math.Abs(seconds));
        // E.g. 3725 gives "1:02:05", 125 gives "2:05" and -65 gives "-1:05".
        if (time.TotalHours >= 1)
            return string.Format("{0}{1}:{2:00}:{3:00}", sign, (int)time.TotalHours, time.Minutes, time.Seconds);
        return string.Format("{0}{1}:{2:00}", sign, time.Minutes, time.Seconds);
    }

    public static string FormatTimeMillis(this int millis, bool padSeconds)
    {
        int seconds = millis / 1000;
        int rest = millis % 1000;
        // E.g. 75250 gives "1:15.250"; 5250 gives "05.250" when padded and "5.250" when not.
        if (seconds >= 60)
            return string.Format("{0}:{1:00}.{2:000}", seconds / 60, seconds % 60, rest);
        return string.Format(padSeconds ? "{0:00}.{1:000}" : "{0}.{1:000}", seconds, rest);
    }

    public static string IntToOrdinal(int number)
    {
        int lastTwo = number % 100;
        // 11 to 13, also 111 to 113, take "th" although they end in 1 to 3; e.g. 112 gives "112th"
        // and 22 gives "22nd".
        if (lastTwo >= 11 && lastTwo <= 13)
            return number + "th";
        switch (number % 10)
        {
            case 1: return number + "st";
            case 2: return number + "nd";
            case 3: return number + "rd";
            default: return number + "th";
        }
    }
}
