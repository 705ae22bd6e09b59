/*
 * Maps the PP.NominationLockedStatuses lookup table. Its key is the NominationLockedStatusEnum
 * value itself, so each enum member matches a row id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("NominationLockedStatuses", Schema = "PP")]
public class NominationLockedStatus
{
    [Key]
    public NominationLockedStatusEnum Id { get; set; }
    [StringLength(100)]
    public string? Name { get; set; }

    /// <summary>
    /// Contract nominations that point here through ContractNomination.NominationLockedStatus.
    /// </summary>
    [InverseProperty(nameof(ContractNomination.NominationLockedStatus))]
    public virtual ICollection<ContractNomination> ContractNominations { get; set; } = new List<ContractNomination>();
}
