/*
 * Reads trade snapshots for environmental products from a market API: last trade, best bid and
 * best offer with price, volume and firm-or-indicative type, plus scheme data; a factory creates
 * the API asynchronously.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Service;

public enum BidType
{
    Firm = 1,
    Indicative = 2
}

public interface ICoreMarketApi
{
    Task<List<IProductTradeInfo>>
        RetrieveEnvironmentalProductTradeInfosAsync(DateTime? marketDateTimeUtc);
}

public interface IProductTradeInfo
{
    int ProductId { get; set; }
    string ProductCode { get; set; }
    string ProductName { get; set; }
    string ProductCurrency { get; set; }
    decimal? LastTradePrice { get; set; }
    decimal? LastTradeVolume { get; set; }
    DateTime? LastTradeTime { get; set; }
    decimal? BestBidPrice { get; set; }
    BidType? BestBidType { get; set; }
    decimal? BestBidVolume { get; set; }
    decimal? BestOfferPrice { get; set; }
    BidType? BestOfferType { get; set; }
    decimal? BestOfferVolume { get; set; }
    PpSchemeInfo PpProductScheme { get; set; }
    /// <summary>
    /// Unlike the properties, the product year is computed and needs a date-time provider.
    /// </summary>
    int ProductYear(IDateTimeProvider dateTimeProvider);
}

public interface ICoreMarketApiFactory
{
    Task<ICoreMarketApi> CreateAsync();
}
