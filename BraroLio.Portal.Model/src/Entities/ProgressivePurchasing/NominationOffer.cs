/*
 * Maps PP.NominationOffer rows. Each row is an offer against one contract nomination and holds the
 * offered volume and price, the accepted volume and price, acceptance audit fields, an optional
 * assignee and an optional status. It implements ICreatedBy and IUpdatedBy, so it exposes created
 * and updated audit fields through those interfaces.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BraroLio.Portal.Model.Entities.Base;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("NominationOffer", Schema = "PP")]
public class NominationOffer : ICreatedBy, IUpdatedBy
{
    [Key]
    public int OfferId { get; set; }
    public int ContractNominationId { get; set; }

    public int AcceptedVolume { get; set; }
    /// <summary>
    /// Stored as decimal(10, 4): up to six digits before the point and four after, for example
    /// 123456.7890.
    /// </summary>
    [Column(TypeName = "decimal(10, 4)")]
    public decimal AcceptedPrice { get; set; }

    public bool IsDeleted { get; set; }

    [ForeignKey(nameof(ContractNominationId))]
    public virtual ContractNomination ContractNomination { get; set; } = null!;

    public int? OfferVolume { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal? OfferPrice { get; set; }

    [MaxLength(255)]
    public string? CreatedBy { get; set; }

    [MaxLength(255)]
    public string? CreatedName { get; set; }

    public DateTime CreatedUtc { get; set; }

    /// <summary>
    /// The status key is nullable, even though the NominationStatus navigation below is declared
    /// non-null with a null! default.
    /// </summary>
    public NominationStatusEnum? StatusId { get; set; }

    [ForeignKey(nameof(StatusId))]
    public virtual NominationStatus NominationStatus { get; set; } = null!;

    [MaxLength(255)]
    public string? AcceptedBy { get; set; }

    [MaxLength(255)]
    public string? AcceptedName { get; set; }

    public DateTime? AcceptedUtc { get; set; }

    public int? AssigneeId { get; set; }

    /// <summary>
    /// Optional link to a user; a null AssigneeId means no assignee is loaded here.
    /// </summary>
    [ForeignKey(nameof(AssigneeId))]
    public virtual User? Assignee { get; set; } = null!;

    public DateTime? ExtendResponseDateTime { get; set; }
    [MaxLength(255)]
    public string? UpdatedBy { get; set; }

    [MaxLength(255)]
    public string? UpdatedName { get; set; }

    public DateTime? UpdatedUtc { get; set; }
}
