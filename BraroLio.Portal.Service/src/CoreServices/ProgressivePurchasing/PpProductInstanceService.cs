/*
 * Reads, rewrites, soft-deletes and suspends one progressive-purchasing product, chosen once in
 * the constructor by product code or by id. Both constructors build the same deferred query of the
 * product with its periods, and every method runs it again, so each call sees current database
 * state. UpdateAsync saves the product fields, deletes all of the product's periods and
 * regenerates them from date ranges. It then returns the product through a fresh instance keyed by
 * id. SuspendProductAsync also finishes by calling DataAsync, so callers always get the projected
 * DTO rather than the entity.
 */
using Common.Exceptions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Service.CoreServices.ProgressivePurchasing;

/// <summary>
/// Holds no loaded data between calls; the only state is the context and the unexecuted product
/// query.
/// </summary>
public class PpProductInstanceService : IPpProductInstance
{
    private readonly InternalContext _internalContext;
    private readonly IQueryable<Product> _productQuery;
    /// <summary>
    /// Products in either status are refused by DeleteAsync; the property builds a new list on each
    /// read.
    /// </summary>
    private static List<PPStatusEnum> NotAbleToDeleteStatus => [PPStatusEnum.Active, PPStatusEnum.Pending];

    public PpProductInstanceService(InternalContext internalContext, string productCode)
    {
        _internalContext = internalContext;
        // A code can match more than one product row; every method then works on whichever row the
        // database returns first, since no ordering is applied.
        _productQuery = internalContext.CoreRepo.Products.Items.Include(c=>c.ProductPeriods).Where(n => n.ProductCode == productCode);
    }
    
    public PpProductInstanceService(InternalContext internalContext, int productId)
    {
        _internalContext = internalContext;
        _productQuery = internalContext.CoreRepo.Products.Items.Include(c=>c.ProductPeriods).Where(n=>n.ProductId == productId);
    }

    public async Task<PpProductDataDto> DataAsync()
    {
        // Projects the scalar fields and market in a single query; the DTO's ProductPeriods
        // collection is not filled here but by the loop below.
        var product = await _productQuery
            .Select(n => new PpProductDataDto
            {
                ProductId = n.ProductId,
                Region = n.Region,
                Scheme = n.Scheme,
                ProductCode = n.ProductCode,
                ProductName = n.ProductName,
                AvailableFrom = n.AvailableFrom,
                AvailableTo = n.AvailableTo,
                Active = n.Active,
                ProductDatePeriod = n.DatePeriod.GetDatePeriodEnum(),
                Unit = n.Unit,
                IconUrl = n.IconUrl,
                Market = new MarketDataDto { MarketId = n.Market.MarketId, MarketCode = n.Market.MarketCode },
                ProductStatus = n.ProductStatus,
                TradingEndDays = n.TradingEndDays,
                TradingStartDate = n.TradingStartDate

            }).FirstOrDefaultAsync();
        
        // Executes the same query a second time, synchronously, to load the entity together with
        // its included periods.
        var productPeriods = _productQuery.FirstOrDefault()?.ProductPeriods;
        if (productPeriods != null && product != null)
        {
            // Each period's latest traded price (the market feed's CurrentPrice), read in one query.
            var periodIds = productPeriods.Select(p => p.ProductPeriodId).ToList();
            // Groups history rows by period and keeps CurrentPrice from the row with the newest
            // TradingDateTime. A period with no history has no key, so GetValueOrDefault returns
            // the default and LatestClosingPrice becomes 0.
            var latestPrices = await _internalContext.CoreRepo.ProductPriceHistory.Items.Where(h => periodIds.Contains(h.ProductPeriodId))
                .GroupBy(h => h.ProductPeriodId)
                .Select(g => new { g.Key, g.OrderByDescending(h => h.TradingDateTime).First().CurrentPrice })
                .ToDictionaryAsync(x => x.Key, x => x.CurrentPrice);
            foreach (var period in productPeriods)
            {
                product.ProductPeriods.Add(new PpProductPeriodDataDto
                {
                    Id = period.ProductPeriodId,
                    ProductId = period.ProductId,
                    Code = period.PeriodCode,
                    FirstDateToTrade = period.TradingStartDate,
                    IsSuspended = period.IsSuspended,
                    LastDateToTrade = period.TradingEndDate,
                    Name = period.PeriodName,
                    LatestClosingPrice = (double)latestPrices.GetValueOrDefault(period.ProductPeriodId),
                    Status = General.GetProductStatus(period.TradingStartDate,period.TradingEndDate),
                    Period = new DateRange(period.PeriodStartDate.ToDateTime(), period.PeriodEndDate.ToDateTime())
                });
            }
        }
        
        // The null check comes after the period block, which is skipped when no product was found.
        if (product == null) 
            throw new AlsalioArgumentException("Product not found");
        
        return product;
    }

