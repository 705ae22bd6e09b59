/*
 * Maps PP.PurchaseGroupUsers, the membership of one user in one purchase group within an
 * organisation. Each row records the logins that created and modified it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("PurchaseGroupUsers", Schema = "PP")]
public class PurchaseGroupUser
{
    [Key]
    public int Id { get; set; }

    public int OrgId { get; set; }

    [ForeignKey(nameof(OrgId))]
    public Org Org { get; set; }

    /// <summary>
    /// Despite its name, this is the foreign key to User, loaded as the User navigation; Id is the
    /// row's own key.
    /// </summary>
    public int PurchaseGroupUserId { get; set; }

    public int PurchaseGroupId { get; set; }

    /// <summary>
    /// CreatedBy and ModifiedBy are login ids, resolved through CreatedByLogin and ModifiedLogin.
    /// </summary>
    public int CreatedBy { get; set; }

    public DateTime CreatedTimeStampUtc { get; set; }

    public int? ModifiedBy { get; set; }
    public DateTime? ModifiedTimeStampUtc { get; set; }

    [ForeignKey(nameof(PurchaseGroupId))]
    [InverseProperty(nameof(PurchaseGroup.PurchaseGroupUsers))]
    public virtual PurchaseGroup PurchaseGroup { get; set; } = null!;

    [ForeignKey(nameof(PurchaseGroupUserId))]
    public virtual User User { get; set; }

    [ForeignKey(nameof(CreatedBy))]
    public virtual Login CreatedByLogin { get; set; } = null!;

    /// <summary>
    /// ModifiedBy is nullable, so this login can be absent.
    /// </summary>
    [ForeignKey(nameof(ModifiedBy))]
    public virtual Login ModifiedLogin { get; set; }
}
