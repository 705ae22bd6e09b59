/*
 * Holds one settlement date's run numbers and run statuses for a region, split into Exante and
 * Expost runs, as a CSV record.
 */
using System;
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model.Emms
{
    public class DayTrk
    {
        [Format("yyyy-MM-dd")]
        public DateTime SettlementDate { get; set; }
        public string RegionId { get; set; } = string.Empty;

        public int ExanteRunNo {  get; set; }
        public string ExanteRunStatus {  get; set; } = string.Empty;
        public int ExpostRunNo {  get; set; }
        public string ExpostRunStatus {  get; set; } = string.Empty;
        [Format("yyyy-MM-dd HH:mm:ss")]
        public DateTime? LastChanged { get; set; }

        /// <summary>
        /// Nullable, unlike the int run numbers, so a blank cell leaves it null.
        /// </summary>
        public decimal? SettlementIntervalLength {  get; set; }

    }
}
