/*
 * Gathers everything needed to notify about a contract nomination: identifiers, creator and
 * assignee contact details, status and lock state, price and volume, request and response times,
 * offer items, and the Customer. Strings and lists start empty so they can be formatted and
 * enumerated without null checks.
 */
using System;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Models.ProgressivePurchasing;

public class NominationNotificationDto
{
    public int ContractNominationId { get; set; }
    public string CreatedByEmail { get; set; } = string.Empty;
    public string CreatedByName { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    /// <summary>
    /// This name is also a key in FriendlyUserHistory.PropertyMap through nameof, as are AssigneeId
    /// and NominationLockedStatusId.
    /// </summary>
    public NominationStatusEnum NominationStatusId { get; set; }
    public NominationLockedStatusEnum NominationLockedStatusId { get; set; }
    public DateTime? LockedTimeUtc { get; set; }
    public int? AssigneeId { get; set; }
    public string AssignedTo { get; set; } = string.Empty;
    public string AssignedEmail { get; set; } = string.Empty;
    public string AssignedPhoneNumber { get; set; } = string.Empty;
    public decimal RequestedPrice { get; set; }
    public decimal? RequestedVolume { get; set; }
    public DateTime RequestDateTime { get; set; }
    public DateTime? ResponseDateTime { get; set; }
    public string SubmittedByName { get; set; } = string.Empty;
    public string NominationNumber { get; set; } = string.Empty;
    public string PpTranch { get; set; } = string.Empty;
    /// <summary>
    /// Offer items and partial acceptance items are kept in two separate lists of the same item
    /// type.
    /// </summary>
    public List<NominationOfferItemDto> NominationOfferItems { get; set; } = [];
    public List<NominationOfferItemDto> PartialAcceptanceItems { get; set; } = [];
    public string OrgName { get; set; } = string.Empty;
    public bool ForcedNomination { get; set; }
    public string BaseUrl { get; set; } = string.Empty;
    public string PpGroup { get; set; } = string.Empty;
    public Customer Customer { get; set; }
    public int PurchaseGroupId { get; set; }
    /// <summary>
    /// This is not nullable, so it holds DateOnly's default value until it is assigned.
    /// </summary>
    public DateOnly ForcedNominationDate { get; set; }
    public int PurchaseContractId { get; set; }
    public bool IsAssigneeChanged { get; set; }
    public bool IsECProductType { get; set; }
    public int? VolumePercentage { get; set; }
    public decimal? VoluntaryVolume { get; set; }
    public bool IsVoluntaryPurchaseRequired { get; set; }
    public int PurchaseContractPeriodId { get; set; }
    public string NewNominationNumber { get; set; } = string.Empty;
}
