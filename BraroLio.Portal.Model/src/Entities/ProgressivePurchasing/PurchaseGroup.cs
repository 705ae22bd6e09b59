/*
 * Maps PP.PurchaseGroups, a named group that belongs to one organisation and one customer. It owns
 * purchase contracts and a list of member users.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("PurchaseGroups", Schema = "PP")]
public class PurchaseGroup
{
    [Key]
    public int PurchaseGroupId { get; set; }

    public int OrgId { get; set; }

    /// <summary>
    /// Org and Customer are non-nullable navigations with no initialiser, unlike most other
    /// navigations here, which default to null!.
    /// </summary>
    [ForeignKey(nameof(OrgId))]
    public Org Org { get; set; }

    [StringLength(25)]
    public string? PurchaseGroupCode { get; set; }

    [StringLength(100)]
    public string? PurchaseGroupName { get; set; }

    [StringLength(250)]
    public string? IconUrl { get; set; }

    public int CustomerId { get; set; }

    [ForeignKey(nameof(CustomerId))]
    public virtual Customer Customer { get; set; }

    [InverseProperty(nameof(PurchaseContract.PurchaseGroup))]
    public virtual ICollection<PurchaseContract> PurchaseContracts { get; set; } = new List<PurchaseContract>();

    /// <summary>
    /// Membership rows, paired with PurchaseGroupUser.PurchaseGroup.
    /// </summary>
    [InverseProperty(nameof(PurchaseGroupUser.PurchaseGroup))]
    public virtual ICollection<PurchaseGroupUser> PurchaseGroupUsers { get; set; } = new List<PurchaseGroupUser>();
}
