/*
 * Holds a settlement date, a version number and a total record count for that date and version.
 */
using System;

namespace BraroLio.Portal.Model.Interface.ExternalData
{
    public class CpDataTotal
    {
        public DateTime SettlementDate { get; set; }
        public int VersionNo { get; set; }
        public long TotalRecords { get; set; }
    }
}
