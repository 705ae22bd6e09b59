/*
 * Maps PP.ProductPeriods, one period of a product with its own dates, trading window, status and
 * suspension flag. Market depth rows, price history rows and contract periods each attach to a
 * period through their ProductPeriod navigations. This makes the period the point where market
 * pricing data and customer contract periods meet.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("ProductPeriods", Schema = "PP")]
public class ProductPeriod
{
    [Key]
    public int ProductPeriodId { get; set; }

    public int ProductId { get; set; }

    [StringLength(100)]
    public string? PeriodCode { get; set; }

    [StringLength(100)]
    public string? PeriodName { get; set; }

    /// <summary>
    /// A period has two date ranges: PeriodStartDate to PeriodEndDate for the period itself, and
    /// TradingStartDate to TradingEndDate for when it trades.
    /// </summary>
    public DateOnly PeriodStartDate { get; set; }

    public DateOnly PeriodEndDate { get; set; }

    public DateOnly TradingStartDate { get; set; }

    public DateOnly TradingEndDate { get; set; }

    public DateTime CreatedTimeStampUtc { get; set; }

    /// <summary>
    /// Enum foreign key into PPStatus, loaded as PeriodStatus.
    /// </summary>
    public PPStatusEnum Status { get; set; }

    /// <summary>
    /// Suspension is held apart from Status, so a period can be suspended while keeping its status
    /// value.
    /// </summary>
    public bool IsSuspended { get; set; }

    public string? TtPeriodCode { get; set; }

    [ForeignKey(nameof(Status))]
    [InverseProperty(nameof(PPStatus.ProductPeriods))]
    public virtual PPStatus? PeriodStatus { get; set; } = null!;

    /// <summary>
    /// Required parent product, paired with Product.ProductPeriods.
    /// </summary>
    [ForeignKey(nameof(ProductId))]
    [InverseProperty(nameof(Product.ProductPeriods))]
    public virtual Product Product { get; set; } = null!;

    [InverseProperty(nameof(ProductMarketDepth.ProductPeriod))]
    public virtual ICollection<ProductMarketDepth> ProductMarketDepths { get; set; } = new List<ProductMarketDepth>();

    [InverseProperty(nameof(ProductPriceHistory.ProductPeriod))]
    public virtual ICollection<ProductPriceHistory> ProductPriceHistories { get; set; } = new List<ProductPriceHistory>();

    [InverseProperty(nameof(PurchaseContractPeriod.ProductPeriod))]
    public virtual ICollection<PurchaseContractPeriod> PurchaseContractPeriods { get; set; } = new List<PurchaseContractPeriod>();
}
