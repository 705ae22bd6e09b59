/*
 * Describes one trading period of a product: its ids and owning product, the covered date range,
 * first and last trading dates, status, suspension flag, latest closing price and an optional
 * forced nomination date.
 */
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpProductPeriodDataDto
    {
        public string Name { get; set; } = string.Empty;
        public int Id {get; set;}
        public int ProductId { get; set; }
        public string? Code { get; set; }
        /// <summary>
        /// A new period reports 0 until something sets a price.
        /// </summary>
        public double LatestClosingPrice { get; set; }
        public DateRange Period { get; set; }
        public DateOnly FirstDateToTrade { get; set; }
        public DateOnly LastDateToTrade { get; set; }
        public PPStatusEnum Status { get; set; }
        public bool IsSuspended { get; set; }
        /// <summary>
        /// Null when no forced nomination date is set.
        /// </summary>
        public DateOnly? ForceNominationDate { get; set; }

    }
}
