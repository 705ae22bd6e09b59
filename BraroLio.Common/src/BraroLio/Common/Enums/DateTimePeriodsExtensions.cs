/*
 * Infers the spacing of a date series from its first two entries, returning a period kind with a
 * count, and formats such a pair as short text. The nullable overload drops nulls and passes the
 * rest to the array overload. That overload tests the gap against minute, hour, day, week and
 * month rules in a fixed order, and the first rule that matches decides the result.
 */
using System;
using System.Linq;

namespace BraroLio.Common.Enums
{
    public static class DateTimePeriodsExtensions
    {
        public static (DateTimePeriods, int) GetDateTimePeriods(this DateTime?[] input)
        {
            // Nulls are removed first, so the two dates compared are the first two non-null ones.
            return input.Where(x => x.HasValue).Select(x => x.Value).ToArray().GetDateTimePeriods();
        }

        public static (DateTimePeriods, int) GetDateTimePeriods(this DateTime[] input)
        {
            // Fewer than two dates leave no gap to measure; beyond that only input[0] and input[1]
            // are read.
            if (input.Length < 2)
            {
                return (DateTimePeriods.None, 0);
            }

            var interval = 0;

            var ticksDelta = input[1] - input[0];
            var minutesDelta = ticksDelta.TotalMinutes;
            // Gaps under an hour, including negative ones when dates run backwards, become
            // minutes; the cast truncates, so 59.9 minutes gives 59.
            if (minutesDelta < 60)
            {
                interval = (int)minutesDelta;
                return (DateTimePeriods.Minute, interval);
            }
            if (minutesDelta < 24 * 60)
            {
                // Within a day, whole hours become Hour (120 minutes gives Hour, 2), and anything
                // else stays in minutes (90 gives Minute, 90).
                if (minutesDelta % 60 == 0)
                {
                    interval = (int)minutesDelta / 60;
                    return (DateTimePeriods.Hour, interval);
                }
                else
                {
                    interval = (int)minutesDelta;
                    return (DateTimePeriods.Minute, interval);
                }
            }
            var daysDelta = ticksDelta.TotalDays;
            if (daysDelta < 7)
            {
                interval = (int)daysDelta;
                return (DateTimePeriods.Day, interval);
            }
            // Weeks need both dates on a Sunday and a whole multiple of 7 days, so 14 days between
            // Sundays gives Week, 2.
            if (input[0].DayOfWeek == DayOfWeek.Sunday && input[1].DayOfWeek == DayOfWeek.Sunday && daysDelta % 7 == 0)
            {
                interval = (int)daysDelta / 7;
                return (DateTimePeriods.Week, interval);
            }
            if (daysDelta < 28)
            {
                interval = (int)daysDelta;
                return (DateTimePeriods.Day, interval);
            }
            // Month rules need both dates on day 1 of different months, counted as year*12+month.
            if (input[0].Day == 1 && input[1].Day == 1 && (input[0].Month != input[1].Month || input[0].Year != input[1].Year))
            {
                var monthsInit = input[0].Year * 12 + input[0].Month;
                var monthsFinal = input[1].Year * 12 + input[1].Month;
                var monthsDelta = monthsFinal - monthsInit;
                // Twelve is tested before four, so 12 months gives Year, 1, 8 gives Yearly, 2 and
                // 3 gives Month, 3.
                if (monthsDelta % 12 == 0)
                {
                    interval = monthsDelta / 12;
                    return (DateTimePeriods.Year, interval);
                }
                if (monthsDelta % 4 == 0)
                {
                    interval = monthsDelta / 4;
                    return (DateTimePeriods.Yearly, interval);
                }
                interval = monthsFinal - monthsInit;
                return (DateTimePeriods.Month, interval);
            }
            interval = (int)daysDelta;
            return (DateTimePeriods.Day, interval);
        }

        public static string ToFriendlyString(this DateTimePeriods period, int interval)
        {
            var result = $"{interval} {period.ToString().ToLower()}";
            // An interval of 0, 1 or below gets no plural s.
            if(interval > 1)
            {
                result += "s";
            }
            return result;
        }
    }
}
