/*
 * Shapes a market snapshot for a product period: one current price summary taken at a timestamp,
 * plus a list of depth entries, each marked buy or not with a price and volume.
 */
using System;
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PpProductPeriodMarketDto
    {
        /// <summary>
        /// Both members start initialised, so a new snapshot has a zeroed price summary and an
        /// empty depth list, never null.
        /// </summary>
        public PpProductPeriodMarketCurrentPriceDto CurrentPrice { get; set; } = new PpProductPeriodMarketCurrentPriceDto();
        public List<PpProductPeriodMarketTradeDeptInformationDto> TradeDept { get; set; } = new List<PpProductPeriodMarketTradeDeptInformationDto>();
    }

    public class PpProductPeriodMarketCurrentPriceDto
    {
        public DateTime AsAt { get; set; }
        public decimal LastPrice { get; set; }
        public decimal OpenPrice { get; set; }
        public decimal ClosePrice { get; set; }
        public decimal HighPrice { get; set; }
        public decimal LowPrice { get; set; }
        public decimal Volume { get; set; }
        public decimal BidPrice { get; set; }
        public decimal AskPrice { get; set; }
    }

    public class PpProductPeriodMarketTradeDeptInformationDto
    {
        public bool IsBuy { get; set; }
        public decimal Price { get; set; }
        public decimal Volume { get; set; }
    }
}
