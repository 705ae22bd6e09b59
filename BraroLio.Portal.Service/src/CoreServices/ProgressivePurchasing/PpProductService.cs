/*
 * Creates and lists progressive purchasing products. CreateAsync checks that the caller is an
 * admin and validates the input. It then derives the product code and name from the market,
 * rejects an active product with the same code whose availability overlaps, saves the product, and
 * adds one period for each date range that General.GetDateRanges returns. ListAsync filters,
 * orders, counts and pages products into item DTOs, and non-admins see only active products.
 * Per-product reads go through the indexers, which wrap the shared InternalContext in a
 * PpProductInstanceService.
 */
using BraroLio.Portal.Model.Interface;
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Service.CoreServices.ProgressivePurchasing
{
    public class PpProductService : IPpProduct
    {
        /// <summary>
        /// Shared context that carries the login, the repository and the common service; every
        /// method reads from it.
        /// </summary>
        private InternalContext internalContext;

        public PpProductService(InternalContext internalContext)
        {
            this.internalContext = internalContext;
        }

        /// <summary>
        /// Each access builds a new instance service bound to the product code; nothing is cached
        /// between calls.
        /// </summary>
        public IPpProductInstance this[string productCode] => new PpProductInstanceService(internalContext, productCode);
        public IPpProductInstance this[int id] => new PpProductInstanceService(internalContext, id);

        public async Task<PpProductDataDto> CreateAsync(PpProductUpdateDto item)
        {
            // Only admins may create products, and this check runs before any validation or
            // database work.
            if (!internalContext.EntityLogin.IsAlsalioAdmin)
            {
                throw new AlsalioAccessDeniedException();
            }

            var validator = new PpProductCreateDtoValidator();
            var validationResult = await validator.ValidateAsync(item);

            if (!validationResult.IsValid)
            {
                // All validation messages are joined with newlines into one exception, so the
                // caller sees every failure at once.
                throw new AlsalioArgumentException(string.Join(Environment.NewLine, validationResult.Errors.Select(n => n.ErrorMessage)));
            }

            // Only the code and id are projected, because the market code is all that is needed
            // later to choose naming and period codes.
            var marketResult = await internalContext.CoreRepo.Markets.Items.Select(n => new { n.MarketCode, n.MarketId })
                                                    .FirstOrDefaultAsync(n => n.MarketId == item.MarketId);

            if (marketResult == null)
            {
                throw new AlsalioArgumentException("Market is not exist");
            }


            // Default naming joins region and period, so region R and period P give code "RP" and
            // name "RP Energy".
            var productCode = item.Region + item.DatePeriod;
            var productName = item.Region + item.DatePeriod + " Energy";

            // For the environmental certificate market, the scheme replaces the region in both the
            // code and the name.
            if (marketResult.MarketCode == ProgressivePurchasingConstants.ECMarketCode)
            {
                productCode = item.Scheme + item.DatePeriod;
                productName = item.Scheme + item.DatePeriod + " Environmental Certificate";
            }

            // Two availability ranges overlap unless one ends before the other starts; existing
            // days 10 to 20 and new days 15 to 25 overlap and are rejected, while new days 21 to
            // 30 are accepted.
            var isProductExits = await internalContext.CoreRepo.Products.Items.AnyAsync(n => n.ProductCode == productCode &&
                n.Active && !(item.AvailableTo < n.AvailableFrom || item.AvailableFrom > n.AvailableTo));

            if (isProductExits)
            {
                throw new AlsalioArgumentException("There is an existing product for same region, period and the duration.");
            }

            var product = new Product()
            {
                Region = item.Region,
                Scheme = item.Scheme,
                ProductCode = productCode,
                ProductName = productName,
                AvailableFrom = item.AvailableFrom,
                AvailableTo = item.AvailableTo,
                DatePeriod = item.DatePeriod,
                Unit = item.Unit,
                IconUrl = item.IconUrl,
                MarketId = item.MarketId,
                ProductStatus = item.ProductStatusEnum,
                TradingEndDays = item.TradingEndDays,
                TradingStartDate = item.TradingStartDate,
                Active = item.Active,
                TtProductCode = this.internalContext.PpCommonService.GetTtProductName(item.Region),
            };

            internalContext.CoreRepo.Products.Add(product);
            // Saving here gives the product the ProductId that each period row below points to.
            await internalContext.CoreRepo.SaveChangesAsync();

            var productId = product.ProductId;


            if (product != null)
            {
                // Each key of the returned dictionary becomes the suffix of a period code, and its
                // value gives the period's start and end.
                var dateRanges = General.GetDateRanges(product, item);
                var tradingStartDate = product.TradingStartDate;
                var tradingEndDate = product.TradingEndDays;

                if (dateRanges.Count > 0)
                {
                    foreach (var key in dateRanges.Keys)
                    {
                        DateRange dateRange = dateRanges[key];
                        // The trading window is set by counting days back from the period bounds:
                        // a period starting on day 100 with TradingStartDate 30 opens trading on
                        // day 70, and ending on day 190 with TradingEndDays 5 closes it on day
                        // 185.
                        DateOnly ts = dateRange.FromDate.Date.AddDays(-tradingStartDate).ToDateOnly();
                        DateOnly te = dateRange.ToDate.Date.AddDays(-tradingEndDate).ToDateOnly();
                        // The period status is derived from the trading window, and the period
                        // code is the scheme or region, a hyphen and the range key, following the
                        // same market rule as the product code.
                        var periodDto = new ProductPeriod()
                        {
                            ProductId = productId,
                            PeriodName =
                                $"{product.DatePeriod}{dateRange.FromDate.Year} Energy",
                            PeriodStartDate = dateRange.FromDate.ToDateOnly(),
                            PeriodEndDate = dateRange.ToDate.ToDateOnly(),
                            TradingStartDate = ts,
                            TradingEndDate = te,
                            IsSuspended = item.IsSuspendedProduct,
                            Status = General.GetProductStatus(ts, te),
                            TtPeriodCode = this.internalContext.PpCommonService.GetTtProductCode(product.TtProductCode, 
                                product.DatePeriod, dateRange.ToDate.ToDateOnly()),
                            CreatedTimeStampUtc = DateTime.UtcNow,
                            PeriodCode = marketResult.MarketCode == ProgressivePurchasingConstants.ECMarketCode ? $"{item.Scheme}-{key}" : $"{item.Region}-{key}"
                        };

                        internalContext.CoreRepo.ProductPeriods.Add(periodDto);
                    }
                }

                // All periods are written in one batch after the loop; with no date ranges, the
                // product is kept without periods.
                await internalContext.CoreRepo.SaveChangesAsync();
            }

            // The result is read back through the id indexer, so the caller gets the stored state
            // rather than the input DTO.
            return await this[productId].DataAsync();
        }

        public async Task<QueryResult<PpProductItemDto>> ListAsync(PpProductQueryDto queryRequest)
        {
            if (queryRequest == null)
            {
                // A null request is treated as a default query with no filters.
                queryRequest = new PpProductQueryDto();
            }

            var query = internalContext.CoreRepo.Products.Items.Include(x => x.Market).AsQueryable();

            if (!internalContext.EntityLogin.IsAlsalioAdmin)
            {
                // Non-admins only ever see active products; admins also see inactive ones.
                query = query.Where(n => n.Active);
            }

            if (!string.IsNullOrWhiteSpace(queryRequest.Search))
            {
                // Search matches a substring of either the code or the name.
                query = query.Where(n => n.ProductCode.Contains(queryRequest.Search) || n.ProductName.Contains(queryRequest.Search));
            }

            if (queryRequest.AvailableFrom.HasValue)
            {
                // Both date filters are inclusive and drop the time part, so only products whose
                // availability lies wholly inside the requested bounds are returned.
                query = query.Where(n => n.AvailableFrom >= DateOnly.FromDateTime(queryRequest.AvailableFrom.Value));
            }

            if (queryRequest.AvailableTo.HasValue)
            {
                query = query.Where(n => n.AvailableTo <= DateOnly.FromDateTime(queryRequest.AvailableTo.Value));
            }

            if (!string.IsNullOrWhiteSpace(queryRequest.OrderBy))
            {
                // The OrderBy string is parsed at runtime by Dynamic LINQ, for example
                // "ProductName desc".
                query = query.OrderBy(queryRequest.OrderBy);
            }

            var result = new QueryResult<PpProductItemDto>(queryRequest);
            if (!queryRequest.NoCount)
            {
                // The count is taken on the filtered query before paging, so TotalCount reflects
                // all matches; NoCount skips this extra query.
                result.TotalCount = await query.GetCountAsync();
            }

            // Skip and Take come from the paging values that the QueryResult takes from the
            // request.
            result.Items = await query
                .Skip(result.Skip())
                .Take(result.Take())
                .Select(n => new PpProductItemDto()
                {
                    ProductId = n.ProductId,
                    ProductCode = n.ProductCode,
                    ProductName = n.ProductName,
                    Region = n.Region,
                    DatePeriod = n.DatePeriod.GetDatePeriodEnum(),
                    Unit = n.Unit,
                    AvailableFrom = n.AvailableFrom,
                    AvailableTo = n.AvailableTo,
                    Market = new PpProductItemMarketDto()
                    {
                        MarketId = n.Market.MarketId,
                        MarketCode = n.Market.MarketCode
                    }
                }).ToListAsync();

            return result;
        }

        public async Task<QueryResult<PpProductItemDto>> ListAsync()
        {
            // Uses a default query, so it behaves the same as passing null to the other overload.
            return await this.ListAsync(new PpProductQueryDto());
        }


        public MetaData Info()
        {
            // Reports the entity name "Product" as this service's metadata.
            return new MetaData() { EntityName = "Product" };
        }
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PpProductQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PpProductQueryDto query, string? format) => throw new NotImplementedException();
    }
}
