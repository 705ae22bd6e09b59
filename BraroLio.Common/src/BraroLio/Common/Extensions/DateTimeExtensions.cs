/*
 * Converts between DateTime and DateOnly, converts between UTC and Sydney time, and snaps dates to
 * month and week boundaries. The time-zone helpers look up "Australia/Sydney" on every call, and
 * ToAESTFromUtc formats the result of ConvertUtcToAest. Results differ in Kind: SOM and EOM return
 * Local, while StartOfMonth and the DateOnly conversions return Unspecified.
 */
using System;

namespace BraroLio.Common.Extensions
{
    public static class DateTimeExtensions
    {

        public static DateOnly ToDateOnly(this DateTime dt) => new DateOnly(dt.Year, dt.Month, dt.Day);

        public static DateTime? ToDateTime(this DateOnly? dt)
            => dt == null ? null : new DateTime(dt.Value.Year, dt.Value.Month, dt.Value.Day, 0, 0, 0,
                DateTimeKind.Unspecified);

        public static DateTime ToDateTime(this DateOnly dt)
            => new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, DateTimeKind.Unspecified);

        public static DateTime ConvertUtcToAest(this DateTime utcDateTime)
        {
            var aestTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Australia/Sydney");
            return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, aestTimeZone);
        }

        public static DateTime ConvertAestToUtc(this DateTime aestTime)
        {
            var aestTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Australia/Sydney");
            return TimeZoneInfo.ConvertTimeToUtc(aestTime, aestTimeZone);
        }

        public static DateTime SOM(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1, 0, 0, 0, DateTimeKind.Local);
        }

        public static DateTime EOM(this DateTime dt)
        {
            // Returns midnight at the start of the month's last day, not its end. Any February day
            // in a leap year gives the 29th at 00:00.
            return new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month), 0, 0, 0, DateTimeKind.Local);
        }

        public static DateTime EndOfPreviousMonth(this DateTime dt)
        {
            // Steps one day back from the first of the month, which gives the previous month's
            // last day at midnight with Local kind.
            return dt.SOM().AddDays(-1);
        }

        public static DateTime StartOfWeek(this DateTime dt)
        {
            // DayOfWeek counts Sunday as 0, so weeks start on Sunday. A Wednesday (3) moves back
            // three days, and EndOfWeek is the following Saturday at midnight.
            return dt.Date.AddDays(-((int)dt.DayOfWeek));
        }

        public static DateTime EndOfWeek(this DateTime dt)
        {
            return dt.StartOfWeek().AddDays(6);
        }

        public static DateTime StartOfMonth(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        public static string ToAESTFromUtc(this DateTime utcTime, string format = "dd/MM/yyyy hh:mm tt")
        {
            return utcTime.ConvertUtcToAest().ToString(format);
        }


    }
}
