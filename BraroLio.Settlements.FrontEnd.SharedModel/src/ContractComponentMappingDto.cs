/*
 * Describes one mapping row of a contract, tying a wholesale tariff, region, calendar and season,
 * over effective dates and month, weekday and time windows, to a component and GL account code.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class ContractComponentMappingDto
    {
        public int ContractComponentMappingId { get; set; }

        public int ContractId { get; set; }

        public string? WholesaleTariff { get; set; }

        public DateOnly EffFromDate { get; set; }

        public DateOnly EffToDate { get; set; }

        public string? Region { get; set; }

        public string? Calendar { get; set; }

        /// <summary>
        /// The bounds are stored as given, with no range or ordering check here.
        /// </summary>
        public int FromMonth { get; set; }

        public int ToMonth { get; set; }

        public int FromDow { get; set; }

        public int ToDow { get; set; }

        public TimeSpan FromTime { get; set; }

        public TimeSpan ToTime { get; set; }

        public string? Season { get; set; }

        public string? Component { get; set; }

        public string? GlAccountCode { get; set; }
    }
}
