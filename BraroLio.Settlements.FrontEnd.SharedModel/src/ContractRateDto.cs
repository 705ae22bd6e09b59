/*
 * One contract rate row per region, season and component over an effective date range, with swap
 * and retail rates in dollars per MWh held as decimals.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class ContractRateDto
    {
        public int ContractRateId { get; set; }

        public int ContractId { get; set; }

        public DateOnly EffFromDate { get; set; }

        public DateOnly EffToDate { get; set; }

        public string? Region { get; set; }

        public string? Season { get; set; }

        public string? Component { get; set; }

        public decimal SwapRateDollarsMwh { get; set; }

        public decimal RetailRateDollarsMwh { get; set; }
    }
}
