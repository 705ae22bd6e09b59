/*
 * Obsolete date helpers that snap a date to month or year boundaries, build month ranges relative
 * to a date, and convert a UTC time into one of six Australian region time zones. Boundary results
 * are at midnight with kind Unspecified, and MonthEnd and GetMonthRange build on StartOfMonth and
 * EndOfMonth.
 */
#pragma warning disable CS0618 // Type or member is obsolete
using System;
using System.Linq;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Service.ExtensionMethods
{
    [Obsolete("use DateTimeExtension in common module")]
    public static class DateExtensions
    {
        public static DateTime StartOfMonth(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0, DateTimeKind.Unspecified);
        }

        public static DateTime StartOfYear(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
        }

        public static DateTime EndOfMonth(this DateTime dateTime)
        {
            // Adding a month then stepping back a day gives the last day at midnight, e.g. 15 Feb
            // 2024 becomes 1 Feb, then 1 Mar, then 29 Feb.
            return dateTime.StartOfMonth().AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Get date at start of month n months after date. n can be negative.
        /// </summary>
        public static DateTime MonthStart(this DateTime dateTime, int n)
        {
            return dateTime.StartOfMonth().AddMonths(n);
        }

        public static DateTime MonthEnd(this DateTime dateTime, int n)
        {
            return dateTime.StartOfMonth().AddMonths(n).EndOfMonth();
        }

        /// <summary>
        /// Offsets count months from the date's own month, so on 15 May, from -2 and to 0 give 1
        /// Mar through 31 May at midnight.
        /// </summary>
        public static (DateTime from, DateTime to) GetMonthRange(this DateTime dateTime, int from, int to)
        {
            if (from > to) throw new ArgumentException("fromMonth > toMonth");
            return (dateTime.MonthStart(from), dateTime.MonthEnd(to));
        }

        public static DateTime ToMarketTime(this DateTime datetime, TimeZoneRegions timeZone)
        {
            var ausTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneRegion(timeZone));
            // The input is treated as UTC; a value whose Kind is Local makes ConvertTimeFromUtc
            // throw.
            return TimeZoneInfo.ConvertTimeFromUtc(datetime, ausTimeZone);
        }

        private static string TimeZoneRegion(TimeZoneRegions timeZoneRegions)
        {
            // Only the six listed regions map to a zone id; any other value throws
            // ArgumentException.
            return timeZoneRegions switch
            {
                TimeZoneRegions.NT => "AUS Central Standard Time",
                TimeZoneRegions.SA => "Cen. Australia Standard Time",
                TimeZoneRegions.NSW => "AUS Eastern Standard Time",
                TimeZoneRegions.QLD => "E. Australia Standard Time",
                TimeZoneRegions.WA => "W. Australia Standard Time",
                TimeZoneRegions.TAS => "Tasmania Standard Time",
                _ => throw new ArgumentException($"Time zone not supported {timeZoneRegions}")
            };
        }
    }
}
