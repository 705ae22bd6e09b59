/*
 * Maps a nomination row in PP.ContractNominations for a purchase contract period. The row holds
 * the nomination date, number, status and lock status, and the nominated, voluntary, revised and
 * purchased volumes and prices. It also holds the expiry time, note, rejection and relationship
 * details, and the logins and user involved. A nomination can point to a related nomination, and
 * InverseRelatedNomination lists those that point to it, while events and offers attach through
 * their own ContractNomination navigation. As an IAuditable, it turns a tracked entity entry into
 * an audit EventLog keyed by its own id.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("ContractNominations", Schema = "PP")]
public partial class ContractNomination : IAuditable
{
    [Key]
    public int ContractNominationId { get; set; }

    public int PurchaseContractPeriodId { get; set; }

    /// <summary>
    /// The datetime column type holds less precision than a .NET DateTime, so a value read back can
    /// differ slightly from the one written.
    /// </summary>
    [Column(TypeName = "datetime")]
    public DateTime NominationDate { get; set; }

    [StringLength(100)]
    public string? NominationNumber { get; set; }

    /// <summary>
    /// The enum value is stored as the key of a NominationStatus row, so it must match an existing
    /// status.
    /// </summary>
    public NominationStatusEnum NominationStatusId { get; set; }

    /// <summary>
    /// Null when no lock status applies, and the NominationLockedStatus navigation is then null
    /// too.
    /// </summary>
    public NominationLockedStatusEnum? NominationLockedStatusId { get; set; }

    [StringLength(100)]
    public string? Source { get; set; }

    public bool ForcedNomination { get; set; } = false;

    /// <summary>
    /// decimal(10, 4) keeps 4 places after the point and 6 before, so the largest value is
    /// 999999.9999 and further decimals cannot be kept.
    /// </summary>
    [Column(TypeName = "decimal(10, 4)")]
    public decimal? NominationVolume { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal NominationPrice { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal? VoluntaryVolume { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal? VoluntaryPrice { get; set; }

    public int? VolumePercentage { get; set; }

    /// <summary>
    /// Unlike NominationVolume, the revised volume and price are not nullable, so every row holds a
    /// value, 0 unless set.
    /// </summary>
    [Column(TypeName = "decimal(10, 4)")]
    public decimal RevisedNominationVolume { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal RevisedNominationPrice { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal? PurchasedVolume { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal? PurchasedPrice { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime ExpiryDateTime { get; set; }

    public string? Note { get; set; }

    /// <summary>
    /// Login id of whoever last changed Note, resolved through NoteUpdatedByLogin, while
    /// NoteUpdatedOn holds the time of that change.
    /// </summary>
    public int? NoteUpdatedBy { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime? NoteUpdatedOn { get; set; }

    [StringLength(100)]
    public string? RejectedReason { get; set; }

    /// <summary>
    /// Self-reference to another nomination, with RelationshipReason holding up to 100 characters
    /// about the link.
    /// </summary>
    public int? RelatedNominationId { get; set; }

    [StringLength(100)]
    public string? RelationshipReason { get; set; }

    public int? CustomerLoginId { get; set; }
    public int? TraderLoginId { get; set; }
    public int? AssigneeId { get; set; }

    /// <summary>
    /// Required creator login id and the foreign key for CreatedByLogin; ModifiedBy is the nullable
    /// counterpart for the last change.
    /// </summary>
    public int CreatedBy { get; set; }

    public DateTime CreatedTimeStampUtc { get; set; }

    public int? ModifiedBy { get; set; }

    public DateTime? ModifiedTimeStampUtc { get; set; }

    public DateTime? LockedTimeUtc { get; set; }

    public bool IsVoluntaryPurchaseRequired { get; set; } = false;

    [ForeignKey("NominationStatusId")]
    [InverseProperty("ContractNominations")]
    public virtual NominationStatus NominationStatus { get; set; } = null!;

    [ForeignKey("NominationLockedStatusId")]
    [InverseProperty("ContractNominations")]
    public virtual NominationLockedStatus? NominationLockedStatus { get; set; }

    [ForeignKey("PurchaseContractPeriodId")]
    [InverseProperty("ContractNominations")]
    public virtual PurchaseContractPeriod? PurchaseContractPeriod { get; set; } = null!;

    [ForeignKey("RelatedNominationId")]
    [InverseProperty("InverseRelatedNomination")]
    public virtual ContractNomination? RelatedNomination { get; set; }

    /// <summary>
    /// Assignee resolves to a User, while the other people links in this class resolve to Login
    /// rows.
    /// </summary>
    [ForeignKey("AssigneeId")]
    public virtual User? Assignee { get; set; }

    [ForeignKey("CreatedBy")]
    public virtual Login CreatedByLogin { get; set; } = null!;

    [ForeignKey("CustomerLoginId")]
    public virtual Login? CustomerLogin { get; set; }

    [ForeignKey("ModifiedBy")]
    public virtual Login? ModifiedByLogin { get; set; }

    [ForeignKey("NoteUpdatedBy")]
    public virtual Login? NoteUpdatedByLogin { get; set; }

    [ForeignKey("TraderLoginId")]
    public virtual Login? TraderLogin { get; set; }

    public DateTime? ScheduleAt { get; set; }

    [InverseProperty("ContractNomination")]
    public virtual ICollection<Event> Events { get; set; } = new List<Event>();

    [InverseProperty("RelatedNomination")]
    public virtual ICollection<ContractNomination> InverseRelatedNomination { get; set; } = new List<ContractNomination>();

    [InverseProperty("ContractNomination")]
    public virtual ICollection<NominationOffer> NominationOffer { get; set; } = new List<NominationOffer>();




    /// <summary>
    /// Passes the entry's action, entity name, creator and changed properties to a new EventLog,
    /// using the ContractNominationId held at call time as the record id.
    /// </summary>
    public EventLog CreateAuditLog(EntityEntryModel entityEntry)
    {
        return new EventLog().CreateAuditEventLog(entityEntry.Action, entityEntry.EntityName, entityEntry.CreatedBy, ContractNominationId, entityEntry.Properties);
    }


}
