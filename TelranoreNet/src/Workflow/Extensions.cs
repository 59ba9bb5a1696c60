/*
 * Adjusts DateTime values. Normalize converts values of unspecified kind to UTC, and the two trim
 * methods zero out low-order parts while keeping the original kind.
 */
using System;

namespace Telranor.eNet.Workflow;

public static class Extensions
{
    public static DateTime? Normalize(this DateTime? dateTime)
    {
        if (!dateTime.HasValue)
        {
            return null;
        }

        return dateTime.GetValueOrDefault().Normalize();
    }

    /// <summary>
    /// ToUniversalTime treats an Unspecified value as local time. Local and Utc values are returned
    /// unchanged.
    /// </summary>
    public static DateTime Normalize(this DateTime dateTime)
    {
        if (dateTime.Kind == DateTimeKind.Unspecified)
        {
            return dateTime.ToUniversalTime();
        }

        return dateTime;
    }

    public static DateTime TrimMilliseconds(this DateTime dateTime)
    {
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second, 0, dateTime.Kind);
    }

    /// <summary>
    /// Zeroes the seconds and milliseconds but keeps the minutes, so 10:42:37 becomes 10:42:00.
    /// </summary>
    public static DateTime TrimMinutes(this DateTime dateTime)
    {
        return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, 0, 0, dateTime.Kind);
    }
}
