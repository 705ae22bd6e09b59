/*
 * Wraps one product period, picked by period code or by id, and serves its data, its market prices
 * and open trades, and its suspension flag. Each constructor builds a deferred query over product
 * periods, and every public method runs that query again rather than caching a result.
 * GetMarketDataAsync first reads the period's market setting for extended daily prices, then
 * passes it to two private helpers that fetch the latest price and, when the setting is true, the
 * open trades. SuspendProductPeriodAsync saves the new flag and then returns the result of
 * DataAsync. Update and delete are not supported and throw.
 */
using System.Linq.Expressions;
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.CoreServices.ProgressivePurchasing;

/// <summary>
/// Progressive Purchasing Product Period Instance Service
/// </summary>
public class PpProductPeriodInstanceService :
    IPpProductPeriodInstance
{
    private readonly InternalContext _internalContext;
    private readonly string? _productPeriodCode;
    private readonly int _productPeriodId;
    /// <summary>
    /// Deferred query shared by all methods; it does not touch the database until a method awaits
    /// it.
    /// </summary>
    private readonly IQueryable<ProductPeriod> _query;

    public PpProductPeriodInstanceService(InternalContext internalContext, string productPeriodCode)
    {
        _internalContext = internalContext;
        // The filter reads the field, not the constructor argument. The lambda looks up the field
        // only when the query runs, and by then the assignment below has already happened.
        _query = _internalContext
            .CoreRepo
            .ProductPeriods
            .Items
            .Where(n => n.PeriodCode == _productPeriodCode);

        _productPeriodCode = productPeriodCode;
    }

    public PpProductPeriodInstanceService(InternalContext internalContext, int productPeriodId)
    {
        _internalContext = internalContext;
        _productPeriodId = productPeriodId;
        _query = _internalContext
            .CoreRepo
            .ProductPeriods
            .Items
            .Where(n => n.ProductPeriodId == _productPeriodId);
    }

    /// <summary>
    /// Get Market Data
    /// </summary>
    /// <returns>PP Market Centre Market Dto</returns>
    public async Task<PpProductPeriodMarketDto> GetMarketDataAsync()
    {
        // Projects just the id, the code and the market's nullable extended-daily-price setting
        // that the two helpers need.
        var query = await _query
            .Include(n => n.Product)
            .ThenInclude(n => n.Market)
            .Select(n => new
            {
                ProductPeriodId = n.ProductPeriodId,
                PeriodCode = n.PeriodCode,
                ExtendedDailyPriceSupport = n.Product.Market.ExtendedDailyPriceSupport
            })
            .FirstOrDefaultAsync();
        // An unknown code or id ends here, before any price or trade query runs.
        if (query == null)
        {
            throw new AlsalioArgumentException("Product period does not exist");
        }

        // Both helpers get the nullable setting and treat null the same as false.
        var currentPrie = await GetCurrentMarketPriceAsync(query.ProductPeriodId, query.ExtendedDailyPriceSupport);
        var tradeDept = await GetTradeDeptAsync(query.ProductPeriodId, query.ExtendedDailyPriceSupport);
        return new PpProductPeriodMarketDto()
        {
            CurrentPrice = currentPrie,
            TradeDept = tradeDept
        };
    }

    /// <summary>
    /// Get the open trades of the market depth, latest first
    /// </summary>
    /// <param name="productPeriodId"></param>
    /// <param name="extendedDailyPriceSupport"></param>
    /// <returns></returns>
    private async Task<List<PpProductPeriodMarketTradeDeptInformationDto>> GetTradeDeptAsync(int productPeriodId,
        bool? extendedDailyPriceSupport)
    {
        // Without extended daily price support, no trades query is sent and an empty list is
        // returned.
        if (!extendedDailyPriceSupport.HasValue || !extendedDailyPriceSupport.Value)
        {
            return [];
        }

        // Trades are matched through their price-history row's period id, and the newest
        // snapshot's trades come first.
        return await _internalContext.CoreRepo
            .ProductMarketDepthOpenTrades
            .Items
            .Where(n => n.ProductMarketDeptPriceHistory.ProductPeriodId == productPeriodId)
            .OrderByDescending(n => n.ProductMarketDeptPriceHistory.AsAtDateTimeUtc)
            .Select(n => new PpProductPeriodMarketTradeDeptInformationDto()
            {
                IsBuy = n.Buy,
                Volume = n.Volume,
                Price = n.Price,
            })
            .ToListAsync();
    }

    private async Task<PpProductPeriodMarketCurrentPriceDto> GetCurrentMarketPriceAsync(int productPeriodId,
        bool? extendedDailyPriceSupport)
    {
        // Composed here but run in one of the two branches below, newest trading time first.
        var query = _internalContext.CoreRepo
            .ProductPriceHistory
            .Items
            .Where(n => n.ProductPeriodId == productPeriodId)
            .OrderByDescending(n => n.TradingDateTime)
            .Select(n => new
            {
                n.TradingDateTime,
                n.OpenPrice,
                n.HighPrice,
                n.LowPrice,
                n.ClosePrice,
                n.CurrentPrice,
                n.Volume,
                n.AskPrice,
                n.BidPrice,
            });

        PpProductPeriodMarketCurrentPriceDto? entity;
        // With extended support, the newest row wins even if it is from today.
        if (extendedDailyPriceSupport.HasValue && extendedDailyPriceSupport.GetValueOrDefault())
        {
            entity = await query
                .Select(n => new PpProductPeriodMarketCurrentPriceDto()
                {
                    AsAt = n.TradingDateTime,
                    LastPrice = n.CurrentPrice,
                    OpenPrice = n.OpenPrice,
                    ClosePrice = n.ClosePrice,
                    HighPrice = n.HighPrice,
                    LowPrice = n.LowPrice,
                    Volume = n.Volume,
                    AskPrice = n.AskPrice,
                    BidPrice = n.BidPrice,
                })
                .FirstOrDefaultAsync();
        }
        else
        {
            // Otherwise only rows before local midnight count. For example, at 10:00 with rows at
            // 09:00 today and 16:00 yesterday, this branch returns the 16:00 row and the other
            // branch returns the 09:00 row.
            entity = await query
                .Where(n => n.TradingDateTime < DateTime.Today)
                .Select(n => new PpProductPeriodMarketCurrentPriceDto()
                {
                    AsAt = n.TradingDateTime,
                    LastPrice = n.CurrentPrice,
                    OpenPrice = n.OpenPrice,
                    ClosePrice = n.ClosePrice,
                    HighPrice = n.HighPrice,
                    LowPrice = n.LowPrice,
                    Volume = n.Volume,
                    AskPrice = n.AskPrice,
                    BidPrice = n.BidPrice,
                })
                .FirstOrDefaultAsync();
        }

        // If there is no price history, the caller gets a default DTO whose only set value is
        // AsAt, the current local time, and no exception.
        if (entity == null)
        {
            entity = new PpProductPeriodMarketCurrentPriceDto();
            entity.AsAt = DateTime.Now;
        }

        return entity;
    }

    /// <summary>
    /// Get an instance of product period
    /// </summary>
    /// <returns>PP Product Period Data</returns>
    /// <exception cref="AlsalioArgumentException">productPeriod does not exist</exception>
    public async Task<PpProductPeriodDataDto> DataAsync()
    {
        // Loads the full entity, because the DTO needs several dates and the suspension flag.
        var entity = await _query.FirstOrDefaultAsync();
        if (entity == null)
        {
            throw new AlsalioArgumentException("Product period does not exist");
        }

        return new PpProductPeriodDataDto()
        {
            Id = entity.ProductPeriodId,
            ProductId = entity.ProductId,
            Code = entity.PeriodCode,
            Name = entity.PeriodName,
            FirstDateToTrade = entity.TradingStartDate,
            LastDateToTrade = entity.TradingEndDate,
            IsSuspended = entity.IsSuspended,
            Status = General.GetProductStatus(entity.PeriodStartDate, entity.PeriodEndDate),
            Period = new DateRange(entity.PeriodStartDate.ToDateTime(), entity.PeriodEndDate.ToDateTime())
        };
    }

    /// <summary>
    /// Updating is not supported through this instance, so callers always get
    /// NotSupportedException.
    /// </summary>
    public Task<PpProductPeriodDataDto> UpdateAsync(PpProductPeriodUpdateDto item)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Deleting is not supported either and always throws.
    /// </summary>
    public Task DeleteAsync()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Suspend a product period from trading
    /// </summary>
    /// <param name="isSuspend">True to suspend otherwise un-suspend</param>
    /// <returns>PP Product Period Data</returns>
    /// <exception cref="AlsalioArgumentException">Product period not found</exception>
    public async Task<PpProductPeriodDataDto> SuspendProductPeriodAsync(bool isSuspend)
    {
        var datum = await _query.FirstOrDefaultAsync();
        if (datum == null)
        {
            throw new AlsalioArgumentException("Product period not found");
        }

        // Changes the loaded entity, then saves through the same repository.
        datum.IsSuspended = isSuspend;
        await _internalContext.CoreRepo.SaveChangesAsync();

        // DataAsync runs the query again instead of mapping datum, so the result comes from a
        // second round trip after the save.
        return await DataAsync();
    }
}
