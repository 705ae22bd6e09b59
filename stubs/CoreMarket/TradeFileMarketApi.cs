// STAND-IN: replaces the environmental-certificate market (ICoreMarketApi) and the scheduler that has
// the portal save its prices, neither of which can be reached here. The market's trades are the ones a
// person puts in a JSON file (setting CoreMarket:TradesFile, relative to the server's folder; start.sh:
// data/market-trades.json): an array of IProductTradeInfo objects, e.g.
//   [{ "ProductCode": "LGC2025", "ProductName": "LGC Cal 2025", "LastTradePrice": 45.5, "LastTradeVolume": 100,
//      "LastTradeTime": "2025-06-02T03:00:00Z", "BestBidPrice": 45, "BestOfferPrice": 46,
//      "PpProductScheme": { "Scheme": "LGC", "IsCalendarYearProduct": true, "Year": 2025 } }]
// Every CoreMarket:RefreshMinutes (default 5) the feed runs Portal.Service's ICoreMarketService.SaveMarketPricesAsync.
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Service;

namespace BraroLio.Stubs.CoreMarket;

public static class CoreMarketServiceCollectionExtensions
{
    public static IServiceCollection AddTradeFileMarket(this IServiceCollection services, IConfiguration config)
    {
        services.AddSingleton<ICoreMarketApi>(new TradeFileMarketApi(config["CoreMarket:TradesFile"] ?? "market-trades.json"));
        services.AddHostedService(sp => new MarketPriceFeed(sp.GetRequiredService<IServiceScopeFactory>(),
            sp.GetRequiredService<ILogger<MarketPriceFeed>>(), TimeSpan.FromMinutes(config.GetValue("CoreMarket:RefreshMinutes", 5.0))));
        return services;
    }
}

/// <summary>
/// The market's answer as at a time: for each product, its latest trade in the file at or before that time.
/// </summary>
public class TradeFileMarketApi(string file) : ICoreMarketApi
{
    public string File { get; } = Path.GetFullPath(file);

    public async Task<List<IProductTradeInfo>> RetrieveEnvironmentalProductTradeInfosAsync(DateTime? marketDateTimeUtc)
    {
        if (!System.IO.File.Exists(File))
            return [];
        await using var stream = System.IO.File.OpenRead(File);
        var trades = await JsonSerializer.DeserializeAsync<List<ProductTradeInfo>>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? [];
        return trades
            .Where(x => marketDateTimeUtc is null || x.LastTradeTime is null || x.LastTradeTime <= marketDateTimeUtc)
            .GroupBy(x => x.ProductCode)
            .Select(x => (IProductTradeInfo)x.OrderByDescending(y => y.LastTradeTime).First())
            .ToList();
    }
}

public class ProductTradeInfo : IProductTradeInfo
{
    public int ProductId { get; set; }
    public string ProductCode { get; set; } = string.Empty;
    public string ProductName { get; set; } = string.Empty;
    public string ProductCurrency { get; set; } = "AUD";
    public decimal? LastTradePrice { get; set; }
    public decimal? LastTradeVolume { get; set; }
    public DateTime? LastTradeTime { get; set; }
    public decimal? BestBidPrice { get; set; }
    public BidType? BestBidType { get; set; }
    public decimal? BestBidVolume { get; set; }
    public decimal? BestOfferPrice { get; set; }
    public BidType? BestOfferType { get; set; }
    public decimal? BestOfferVolume { get; set; }
    public PpSchemeInfo PpProductScheme { get; set; } = new();

    /// <summary>The scheme's year; a product without one (a spot price) trades for the current year.</summary>
    public int ProductYear(IDateTimeProvider dateTimeProvider) => PpProductScheme.Year ?? dateTimeProvider.Now.Year;
}

/// <summary>
/// The scheduler: has the portal save the market's prices at start and then every interval.
/// </summary>
public class MarketPriceFeed(IServiceScopeFactory scopes, ILogger<MarketPriceFeed> log, TimeSpan interval) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        do
        {
            try
            {
                using var scope = scopes.CreateScope();
                await scope.ServiceProvider.GetRequiredService<ICoreMarketService>().SaveMarketPricesAsync(null);
            }
            catch (Exception e)
            {
                log.LogError(e, "Saving the market prices failed");
            }
        } while (await Task.Delay(interval, stoppingToken).ContinueWith(t => !t.IsCanceled));
    }
}
