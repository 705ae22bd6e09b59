/*
 * Works out which settlement run comes next for a week and when it is due. Both methods walk the
 * same ladder in the same order. Before the week ends the answer is Estimate. After that, Prelim,
 * Final and Rev1 are each chosen only while today is before that run's statement date and the
 * current status sorts below it. Rev2 is the fallback. Change the two methods together, because
 * the DTOs pair their label and date.
 */
using BraroLio.Common.Extensions;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public static class SettlementCalendarHelper
{
    public static string GetNextVersion(DateTime endDate, 
                                        DateTime preliminaryStatementDate, DateTime finalStatementDate, 
                                        DateTime revision1StatementDate, DateTime revision2StatementDate, 
                                        SettlementRunStatus currenRunStatusCode)
    {
        // Uses the local machine date with the time dropped, so the answer shifts at local
        // midnight.
        var today = DateTime.Now.Date;

        if (today < endDate)
            return SettlementRunStatus.Estimate.GetDescription();

        if (today < preliminaryStatementDate && currenRunStatusCode < SettlementRunStatus.Prelim)
            return SettlementRunStatus.Prelim.GetDescription();

        if (today < finalStatementDate && currenRunStatusCode < SettlementRunStatus.Final)
            return SettlementRunStatus.Final.GetDescription();

        if (today < revision1StatementDate && currenRunStatusCode < SettlementRunStatus.Rev1)
            return SettlementRunStatus.Rev1.GetDescription();

        return SettlementRunStatus.Rev2.GetDescription();
    }

    public static DateTime GetNextVersionDue(DateTime endDate, DateTime preliminaryStatementDate, DateTime finalStatementDate, DateTime revision1StatementDate, DateTime revision2StatementDate, SettlementRunStatus currenRunStatusCode)
    {
        var today = DateTime.Now.Date;

        // Returns the day after the week ends: an end date of 7 March with today 5 March gives 8
        // March.
        if (today < endDate)
            return endDate.AddDays(1);

        if (today < preliminaryStatementDate && currenRunStatusCode < SettlementRunStatus.Prelim)
            return preliminaryStatementDate;

        if (today < finalStatementDate && currenRunStatusCode < SettlementRunStatus.Final)
            return finalStatementDate;

        if (today < revision1StatementDate && currenRunStatusCode < SettlementRunStatus.Rev1)
            return revision1StatementDate;

        // Also reached once every date has passed, so the Rev2 date is returned even when it lies
        // in the past.
        return revision2StatementDate;
    }
}
