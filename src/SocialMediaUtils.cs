/*
 * Converts between DateTime and whole Unix seconds through UTC; GetUnixTime drops fractional
 * seconds and GetDateTime returns local time.
 */
using System;

public static class SocialMediaUtils
{
    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long GetUnixTime(DateTime dateTime)
    {
        return (long)(dateTime.ToUniversalTime() - epoch).TotalSeconds;
    }

    public static DateTime GetDateTime(long unixTime)
    {
        return epoch.AddSeconds(unixTime).ToLocalTime();
    }
}
