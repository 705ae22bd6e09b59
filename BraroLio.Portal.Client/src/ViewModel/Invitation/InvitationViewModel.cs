/*
 * Flat invitation record with a single email and UTC timestamps. Unlike the detail view, Status is
 * a stored value and is not derived from the flags or expiry.
 */
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Invitation;

public class InvitationViewModel
{
    public int InvitationId { get; set; }
    public int UserId { get; set; }
    public int OrgId { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;

    /// <summary>
    /// Only code in this assembly can set the creation time.
    /// </summary>
    public DateTime CreatedUtc { get; internal set; }
    public DateTime ExpiresUtc { get; set; }
    public DateTime? AcceptedUtc { get; set; }

    public bool IsAccepted { get; set; }
    public bool IsRejected { get; set; }

    public InvitationStatus Status { get; set; }
    public UserRole Role { get; set; }
}
