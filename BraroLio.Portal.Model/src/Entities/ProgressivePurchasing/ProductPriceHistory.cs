/*
 * Maps PP.ProductPriceHistory, one price snapshot for a product period at a trading time. It holds
 * open, close, high, low, current, bid and ask prices along with volumes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("ProductPriceHistory", Schema = "PP")]
public class ProductPriceHistory
{
    [Key]
    public int ProductPriceHistoryId { get; set; }

    public int ProductPeriodId { get; set; }

    public DateTime TradingDateTime { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal OpenPrice { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal ClosePrice { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal HighPrice { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal LowPrice { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal CurrentPrice { get; set; }

    /// <summary>
    /// Volume uses decimal(10, 4) like the prices, while BidVolume and AskVolume below have no
    /// column type set here.
    /// </summary>
    [Column(TypeName = "decimal(10, 4)")]
    public decimal Volume { get; set; }
    public decimal? BidVolume { get; set; }
    public decimal? AskVolume { get; set; }
    /// <summary>
    /// Has only a getter, so code cannot assign it; on a newly built object it stays null.
    /// </summary>
    public bool? DetailedPricing { get; }
    public DateTime CreatedTimeStampUtc { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal BidPrice { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal AskPrice { get; set; }

    public int? SpotPriceYear { get; set; }

    /// <summary>
    /// Declared nullable with a null! default, although ProductPeriodId is a required int.
    /// </summary>
    [ForeignKey(nameof(ProductPeriodId))]
    [InverseProperty(nameof(ProductPeriod.ProductPriceHistories))]
    public virtual ProductPeriod? ProductPeriod { get; set; } = null!;

}
