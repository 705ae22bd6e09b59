/*
 * Builds the progressive purchasing dashboard for the current organisation in one ListAsync(query)
 * call, while every other member of the IPpDashboard contract throws. The method first settles on
 * a purchase group and a product. When the request leaves either out or names one that is not
 * listed, it falls back to the first name available. It then loads one active purchase contract
 * for that pair, with its periods and recommended nominations. Purchased and pending volumes are
 * added per period through the common service, and price history and market depth are loaded only
 * when a contract was found.
 */
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using Microsoft.EntityFrameworkCore;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing
{
    /// <summary>
    /// Read-only dashboard service: every query uses AsNoTracking and nothing is saved through the
    /// context, and only the query overload of ListAsync returns data.
    /// </summary>
    public class DashboardService : IPpDashboard
    {
        /// <summary>
        /// Shared context that supplies the repositories, the current organisation's OrgId used in
        /// every contract filter, and PpCommonService for the volume calculations.
        /// </summary>
        private InternalContext _context;

        /// <summary>
        /// Only stores the context; no data is read until ListAsync runs.
        /// </summary>
        public DashboardService(InternalContext internalContext)
        {
            _context = internalContext;
        }

        /// <summary>
        /// Looking up a single dashboard instance by name is not offered; this indexer and the id
        /// indexer below both throw NotSupportedException.
        /// </summary>
        public IPpDashboardInstance this[string name] => throw new NotSupportedException();

        public IPpDashboardInstance this[int id] => throw new NotSupportedException();

        /// <summary>
        /// Dashboards cannot be created through this service, so this always throws.
        /// </summary>
        public Task<PpDashboardDataDto> CreateAsync(PpDashboardUpdateDto item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No metadata is exposed; calling Info throws.
        /// </summary>
        public MetaData Info()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null queryRequest is accepted because every read of it goes through ?., so the group
        /// and the product both fall back to their defaults.
        /// </summary>
        public async Task<QueryResult<PpDashboardItemDto>> ListAsync(PpDashboardQueryDto queryRequest)
        {
            var dashboardResult = new PpDashboardItemDto();

            // Group names come from every purchase group, sorted by name, with no organisation
            // filter; only the contract queries below restrict by OrgId.
            var groupNames = await _context.CoreRepo.PurchaseGroups.Items.AsNoTracking().OrderBy(x => x.PurchaseGroupName).Select(x => x.PurchaseGroupName).ToListAsync();

            dashboardResult.GroupNames = groupNames;
            // A missing group name picks the alphabetically first group, e.g. groups [Alpha, Beta]
            // with no GroupName select Alpha; with no groups at all the selection is null.
            dashboardResult.GroupNameSelected = queryRequest?.GroupName ?? groupNames.FirstOrDefault();
            // Deferred query over the products of this organisation's contracts in the selected
            // group; it runs only when the next statement materialises it.
            var products = _context.CoreRepo.PurchaseContracts.Items.AsNoTracking().Where(x => x.OrgId == _context.EntityOrg.OrgId && x.PurchaseGroup.PurchaseGroupName == dashboardResult.GroupNameSelected).SelectMany(x => x.Products);


            // Distinct works on the (ProductId, ProductName) pair, so a product held by several
            // contracts appears once, but two products with the same name and different ids both
            // stay and give a repeated name.
            var productNames = await products.Select(n => new { n.ProductId, n.ProductName }).Distinct().ToListAsync();
            dashboardResult.ProductNames = productNames.Select(n => n.ProductName).ToList();
            dashboardResult.ProductNameSelected = queryRequest?.ProductName;

            // A requested product that is not in the group's list is replaced by the first listed
            // one. For example, with the list [Gas, Power] a request for Coal selects Gas, a null
            // request also selects Gas, and an empty list leaves the selection null.
            if (!dashboardResult.ProductNames.Any(x => x == queryRequest?.ProductName))
            {
                dashboardResult.ProductNameSelected = dashboardResult.ProductNames.FirstOrDefault();
            }

            // Only the first matching active contract is returned, even if several in the group
            // carry the selected product. Its periods are ordered by ProductPeriodId, and each
            // period keeps only nominations with Recommendation status, whose null numbers become
            // empty strings.
            dashboardResult.PurchaseContract = await _context.CoreRepo.PurchaseContracts.Items.AsNoTracking()
                                                   .Where(x => x.OrgId == _context.EntityOrg.OrgId && x.PurchaseGroup.PurchaseGroupName == dashboardResult.GroupNameSelected && x.Products.Any(p => p.ProductName == dashboardResult.ProductNameSelected) && x.Active)
                                                   .Select(x => new PurchaseContractDto
                                                   {
                                                       PurchaseContractId = x.PurchaseContractId,
                                                       ContractNumber = x.ContractNumber,
                                                       PurchaseContractPeriods = x.PurchaseContractPeriods.Select(p => new PurchaseContractPeriodDataDto
                                                       {
                                                           PurchaseContractPeriodId = p.PurchaseContractPeriodId,
                                                           Volume = p.Volume,
                                                           Active = p.Active,
                                                           SubmitTime = p.SubmitTime,
                                                           ResponseTime = p.ResponseTime,
                                                           ForceNominationDays = p.ForceNominationDays,
                                                           MaxNominations = p.MaxNominations,
                                                           MaxVolumePerNomination = p.MaxVolumePerNomination,
                                                           VolumeIncrement = p.VolumeIncrement,
                                                           VolumeWeightedAvgPrice = p.VolumeWeightedAvgPrice,
                                                           ProductPeriodId = p.ProductPeriodId,
                                                           ProductUnit = p.ProductPeriod.Product.Unit,
                                                           ProductPeriod = new PpProductPeriodDataDto
                                                           {
                                                               Code = p.ProductPeriod.PeriodCode,
                                                               Name = p.ProductPeriod.PeriodName,
                                                               Period = new DateRange(p.ProductPeriod.PeriodStartDate.ToDateTime(), p.ProductPeriod.PeriodEndDate.ToDateTime())
                                                           },
                                                           IsProductPeriodSuspended = p.ProductPeriod.IsSuspended,
                                                           IsEnvironmentalProduct = p.ProductPeriod.Product.Market.IsEnvironmentalMarket,
                                                           ContractNominations = p.ContractNominations.Where(n => n.NominationStatusId == NominationStatusEnum.Recommendation).Select(n => new ContractNominationDto
                                                           {
                                                               NominationNumber = n.NominationNumber ?? string.Empty,
                                                               ProductPeriodId = p.ProductPeriodId,
                                                               PeriodCode = p.ProductPeriod.PeriodCode,
                                                               ContractNominationID = n.ContractNominationId,
                                                               ProductName = p.ProductPeriod.Product.ProductName,
                                                               NominationPrice = n.NominationPrice,
                                                               NominationVolume = n.NominationVolume,
                                                               Status = NominationStatusEnum.Recommendation.ToString(),
                                                               CreatedUtc = n.CreatedTimeStampUtc,
                                                           })
                                                           .ToList()
                                                       })
                                               .OrderBy(x => x.ProductPeriodId)
                                               .ToList()
                                                   })
                                                   .FirstOrDefaultAsync();
            // Purchased and pending volumes are computed outside the projection, one period at a
            // time with two awaited calls each, so a contract with 4 periods makes 8 sequential
            // calls.
            if (dashboardResult.PurchaseContract != null)
            {
                foreach (var item in dashboardResult.PurchaseContract?.PurchaseContractPeriods)
                {
                    item.PurchasedVolume = await _context.PpCommonService.CalculatePurchasedVolumeAsync(item.PurchaseContractPeriodId);
                    item.PendingVolume = await _context.PpCommonService.CalculatePendingVolumeAsync(item.PurchaseContractPeriodId);
                }
            }

            // Price history and market depth are skipped when no contract matched, so this method
            // leaves those two properties unset.
            if (dashboardResult.PurchaseContract != null)
            {
                // The product id is looked up in the distinct list built earlier; if the selected
                // name has no entry there, it is null.
                var productId = productNames.FirstOrDefault(x => x.ProductName == dashboardResult.ProductNameSelected)?.ProductId;
                // Price histories span every period of that product, and each row is labelled with
                // the selected product name instead of a name read from the database.
                dashboardResult.ProductPriceHistories = await _context.CoreRepo.ProductPeriods.Items.AsNoTracking().Where(x => x.ProductId == productId)
                                                                      .SelectMany(x => x.ProductPriceHistories)
                                                                      .Select(x => new ProductPriceHistoryDto
                                                                      {
                                                                          ProductName = dashboardResult.ProductNameSelected,
                                                                          HighPrice = x.HighPrice,
                                                                          LowPrice = x.LowPrice,
                                                                          OpenPrice = x.OpenPrice,
                                                                          ClosePrice = x.ClosePrice,
                                                                          TradingDateTime = x.TradingDateTime,
                                                                          ProductPeriodId = x.ProductPeriodId,
                                                                          AskPrice = x.AskPrice,
                                                                          BidPrice = x.BidPrice,
                                                                          CurrentPrice=x.CurrentPrice,
                                                                          Volume = x.Volume,
                                                                          AskVolume = x.AskVolume,
                                                                          BidVolume = x.BidVolume,
                                                                          SpotPriceYear = x.SpotPriceYear
                                                                      }).ToListAsync();

                // Market depth is filtered on the ProductId held by the contract DTO, not on the
                // productId looked up above; each snapshot's open trades are split by the Buy flag
                // into the Buy and Sell lists.
                dashboardResult.ProductMarketDepth = await _context.CoreRepo.ProductMarketDepths.Items.AsNoTracking().Where(s => s.ProductPeriod.ProductId == dashboardResult.PurchaseContract.ProductId)
                                                                   .Select(productMarketDepth => new ProductMarketDepthDto()
                                                                   {
                                                                       ProductPeriodId = productMarketDepth.ProductPeriodId,
                                                                       AsAtDateTimeUtc = productMarketDepth.AsAtDateTimeUtc,
                                                                       CurrentPrice = productMarketDepth.CurrentPrice,
                                                                       OpenPrice = productMarketDepth.OpenPrice,
                                                                       ClosePrice = productMarketDepth.ClosePrice,
                                                                       HighPrice = productMarketDepth.HighPrice,
                                                                       LowPrice = productMarketDepth.LowPrice,
                                                                       Buy = productMarketDepth.ProductMarketDepthOpenTrades.Where(t => t.Buy == true).Select(t => new TradeOrderDto()
                                                                       {
                                                                           Price = t.Price,
                                                                           Volume = t.Volume,
                                                                           RefDetails = t.RefDetails
                                                                       }).ToList(),
                                                                       Sell = productMarketDepth.ProductMarketDepthOpenTrades.Where(t => t.Buy == false).Select(t => new TradeOrderDto()
                                                                       {
                                                                           Price = t.Price,
                                                                           Volume = t.Volume,
                                                                           RefDetails = t.RefDetails
                                                                       }).ToList()
                                                                   }).ToListAsync();
            }

            // The dashboard is always wrapped as a single item, even when no contract was found.
            var result = new QueryResult<PpDashboardItemDto>
            {

                Items = new List<PpDashboardItemDto>() { dashboardResult }
            };

            return result;
        }

        /// <summary>
        /// The parameterless overload throws; callers must use the overload that takes a query,
        /// which also accepts null.
        /// </summary>
        public Task<QueryResult<PpDashboardItemDto>> ListAsync()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// No download is produced: all three DownLoadAsync overloads throw
        /// NotImplementedException.
        /// </summary>
        public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PpDashboardQueryDto query) => throw new NotImplementedException();
        public Task<PortalFileDataDto> DownLoadAsync(PpDashboardQueryDto query, string? format) => throw new NotImplementedException();
    }
}
