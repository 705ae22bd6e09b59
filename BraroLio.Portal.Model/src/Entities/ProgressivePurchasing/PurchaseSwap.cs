/*
 * Maps PP.PurchaseSwaps, which links one purchase contract period to a settlement contract through
 * SwapContractId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("PurchaseSwaps", Schema = "PP")]
public class PurchaseSwap
{
    [Key]
    public int PurchaseSwapId { get; set; }

    public int PurchaseContractPeriodId { get; set; }

    public int SwapContractId { get; set; }

    /// <summary>
    /// The Contract type comes from the Settlement namespace; it is declared nullable, though
    /// SwapContractId is a required int.
    /// </summary>
    [ForeignKey(nameof(SwapContractId))]
    public virtual Settlement.Contract? Contract { get; set; }

    [ForeignKey(nameof(PurchaseContractPeriodId))]
    [InverseProperty(nameof(PurchaseContractPeriod.PurchaseSwaps))]
    public virtual PurchaseContractPeriod PurchaseContractPeriod { get; set; } = null!;
}
