/*
 * Full detail of one invitation, built from an Invitation entity by an explicit cast. It also
 * serves as a result object through Valid and ErrorMessage. Status is derived on each read rather
 * than stored. Success and Failed return either this instance marked valid or a new error-only
 * instance.
 */
using System.Text.Json.Serialization;
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class InvitationDataDto
{
    public int InvitationId { get; set; }
    public int UserId { get; set; }
    public int OrgId { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public UserRole Role
    {
        get; set;
    }

    public string CreatingUserIdentifier { get; set; } = string.Empty;
    public string CreatingUserName { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
    public string Link { get; set; } = string.Empty;
    public string DefaultHome { get; set; } = string.Empty;
    public InvitationDataDto[] AdditionalInvitations { get; set; } = [];

    public DateTime CreatedUtc { get; set; }
    public DateTime ExpiresUtc { get; set; }
    public DateTime? AcceptedUtc { get; set; }
    public bool IsAccepted { get; set; }
    public bool IsRejected { get; set; }

    public string Groups { get; set; } = string.Empty;
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public InvitationStatus Status
    {
        // The checks run in order, so acceptance wins over rejection, and both win over expiry.
        // For example, IsAccepted true with an ExpiresUtc of yesterday still reports Accepted.
        // Expiry is compared with the current UTC time on each read, so the same object can move
        // from Pending to Expired.
        get
        {
            if (IsAccepted) { return InvitationStatus.Accepted; }
            if (IsRejected) { return InvitationStatus.Rejected; }
            if (ExpiresUtc < DateTime.UtcNow) { return InvitationStatus.Expired; }

            return InvitationStatus.Pending;
        }
    }

    public bool ReadOnly { get; set; }

    public List<CustomerDataDto> Customers { get; set; } = [];
    public List<AccountDataDto> Accounts { get; set; } = [];


    public int? AcceptedId { get; set; }
    public string? AcceptedUserName { get; set; }
    public int? AcceptedUserId { get; set; }

    /// <summary>
    /// Reads on Org, CreatedUser and User.Login are null-conditional, so an entity loaded without
    /// them still converts. AcceptedId and AcceptedUserId/AcceptedUserName are filled from the
    /// entity's CreatedUserId and CreatedUser. Customers, Accounts, AdditionalInvitations, Valid
    /// and ErrorMessage are not set and keep their defaults.
    /// </summary>
    public static explicit operator InvitationDataDto(Invitation v) => new()
    {
        InvitationId = v.InvitationId,
        OrgId = v.OrgId,
        OrgCode = v.Org?.OrgCode,
        AcceptedId = v.CreatedUserId,
        AcceptedUserId = v.CreatedUser?.UserId,
        AcceptedUserName = v.CreatedUser?.OrgUserName,
        AcceptedUtc = v.AcceptedUtc,
        ReadOnly = v.ReadOnly,
        CreatedUtc = v.CreatedUtc,
        CreatingUserIdentifier = v.User?.Login?.UserIdentifier,
        CreatingUserName = v.User?.Login?.UserName,
        Email = v.Email,
        ExpiresUtc = v.ExpiresUtc,
        Groups = v.Groups,
        IsAccepted = v.IsAccepted,
        IsRejected = v.IsRejected,
        Link = v.Link,
        Role = v.Role,
        Token = v.Token,
        DefaultHome = v.DefaultHome,
        UserId = v.UserId,
    };

    public bool Valid { get; set; }

    /// <summary>
    /// Marks this instance valid and returns it, so a converted invitation can be returned in one
    /// expression.
    /// </summary>
    public InvitationDataDto Success()
    {
        Valid = true;
        return this;
    }
    /// <summary>
    /// Returns a new instance holding only the error, leaving the instance it is called on
    /// unchanged.
    /// </summary>
    public InvitationDataDto Failed(string errorMessage) => new() { Valid = false, ErrorMessage = errorMessage };
    public string ErrorMessage { get; set; } = string.Empty;

}
