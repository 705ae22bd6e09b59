/*
 * Holds one billing week's calendar row, keyed by contract year and week number, for CsvHelper to
 * read or write as CSV. Every date is nullable, so a blank cell stays null. The Format attributes
 * fix the text as date only, except for LastChanged, which also carries the time of day.
 */
using System;
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model.Emms
{
    /// <summary>
    /// Billing period and the calendar
    /// </summary>
    public class BillingCalendar
    {
        public int ContractYear { get; set; }
        public int WeekNo { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? StartDate { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? EndDate { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? PreliminaryStatementDate { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? FinalStatementDate { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? PaymentDate { get; set; }
        [Format("yyyy-MM-dd HH:mm:ss")]
        public DateTime? LastChanged { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? Revision1StatementDate { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? Revision2StatementDate { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? InternalCreateDateTime { get; set; }
    }
}