    public async Task<PpProductDataDto> UpdateAsync(PpProductUpdateDto item)
    {
        // Only admin logins may update; everyone else gets access denied before any validation
        // runs.
        if(_internalContext.EntityLogin.IsAlsalioAdmin == false) throw new AlsalioAccessDeniedException();
        var validator = new PpProductCreateDtoValidator();
        // All failed rules are joined with newlines into one argument exception.
        var result = await validator.ValidateAsync(item);

        if (result.IsValid == false)
            throw new AlsalioArgumentException(string.Join(Environment.NewLine, result.Errors.Select(n => n.ErrorMessage)));

        // Purchase contracts are included so the link check below can see them; a product with any
        // contract cannot be updated.
        var product = await _productQuery.Include(p => p.PurchaseContracts).FirstOrDefaultAsync();
        if (product == null)
            throw new AlsalioArgumentException("Product not found");
        
        if (product.PurchaseContracts.IsNullOrEmpty() == false)
            throw new Exception("Product is linked to purchase contract");

        var market = await _internalContext.CoreRepo.Markets.Items.Select(n =>
                new { n.MarketCode, n.MarketId })
            .FirstOrDefaultAsync(n => n.MarketId == item.MarketId);
        
        if (market == null)
            throw new AlsalioArgumentException("Market is not exist");

        // The code is Region followed by DatePeriod, e.g. region "R1" and period "Q" give "R1Q"
        // and "R1Q Energy"; for the EC market the Scheme replaces the region.
        string productCode = $"{item.Region}{item.DatePeriod}";
        var name = $"{item.Region}{item.DatePeriod} Energy";
        
        if (market.MarketCode == ProgressivePurchasingConstants.ECMarketCode)
        {
            productCode = $"{item.Scheme}{item.DatePeriod}";
            name = $"{item.Scheme}{item.DatePeriod} Environmental Certificate";
        }

        // Two ranges overlap unless one ends before the other starts: an existing active product
        // with the same code for 1 Jan–30 Jun and a new range of 1 Jun–31 Dec meet neither
        // condition, so they clash. The product being edited and inactive products are ignored.
        var isNotUniqueProduct = await _internalContext.CoreRepo.Products.Items.AnyAsync(n =>
            n.ProductCode == productCode &&
            n.Active == true &&
            n.ProductId != product.ProductId &&
            !(n.AvailableTo < item.AvailableFrom || n.AvailableFrom > item.AvailableTo));
        
        if (isNotUniqueProduct == true)
            throw new AlsalioArgumentException("There is an existing product for same region, period and the duration.");
        
        var isMarketExist = await _internalContext.CoreRepo.Markets.Items.AnyAsync(n => n.MarketId == item.MarketId);
        if (isMarketExist == false)
            throw new AlsalioArgumentException("MarketId is not exist");
        
        product.Region = item.Region;
        product.ProductCode = productCode;
        product.ProductName = name;
        product.AvailableFrom = item.AvailableFrom;
        product.AvailableTo = item.AvailableTo;
        product.DatePeriod = item.DatePeriod;
        product.Unit = item.Unit;
        product.IconUrl = item.IconUrl;
        product.MarketId = item.MarketId;
        product.ProductStatus = item.ProductStatusEnum;
        product.TradingEndDays = item.TradingEndDays;
        product.TradingStartDate = item.TradingStartDate;
        product.Active = item.Active;
        product.Scheme = item.Scheme;
        // Derived from the region; each new period's TtPeriodCode is later built from this value.
        product.TtProductCode = _internalContext.PpCommonService.GetTtProductName(item.Region);
        
        // Product fields are committed before the periods are touched; deletion and regeneration
        // are separate saves, so a failure later on leaves the updated product with its old
        // periods gone.
        await _internalContext.CoreRepo.SaveChangesAsync();
        
        // Every existing period of the product is removed, whatever its status, and rebuilt below.
        _internalContext.CoreRepo.ProductPeriods.DeleteRange(_internalContext
            .CoreRepo.ProductPeriods.Items.Where(n => n.ProductId == product.ProductId).ToArray());
        await _internalContext.CoreRepo.SaveChangesAsync();

        var productId = product.ProductId;

        if (product != null)
        {
            // Returns date ranges keyed by a label that becomes the suffix of each PeriodCode.
            var dates = General.GetDateRanges(product,item);

            var firstdate = product.TradingStartDate;
            // Both trading settings are day counts, used as offsets before the period's start and
            // end.
            var lastdate = product.TradingEndDays;
            if (dates != null)
            {
                // insert new data
                foreach (var day in dates.Keys)
                {
                    var date = dates[day];

                    // Trading opens firstdate days before the period starts and closes lastdate
                    // days before it ends; for a period of 1 Apr–30 Jun in a non-leap year with 90
                    // and 5 this gives 1 Jan and 25 Jun.
                    var firstdateItem = date.FromDate.Date.AddDays(-firstdate).ToDateOnly();
                    var lastdateItem = date.ToDate.Date.AddDays(-lastdate).ToDateOnly();
                    
                    // The PeriodCode prefix follows the same market rule as the product code, and
                    // Status is fixed from the trading dates as they stand at creation time.
                    ProductPeriod prod = new ProductPeriod
                    {
                        ProductId = productId,
                        CreatedTimeStampUtc = DateTime.UtcNow,
                        PeriodCode = market.MarketCode == ProgressivePurchasingConstants.ECMarketCode ? $"{item.Scheme}-{day}" : $"{item.Region}-{day}",
                        PeriodName = $"{product.DatePeriod}{date.FromDate.Year} Energy",
                        PeriodStartDate = date.FromDate.ToDateOnly(),
                        PeriodEndDate = date.ToDate.ToDateOnly(),
                        TradingStartDate = firstdateItem,
                        TradingEndDate = lastdateItem,
                        IsSuspended = item.IsSuspendedProduct,
                        Status = General.GetProductStatus(firstdateItem, lastdateItem),
                        TtPeriodCode = _internalContext.PpCommonService.GetTtProductCode(product.TtProductCode, product.DatePeriod, date.ToDate.ToDateOnly())
                    };
                    // New periods are only tracked here and are written in one batch by the save
                    // after the loop.
                    _internalContext.CoreRepo.ProductPeriods.Add(prod);
                }

                await _internalContext.CoreRepo.SaveChangesAsync();
            }
        }
        
        // A new instance keyed by id is used because the product code may have just changed, and a
        // query filtered on the old code would no longer match.
        return await new PpProductInstanceService(_internalContext, productId).DataAsync();
    }

