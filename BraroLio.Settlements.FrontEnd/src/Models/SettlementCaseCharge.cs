/*
 * Carries one named charge with GST-exclusive, GST-inclusive and GST-amount figures for the main
 * run, the revision and the total. The type only stores values; nothing here derives the totals
 * from the main and revision figures.
 */
namespace BraroLio.Settlements.FrontEnd.Models
{
    public class SettlementCaseCharge
    {
        public string ChargeName { get; set; } = string.Empty;
        public int ChargeGroupNumber { get; set; } = 9999;
        public decimal MainGstExclusive { get; set; }
        public decimal MainGstInclusive { get; set; }
        public decimal MainGstAmount { get; set; }
        public decimal RevisionGstExclusive { get; set; }
        public decimal RevisionGstInclusive { get; set; }
        public decimal RevisionGstAmount { get; set; }
        public decimal TotalGstExclusive { get; set; }
        public decimal TotalGstInclusive { get; set; }
        public decimal TotalGstAmount { get; set; }
    }
}
