/*
 * Maps property names of NominationNotificationDto to display labels used in user history.
 * ContractNominationDetailDto carries only a nomination status.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Model.Models.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Models.ProgressivePurchasing.ContractNomination;

public class ContractNominationDetailDto
{
    public NominationStatusEnum Status { get; set; }
}

public class FriendlyUserHistory
{
    public const string NominationStatusId = "Nomination Status";
    public const string AssigneeId = "Assigned To";
    public const string NominationLockedStatusId = "Nomination Locked Status";

    /// <summary>
    /// Keys come from nameof, so they follow any rename of those properties. A lookup of
    /// "AssigneeId" returns "Assigned To". Keys are matched case-sensitively.
    /// </summary>
    public static readonly Dictionary<string, string> PropertyMap = new()
    {
        { nameof(NominationNotificationDto.NominationStatusId), NominationStatusId },
        { nameof(NominationNotificationDto.AssigneeId), AssigneeId },
        { nameof(NominationNotificationDto.NominationLockedStatusId), NominationLockedStatusId }
    };
}