    public async Task DeleteAsync()
    {
        // Deletion is soft: the row stays and only Active is cleared.
        var item = await _productQuery.FirstOrDefaultAsync();
        if (item == null)
            throw new AlsalioArgumentException("Product not found");

        // Active and Pending products are refused; any other status may be deactivated.
        if (NotAbleToDeleteStatus.Contains(item.ProductStatus))
            throw new AlsalioArgumentException("Product is not able to delete");

        item.Active = false;
        await _internalContext.CoreRepo.SaveChangesAsync();
    }

    public async Task<PpProductDataDto> SuspendProductAsync(bool isSuspend)
    {
        var product = await _productQuery.FirstOrDefaultAsync();
        if (product == null)
            throw new AlsalioArgumentException("Product not found");

        // Suspending deactivates the product, and resuming with false makes it active again.
        product.Active = !isSuspend;
        
        // Only periods not yet expired by their current trading dates get the new flag; expired
        // periods keep the value they had.
        product.ProductPeriods.ToList().ForEach(x =>
        {
            if (General.GetProductStatus(x.TradingStartDate, x.TradingEndDate) != PPStatusEnum.Expired)
            {
                x.IsSuspended = isSuspend;
            }
        });


        await _internalContext.CoreRepo.SaveChangesAsync();
        // Runs the product query again after saving, so the returned DTO includes the updated
        // suspension flags.
        return await DataAsync();
    }
}
