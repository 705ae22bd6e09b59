using System;
using BraroLio.Common.Extensions;
using Microsoft.Extensions.Logging;

namespace BraroLio.Settlements.Model.Helpers;

/// <summary>
/// Works out settlement period boundaries from calendar dates.
/// </summary>
public static class SettlementDateHelper
{
/// <summary>
/// Function calculates settlement month end date from issued date 
/// Note: The settlement month ends on the last saturday of the calendar month.
/// Note: if  issued date is after the last saturday of its month then the settlement month end date is that saturday.
/// Note: otherwise the settlement month end date is the last saturday of the previous month.
/// </summary>
    public static DateOnly GetSettlementMonthEndDate(ILogger? logger, DateOnly? date = null)
    {
        // With no date given, the current local date is used, so the result depends on when the
        // code runs.
        var workingDate = date.HasValue ? date.Value : DateTime.Now.ToDateOnly();

        var inputMonth = workingDate.Month;
        var inputYear = workingDate.Year;

        DateOnly lastSaturday = workingDate;
        DateOnly day = new DateOnly(inputYear, inputMonth, 1);
        // A Saturday whose following Saturday falls in the next month is the last Saturday of the
        // month. For example, in a month ending on a Wednesday the 31st, the last Saturday is the
        // 27th.
        while (day.Month == inputMonth)
        {
            if (day.DayOfWeek == DayOfWeek.Saturday)
            {
                var nextSaturday = day.AddDays(7);
                if (nextSaturday.Month != inputMonth)
                {
                    lastSaturday = day;
                    break;
                }
            }
            day = day.AddDays(1);
        }

        // The comparison is strict, so a date falling on the last Saturday itself resolves to the
        // previous month's last Saturday.
        if (workingDate > lastSaturday)
        {
            return lastSaturday;
        }

        // AddMonths(-1) moves January back into December of the previous year.
        var previousMonth = workingDate.AddMonths(-1);
        var previousMonthNo = previousMonth.Month;
        var previousYear = previousMonth.Year;
        day = new DateOnly(previousYear, previousMonthNo, 1);
        while (day.Month == previousMonthNo)
        {
            if (day.DayOfWeek == DayOfWeek.Saturday)
            {
                var nextSaturday = day.AddDays(7);
                if (nextSaturday.Month != previousMonthNo)
                {
                    return day;
                }
            }
            day = day.AddDays(1);
        }

        // Every month has a last Saturday, so this point is reached only if both searches fail;
        // the error is logged when a logger is given and then thrown.
        var errorMessage = $"Unable to determine settlement month end date for the given date {workingDate}";
        if (logger != null)
        {
            logger.LogError(errorMessage);
        }
        throw new Exception(errorMessage);
    }
}
