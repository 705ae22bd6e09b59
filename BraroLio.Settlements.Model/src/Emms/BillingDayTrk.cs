/*
 * Tracks which settlement date and run number belong to a bill run within a contract year and
 * week, as a CSV record for CsvHelper.
 */
using System;
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model.Emms
{
    public class BillingDayTrk
    {
        public int ContractYear { get; set; }
        public int WeekNo { get; set; }
        public int BillRunNo { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime SettlementDate { get; set; }
        public int RunNo { get; set; }
        [Format("yyyy-MM-dd HH:mm:ss")]
        public DateTime? LastChanged { get; set; }
    }
}
