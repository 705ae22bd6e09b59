/*
 * Fetches trade infos for a date from the market API and keeps only those with a last trade price
 * whose scheme is calendar-year or current-price. It reduces them to one trade per scheme and
 * product year, then loads active or pending EC-market product periods for those schemes from the
 * earliest product year onward. Each kept trade is matched to the periods of its scheme, and for
 * calendar-year schemes also to the period start year. The match is written as a price history
 * row, either updating the row with the same period and trading time or adding a new one. All
 * changes stay pending in the repo and are saved once per batch.
 */
namespace BraroLio.Portal.Service.CoreServices.ProgressivePurchasing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
    using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
    using Microsoft.EntityFrameworkCore;
    using BraroLio.Portal.Model.Constants;

    public class CoreMarketService : ICoreMarketService
    {
        private ICoreMarketApi coreMarketApi;
        private ICoreRepo coreRepo;
        private IDateTimeProvider dateTimeProvider;

        public CoreMarketService(ICoreMarketApi coreMarketApi, ICoreRepo coreRepo, IDateTimeProvider dateTimeProvider)
        {
            this.coreMarketApi = coreMarketApi;
            this.coreRepo = coreRepo;
            this.dateTimeProvider = dateTimeProvider;
        }

        public async Task SaveMarketPricesAsync(DateTime? requestDate)
        {
            // With no date given, the current UTC time is used both to request trades and as the
            // fallback trading time of new rows.
            var date = requestDate ?? DateTime.UtcNow;
            var productTradeInfos = await this.coreMarketApi.RetrieveEnvironmentalProductTradeInfosAsync(date);
            var filteredTradeInfos = this.FilterTradeInfos(productTradeInfos);

            // Nothing is queried or saved when filtering leaves no trades, and nothing is saved
            // when no period matches.
            if (filteredTradeInfos.Count > 0)
            {
                // Only the lowest of these years is used as a lower bound on period start, so
                // periods of several years can come back; the per-trade matching narrows them.
                var years = filteredTradeInfos.Select(x => x.ProductYear(this.dateTimeProvider)).Distinct().ToList();
                var schemes = filteredTradeInfos.Select(x => x.PpProductScheme.Scheme).Distinct().ToList();
                var productPeriods = await this.FindAssociatedProductPeriodsAsync(years, schemes);

                if (productPeriods.Count > 0)
                {
                    await this.SaveTradingDataAsProductPriceHistoriesAsync(filteredTradeInfos, productPeriods, date);
                }
            }
        }

        /// <summary>
        /// Identify all schemes with yearly data. Using CY schemes for now the only ones in that category.
        /// </summary>
        private static IEnumerable<string> YearlyDataSchemes(List<IProductTradeInfo> filteredTradeInfos) =>
            filteredTradeInfos
                .Where(x => x.PpProductScheme.IsCalendarYearProduct)
                .Select(x => x.PpProductScheme.Scheme)
                .Distinct();

        private async Task SaveTradingDataAsProductPriceHistoriesAsync(
            List<IProductTradeInfo> filteredTradeInfos,
            List<ProductPeriod> productPeriods,
            DateTime date)
        {
            // For the schemes named here, a period must also start in the trade's product year to
            // match.
            var schemeWithYearlyData = YearlyDataSchemes(filteredTradeInfos);

            foreach (var productTradeInfo in filteredTradeInfos)
            {
                // E.g. a calendar-year trade with product year 2025 matches only its scheme's
                // periods starting in 2025, while a current-price trade of a scheme with no
                // calendar-year trade matches every returned period of its scheme.
                var pps = productPeriods
                    .Where(x => x.Product.Scheme == productTradeInfo.PpProductScheme.Scheme &&
                        (!schemeWithYearlyData.Contains(x.Product.Scheme) ||
                            x.PeriodStartDate.Year == productTradeInfo.ProductYear(this.dateTimeProvider)))
                    .ToList();

                foreach (var productPeriod in pps)
                {
                    await this.UpdateOrCreateProductPriceHistoryAsync(productPeriod, productTradeInfo, date);
                }
            }

            // One save commits every update and add made in the loop above.
            await this.coreRepo.SaveChangesAsync();
        }

        private async Task UpdateOrCreateProductPriceHistoryAsync(ProductPeriod productPeriod, IProductTradeInfo productTradeInfo, DateTime date)
        {
            // Periods ending before the trade's product year get no row, e.g. a period ending in
            // 2024 is skipped for a 2025 trade.
            if (productPeriod.PeriodEndDate.Year < productTradeInfo.ProductYear(this.dateTimeProvider))
            {
                return;
            }

            var productPriceHistories = await this.FindExistingProductPriceHistoriesAsync(productPeriod, productTradeInfo);

            if (productPriceHistories.Count > 0)
            {
                // If several rows share the period and trading time, only the first one returned
                // is updated.
                var ph = productPriceHistories[0];
                this.UpdateValue(ph, productTradeInfo);
            }
            else
            {
                this.CreateProductPriceHistory(productPeriod, productTradeInfo, date);
            }
        }

        private async Task<List<ProductPriceHistory>> FindExistingProductPriceHistoriesAsync(
            ProductPeriod productPeriod,
            IProductTradeInfo productTradeInfo)
        {
            return await this.coreRepo.ProductPriceHistory.Items
                .Where(x => x.ProductPeriodId == productPeriod.ProductPeriodId &&
                    x.TradingDateTime == productTradeInfo.LastTradeTime)
                .ToListAsync();
        }

        private void CreateProductPriceHistory(
            ProductPeriod productPeriod,
            IProductTradeInfo productTradeInfo,
            DateTime date)
        {
            var ph = new ProductPriceHistory()
            {
                TradingDateTime = productTradeInfo.LastTradeTime.GetValueOrDefault(date),
                ProductPeriodId = productPeriod.ProductPeriodId,
            };

            this.UpdateValue(ph, productTradeInfo);
            this.coreRepo.ProductPriceHistory.Add(ph);
        }

        private void UpdateValue(ProductPriceHistory productPriceHistory, IProductTradeInfo productTradeInfo)
        {
            // Missing price, volume, ask and bid prices become 0, and high, low, open and close
            // are reset to 0 on both create and update; ask and bid volumes are copied as they
            // are.
            productPriceHistory.CurrentPrice = productTradeInfo.LastTradePrice.GetValueOrDefault();
            productPriceHistory.HighPrice = 0M;
            productPriceHistory.LowPrice = 0M;
            productPriceHistory.OpenPrice = 0M;
            productPriceHistory.ClosePrice = 0M;
            productPriceHistory.Volume = productTradeInfo.LastTradeVolume.GetValueOrDefault();
            productPriceHistory.AskPrice = productTradeInfo.BestOfferPrice.GetValueOrDefault();
            productPriceHistory.AskVolume = productTradeInfo.BestOfferVolume;
            productPriceHistory.BidPrice = productTradeInfo.BestBidPrice.GetValueOrDefault();
            productPriceHistory.BidVolume = productTradeInfo.BestBidVolume;
            // Only current-price schemes record a spot year, the trade's product year; other rows
            // get null here, also on update.
            productPriceHistory.SpotPriceYear = productTradeInfo.PpProductScheme.IsCurrentPrice
                ? productTradeInfo.ProductYear(this.dateTimeProvider)
                : null;
        }

        private async Task<List<ProductPeriod>> FindAssociatedProductPeriodsAsync(List<int> years, List<string> schemes)
        {
            // Both the period status and its product's status must be Active or Pending.
            var eligibleStatuses = new List<PPStatusEnum>(2)
            {
                PPStatusEnum.Active,
                PPStatusEnum.Pending,
            };

            // Product is included because the matching in
            // SaveTradingDataAsProductPriceHistoriesAsync reads Product.Scheme after this query
            // has run.
            return await this.coreRepo.ProductPeriods.Items
                .Include(x => x.Product)
                .Where(x => x.Product.Market.MarketCode == ProgressivePurchasingConstants.ECMarketCode && x.Product.Active)
                .Where(x => x.PeriodStartDate.Year >= years.Min())
                .Where(x => schemes.Contains(x.Product.Scheme))
                .Where(x => eligibleStatuses.Contains(x.Status))
                .Where(x => eligibleStatuses.Contains(x.Product.ProductStatus))
                .ToListAsync();
        }

        private List<IProductTradeInfo> FilterTradeInfos(List<IProductTradeInfo> productTradeInfos)
        {
            // Grouping runs in memory on the list, keyed by scheme and product year, so at most
            // one trade per key survives.
            return productTradeInfos
                .Where(x => x.LastTradePrice.HasValue &&
                    (x.PpProductScheme.IsCalendarYearProduct || x.PpProductScheme.IsCurrentPrice))
                .ToList()
                .GroupBy(
                    x => new
                    {
                        x.PpProductScheme.Scheme,
                        ProductYear = x.ProductYear(this.dateTimeProvider)
                    },
                    (_, values) =>
                    {
                        // A single trade is kept as is; otherwise the first calendar-year trade
                        // wins, else the first. E.g. a current-price and a calendar-year trade
                        // with the same key keep the calendar-year one.
                        var items = values.ToList();
                        return new
                        {
                            SelectedValue = items.Count == 1 ? items[0] : items.FirstOrDefault(x => x.PpProductScheme.IsCalendarYearProduct) ?? items[0]
                        };
                    })
                .Select(x => x.SelectedValue)
                .ToList();
        }
    }
}
