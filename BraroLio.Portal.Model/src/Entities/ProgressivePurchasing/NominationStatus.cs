/*
 * Maps the PP.NominationStatus lookup table, keyed directly by NominationStatusEnum. Each row has
 * a display name and lists the contract nominations in that status.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("NominationStatus", Schema = "PP")]
public class NominationStatus
{
    [Key]
    public NominationStatusEnum NominationStatusId { get; set; }
    [StringLength(100)]
    public string? NominationStatusName { get; set; }

    /// <summary>
    /// Pairs with ContractNomination.NominationStatus.
    /// </summary>
    [InverseProperty(nameof(ContractNomination.NominationStatus))]
    public virtual ICollection<ContractNomination> ContractNominations { get; set; } = new List<ContractNomination>();
}
