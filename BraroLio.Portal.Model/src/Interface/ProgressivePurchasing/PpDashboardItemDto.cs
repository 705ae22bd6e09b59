namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// The progressive purchasing dashboard of an org: the groups and products to choose from, the
/// chosen ones, the active contract for them, and the product's prices and market depth.
/// PurchaseContract stays null when no active contract matches.
/// </summary>
public class PpDashboardItemDto
{
    public List<string> GroupNames { get; set; } = new();

    public string? GroupNameSelected { get; set; }

    public List<string> ProductNames { get; set; } = new();

    public string? ProductNameSelected { get; set; }

    public PurchaseContractDto? PurchaseContract { get; set; }

    public List<ProductPriceHistoryDto> ProductPriceHistories { get; set; } = new();

    public List<ProductMarketDepthDto> ProductMarketDepth { get; set; } = new();
}

/// <summary>
/// One traded price of a product period.
/// </summary>
public class ProductPriceHistoryDto
{
    public string? ProductName { get; set; }

    public int ProductPeriodId { get; set; }

    public DateTime TradingDateTime { get; set; }

    public decimal OpenPrice { get; set; }

    public decimal ClosePrice { get; set; }

    public decimal HighPrice { get; set; }

    public decimal LowPrice { get; set; }

    public decimal CurrentPrice { get; set; }

    public decimal AskPrice { get; set; }

    public decimal BidPrice { get; set; }

    public decimal Volume { get; set; }

    public decimal? AskVolume { get; set; }

    public decimal? BidVolume { get; set; }

    public int? SpotPriceYear { get; set; }
}

/// <summary>
/// A market depth snapshot of a product period, with its open buy and sell orders.
/// </summary>
public class ProductMarketDepthDto
{
    public int ProductPeriodId { get; set; }

    public DateTime AsAtDateTimeUtc { get; set; }

    public decimal CurrentPrice { get; set; }

    public decimal OpenPrice { get; set; }

    public decimal ClosePrice { get; set; }

    public decimal HighPrice { get; set; }

    public decimal LowPrice { get; set; }

    public List<TradeOrderDto> Buy { get; set; } = new();

    public List<TradeOrderDto> Sell { get; set; } = new();
}
