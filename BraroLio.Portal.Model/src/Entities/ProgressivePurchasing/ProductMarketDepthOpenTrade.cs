using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

/// <summary>
/// One open trade in a market depth snapshot; Buy tells the buy side from the sell side.
/// </summary>
[Table("ProductMarketDepthOpenTrades", Schema = "PP")]
public class ProductMarketDepthOpenTrade
{
    [Key]
    public int ProductMarketDepthOpenTradeId { get; set; }

    public int ProductMarketDeptPriceHistoryId { get; set; }

    public bool Buy { get; set; }

    public decimal Price { get; set; }

    public decimal Volume { get; set; }

    public string RefDetails { get; set; } = string.Empty;

    [ForeignKey(nameof(ProductMarketDeptPriceHistoryId))]
    [InverseProperty(nameof(ProductMarketDepth.ProductMarketDepthOpenTrades))]
    public virtual ProductMarketDepth ProductMarketDeptPriceHistory { get; set; } = null!;
}
