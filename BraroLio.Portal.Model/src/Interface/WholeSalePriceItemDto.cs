/*
 * Turns trading price records into the smaller item DTO used for wholesale prices.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    public class WholeSalePriceItemDto
    {
        public string? RegionId { get; set; }
        public decimal? RRP { get; set; }
        public DateTime? LastChanged { get; set; }
       
        /// <summary>
        /// The unqualified TradingPrice resolves to the class declared below, because types in the
        /// enclosing namespace take precedence over using directives. Only RegionId, RRP and
        /// LastChanged are copied; SettlementDate, RunNo and PeriodId are dropped.
        /// </summary>
        public static explicit operator WholeSalePriceItemDto(TradingPrice c)
        {
            return new WholeSalePriceItemDto
            {
                LastChanged = c.LastChanged,
                RegionId = c.RegionId,
                RRP = c.RRP
            };
        }
    }

    public class TradingPrice
    {
        public DateTime SettlementDate { get; set; }
        public decimal RunNo { get; set; }
        public string? RegionId { get; set; }
        public decimal PeriodId { get; set; }
        public decimal? RRP { get; set; }
        public DateTime? LastChanged { get; set; }
    }
}
