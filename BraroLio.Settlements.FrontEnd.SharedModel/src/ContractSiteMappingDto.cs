/*
 * Maps sites to a contract by NMI, channel, region, customer, tariff and similar attributes over
 * an effective date range, with an integer RulePriority on each rule.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class ContractSiteMappingDto
    {
        public int ContractSiteMappingId { get; set; }

        public int ContractId { get; set; }

        /// <summary>
        /// EffFromDate is a DateTime while EffToDate is a DateOnly, so comparing the two bounds
        /// needs a conversion.
        /// </summary>
        public DateTime EffFromDate { get; set; }

        public DateOnly EffToDate { get; set; }

        public string? Nmi { get; set; }

        public string? Channel { get; set; }

        public string? Region { get; set; }

        public string? Customer { get; set; }

        public string? Profile { get; set; }

        public string? Area { get; set; }

        public string? Lnsp { get; set; }

        public string? Tariff { get; set; }

        public string? NmiClassCode { get; set; }

        public string? MeterType { get; set; }

        public int RulePriority { get; set; }

        public string? WholesaleTariff { get; set; }
    }
}
