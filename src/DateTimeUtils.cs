/*
 * Static helpers that count calendar boundaries and seconds between DateTime values.
 */
using System;
using UnityEngine;

public class DateTimeUtils
{

    /// <summary>
    /// Truncates both dates to midnight, so 23:00 and 01:00 the next day give 1, and the result is
    /// negative when date2 is earlier.
    /// </summary>
    public static int GetMidnightsBetweenDates(DateTime date1, DateTime date2)
    {
        var d1 = date1.Subtract(date1.TimeOfDay);
        var d2 = date2.Subtract(date2.TimeOfDay);
        
        return (d2 - d1).Days;
    }

    /// <summary>
    /// Ignores days and direction, so month 11 to month 2 of the next year gives |12 - 9| = 3.
    /// </summary>
    public static int GetMonthChangesBetweenDates(DateTime date1, DateTime date2)
    {
        var yearsDiff = date2.Year - date1.Year;
        var monthsDiff = date2.Month - date1.Month;

        return Mathf.Abs(yearsDiff*12 + monthsDiff);
    }

    public static int GetSecondsUntilMidnight(DateTime date)
    {
        var midnight = date.Subtract(date.TimeOfDay).AddDays(1);
        var difference = midnight - date;
        return (int)difference.TotalSeconds;
    }

    public static int GetSecondsBetweenDates(DateTime dt1, DateTime dt2)
    {
        TimeSpan ts = dt2 - dt1;
        double s = ts.TotalSeconds;
        return (int)Mathf.Clamp((float)s, int.MinValue, int.MaxValue);
    }   
}
