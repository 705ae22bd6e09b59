/*
 * Maps PP.Products, a tradeable product within one market. It holds an availability window,
 * trading offsets, a status and the periods the product is split into. It also pairs with
 * PurchaseContract.Products through a plain list with no foreign key, which EF Core by convention
 * treats as a many-to-many link.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("Products", Schema = "PP")]
public class Product
{
    [Key]
    public int ProductId { get; set; }

    [StringLength(50)]
    public string? ProductCode { get; set; }

    [StringLength(20)]
    public string? Scheme { get; set; }

    [StringLength(100)]
    public string? ProductName { get; set; }

    public int MarketId { get; set; }

    [StringLength(100)]
    public string? Region { get; set; }

    [StringLength(50)]
    public string? Unit { get; set; }

    /// <summary>
    /// AvailableFrom and AvailableTo are date-only values with no time part.
    /// </summary>
    public DateOnly AvailableFrom { get; set; }

    public DateOnly AvailableTo { get; set; }

    [StringLength(10)]
    public string? DatePeriod { get; set; }

    /// <summary>
    /// The trading fields here are ints, while ProductPeriod stores its trading start and end as
    /// DateOnly.
    /// </summary>
    public int TradingStartDate { get; set; }

    public int TradingEndDays { get; set; }

    public bool Active { get; set; }

    /// <summary>
    /// Enum value used as the foreign key for ProductStatusNavigation into PPStatus.
    /// </summary>
    public PPStatusEnum ProductStatus { get; set; }

    [StringLength(250)]
    public string? IconUrl { get; set; }

    public string? TtProductCode { get; set; }

    [ForeignKey(nameof(MarketId))]
    [InverseProperty(nameof(Market.Products))]
    public virtual Market? Market { get; set; } = null!;

    [ForeignKey(nameof(ProductStatus))]
    [InverseProperty(nameof(PPStatus.Products))]
    public virtual PPStatus? ProductStatusNavigation { get; set; } = null!;

    /// <summary>
    /// Get-only and initialised empty, so callers can add to the list but cannot replace it.
    /// </summary>
    public List<PurchaseContract> PurchaseContracts { get; } = [];

    [InverseProperty(nameof(ProductPeriod.Product))]
    public virtual ICollection<ProductPeriod> ProductPeriods { get; set; } = new List<ProductPeriod>();
}
