/*
 * Maps the PP.PPStatus lookup table, keyed by PPStatusEnum. Products, purchase contracts and
 * product periods all use it as their shared status.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("PPStatus", Schema = "PP")]
public class PPStatus
{
    [Key]
    public PPStatusEnum StatusId { get; set; }
    [StringLength(250)]
    public string? StatusDescription { get; set; }

    /// <summary>
    /// Each collection is the inverse of a differently named navigation on its owner:
    /// Product.ProductStatusNavigation, PurchaseContract.ContractStatusNavigation and
    /// ProductPeriod.PeriodStatus. InverseProperty is needed so each pairing is unambiguous.
    /// </summary>
    [InverseProperty(nameof(Product.ProductStatusNavigation))]
    public virtual ICollection<Product> Products { get; set; } = new List<Product>();

    [InverseProperty(nameof(PurchaseContract.ContractStatusNavigation))]
    public virtual ICollection<PurchaseContract> PurchaseContracts { get; set; } = new List<PurchaseContract>();

    [InverseProperty(nameof(ProductPeriod.PeriodStatus))]
    public virtual ICollection<ProductPeriod> ProductPeriods { get; set; } = new List<ProductPeriod>();
}
