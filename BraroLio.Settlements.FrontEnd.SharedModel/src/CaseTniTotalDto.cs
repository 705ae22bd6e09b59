/*
 * Holds one case's totals for a single Tni with its region and area. These include kWh volumes by
 * source and level, PreUfe, Ufe and WithUfe dollar and kWh figures, overall dollar totals, a
 * tolerance flag and an optional note. Its CaseId ties it to a CaseDataDto, whose matching totals
 * are in MWh rather than kWh; no conversion happens here.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class CaseTniTotalDto
    {
        public int CaseId { get; set; }

        public string Tni { get; set; }

        public string Region { get; set; }

        public string Area { get; set; }

        public decimal AemoTotalKwh { get; set; }

        public decimal Lvl1AemoTotalKwh { get; set; }

        public decimal Lvl2AemoTotalKwh { get; set; }

        public decimal BillingTotalKwh { get; set; }

        /// <summary>
        /// Each difference and absolute difference is nullable, so a value not yet worked out stays
        /// distinct from zero; nothing here derives them from the totals.
        /// </summary>
        public decimal? DifferenceKwh { get; set; }

        public decimal? DifferenceAbsKwh { get; set; }

        public decimal PreUfeAemoTotalDollars { get; set; }

        public decimal PreUfeBillingTotalDollars { get; set; }

        public decimal? PreUfeDifferenceDollars { get; set; }

        public decimal? PreUfeDifferenceAbsDollars { get; set; }

        public decimal UfeAemoTotalKwh { get; set; }

        public decimal UfeBillingTotalKwh { get; set; }

        public decimal? UfeDifferenceKwh { get; set; }

        public decimal? UfeDifferenceAbsKwh { get; set; }

        public decimal UfeAemoTotalDollars { get; set; }

        public decimal UfeBillingTotalDollars { get; set; }

        public decimal? UfeDifferenceDollars { get; set; }

        public decimal? UfeDifferenceAbsDollars { get; set; }

        public decimal AemoTotalKwhWithUfe { get; set; }

        public decimal BillingTotalKwhWithUfe { get; set; }

        public decimal? DifferenceKwhWithUfe { get; set; }

        public decimal? DifferenceAbsKwhWithUfe { get; set; }

        public decimal DollarAemoTotal { get; set; }

        public decimal DollarBillingTotal { get; set; }

        public decimal? DollarDifference { get; set; }

        public decimal? DollarDifferenceAbs { get; set; }

        public bool WithInTolerance { get; set; }

        public string? Note { get; set; }

    }
}
