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

        DateOnly secondSaturday = workingDate;
        DateOnly firstDayOfMonth = new DateOnly(inputYear, inputMonth, 1);
        // A Saturday whose following Saturday falls in the next month is the last Saturday of the
        // month. For example, in a month ending on a Wednesday the 31st, the last Saturday is the
        // 27th.
        while (firstDayOfMonth.Month == inputMonth)
        {
            if (firstDayOfMonth.DayOfWeek == DayOfWeek.Saturday)
            {
                var sunday = firstDayOfMonth.AddDays(7);
                if (sunday.Month != inputMonth)
                {
                    secondSaturday = firstDayOfMonth;
                    break;
                }
            }
            firstDayOfMonth = firstDayOfMonth.AddDays(1);
        }

        // The comparison is strict, so a date falling on the last Saturday itself resolves to the
        // previous month's last Saturday.
        if (workingDate > secondSaturday)
        {
            return secondSaturday;
        }

        // AddMonths(-1) moves January back into December of the previous year.
        var previousMonth = workingDate.AddMonths(-1);
        var previousMonthNo = previousMonth.Month;
        var previousYear = previousMonth.Year;
        firstDayOfMonth = new DateOnly(previousYear, previousMonthNo, 1);
        while (firstDayOfMonth.Month == previousMonthNo)
        {
            if (firstDayOfMonth.DayOfWeek == DayOfWeek.Saturday)
            {
                var sunday = firstDayOfMonth.AddDays(7);
                if (sunday.Month != previousMonthNo)
                {
                    return firstDayOfMonth;
                }
            }
            firstDayOfMonth = firstDayOfMonth.AddDays(1);
        }

        // Every month has a last Saturday, so this point is reached only if both searches fail;
        // the error is logged when a logger is given and then thrown.
        var _errorMessage = $"Unable to determine settlement month end date for the given date {workingDate}";
        if (logger != null)
        {
            logger.LogError(_errorMessage);
        }
        throw new Exception(_errorMessage);
    }
}
