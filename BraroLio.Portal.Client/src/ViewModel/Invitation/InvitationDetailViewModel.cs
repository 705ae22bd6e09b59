/*
 * Holds one invitation for display and editing: org and creator, recipient emails, token and link,
 * and role. It also carries lifecycle timestamps and flags, plus group, account and customer
 * names. Status is not stored; it is worked out from the flags and expiry each time it is read.
 * GetCreateDateString formats the creation time for display.
 */
using System.Text.Json.Serialization;
using BraroLio.Common.Enums;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Invitation;

public class InvitationDetailViewModel
{
    public string Name { get; set; }
    public int InvitationId { get; set; }
    public int UserId { get; set; }
    public int OrgId { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public string CreatingUserIdentifier { get; set; } = string.Empty;
    public string CreatingUserName { get; set; } = string.Empty;

    /// <summary>
    /// email name/address
    /// </summary>
    public List<string> Email { get; set; } = new();
    public string Token { get; set; } = string.Empty;
    public string Link { get; set; } = string.Empty;
    /// <summary>
    /// User role
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public UserRole Role { get; set; }

    /// <summary>
    /// invitation created DateTimeUTC
    /// </summary>
    public DateTime? Created { get; set; }
    /// <summary>
    /// invitation expires DateTimeUTC
    /// </summary>
    public DateTime? Expires { get; set; }
    /// <summary>
    /// invitation accepted
    /// </summary>
    public DateTime? Accepted { get; set; }

    /// <summary>
    /// invitation is accepted
    /// </summary>
    public bool IsAccepted { get; set; }

    /// <summary>
    /// invitation is rejected
    /// </summary>
    public bool IsRejected { get; set; }

    public string StatusHelperText { get; set; } = string.Empty;

    public InvitationStatus Status
    {
        get
        {
            // Checks run in priority order, so an accepted invitation reports Accepted even if it
            // is also rejected or past expiry, and rejected beats expired.
            if (IsAccepted)
                return InvitationStatus.Accepted;
            if (IsRejected)
                return InvitationStatus.Rejected;
            // A null Expires makes this comparison false, so an invitation with no expiry stays
            // Pending; the comparison uses local time from DateTime.Now.
            if (Expires < DateTime.Now)
                return InvitationStatus.Expired;
            return InvitationStatus.Pending;
        }
    }

    public List<string> Groups { get; set; } = [];

    public List<string> Accounts { get; set; } = [];
    public List<string> Customers { get; set; } = [];

    public bool ReadOnly { get; set; }

    /// <summary>
    /// The pattern gives day, abbreviated month name, four-digit year, then 24-hour hours and
    /// minutes.
    /// </summary>
    public string GetCreateDateString()
        => Created.TryCastDateTimeString("dd MMM yyyy HH:mm");
}
