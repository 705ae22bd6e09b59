using System;
using System.Globalization;

namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// Extension methods for <see cref="DateTime"/> formatting and parsing
/// </summary>
public static class DateTimeExtension
{
    /// <summary>
    /// Converts the UTC Date and Time to the local Date and Time in the format of dd/mm/yyyy hh:mm
    /// </summary>
    /// <param name="utcDateTime">UTC DateTime</param>
    public static string ToAlsalioLocalDateAndTime(this DateTime utcDateTime)
    {
        // SpecifyKind marks the value as UTC whatever its Kind, so a value already local would be
        // shifted a second time.
        return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)
            .ToLocalTime()
            .ToString("dd/MM/yyyy HH:mm");
    }

    /// <summary>
    /// Converts the UTC Date and Time to the local Date and Time in the format of Day dd/mm/yyyy hh:mm tt
    /// </summary>
    /// <param name="utcDateTime">UTC DateTime</param>
    public static string ToAlsalioLocalDateAndTimeLong(this DateTime utcDateTime)
    {
        // The "MMM" month name, "ddd" day name and "tt" designator follow the current culture,
        // e.g. "Mon 03/Jun/2024 2:05 PM".
        return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)
            .ToLocalTime()
            .ToString("ddd dd/MMM/yyyy h:mm tt");
    }

    /// <summary>
    /// Converts the UTC Date and Time to the local Date and Time in the format of dd/mm/yyyy hh:mm:ss
    /// </summary>
    /// <param name="utcDateTime">UTC DateTime</param>
    public static string ToAlsalioLocalDateAndTimeWithSecond(this DateTime utcDateTime)
    {
        return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)
            .ToLocalTime()
            .ToString("dd/MM/yyyy HH:mm:ss");
    }

    /// <summary>
    /// Converts the UTC Date and Time to the local Date and Time in the format of dd/mm/yyyy
    /// </summary>
    /// <param name="utcDateTime">UTC DateTime</param>
    public static string ToAlsalioLocalDate(this DateTime utcDateTime)
    {
        return DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc)
            .ToLocalTime()
            .ToString("dd/MM/yyyy");
    }

    /// <summary>
    /// Converts the Alsalio DateTime string to UTC Date and Time
    /// </summary>
    /// <param name="dateString">Alsalio Date in the format of '03/06/2024'</param>
    public static DateTime ToUtcDate(this string dateString)
    {
        // ParseExact throws a FormatException for any text not in exactly dd/MM/yyyy, e.g.
        // "3/6/2024". The date is read as UTC and kept in UTC, so its Kind is Utc.
        return DateTime.ParseExact(dateString, "dd/MM/yyyy",
            CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }
}
