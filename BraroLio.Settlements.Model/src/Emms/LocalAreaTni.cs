/*
 * Maps a local area to its TNI value for one settlement date and settlement run, for CsvHelper to
 * read or write as CSV.
 */
using System;
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model.Emms
{
    public class LocalAreaTni
    {
        [Format("yyyy-MM-dd")]
        public DateTime SettlementDate { get; set; }
        public int SettlementRunNo {  get; set; }
        public string LocalAreaId { get; set; } = string.Empty;
        public string TNI {  get; set; } = string.Empty;
        [Format("yyyy-MM-dd HH:mm:ss")]
        public DateTime? LastChanged { get; set; }

    }
}
