/*
 * Records one bill run's status within a contract year and week; Status starts as an empty string
 * rather than null.
 */
using System;
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model.Emms
{
    public class BillingRunTrk
    {
        public int ContractYear { get; set; }
        public int WeekNo { get; set; }
        public int BillRunNo { get; set; }
        [Format("yyyy-MM-dd")]
        public DateTime? LastChanged { get; set; }
        public string Status { get; set; } = string.Empty;
    }
}
