using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

/// <summary>
/// A market depth snapshot of one product period at AsAtDateTimeUtc, with the open trades on both
/// sides of the market.
/// </summary>
[Table("ProductMarketDepth", Schema = "PP")]
public class ProductMarketDepth
{
    [Key]
    public int ProductMarketDeptPriceHistoryId { get; set; }

    public int ProductPeriodId { get; set; }

    public DateTime AsAtDateTimeUtc { get; set; }

    public decimal CurrentPrice { get; set; }

    public decimal OpenPrice { get; set; }

    public decimal ClosePrice { get; set; }

    public decimal HighPrice { get; set; }

    public decimal LowPrice { get; set; }

    [ForeignKey(nameof(ProductPeriodId))]
    [InverseProperty(nameof(ProductPeriod.ProductMarketDepths))]
    public virtual ProductPeriod ProductPeriod { get; set; } = null!;

    [InverseProperty(nameof(ProductMarketDepthOpenTrade.ProductMarketDeptPriceHistory))]
    public virtual ICollection<ProductMarketDepthOpenTrade> ProductMarketDepthOpenTrades { get; set; } = new List<ProductMarketDepthOpenTrade>();
}
