using BraroLio.Common.Enums;

namespace BraroLio.Portal.Model.Entities;

/// <summary>
/// An invitation for one e-mail address to join an org. Groups, Accounts and Customers hold the
/// chosen names as comma-separated lists; CreatedUser is the user made when it is accepted.
/// </summary>
[CoreEntity]
public class Invitation : IOrgEntity
{
    public int InvitationId { get; set; }

    public int OrgId { get; set; }

    /// <summary>
    /// The user who sent the invitation.
    /// </summary>
    public int UserId { get; set; }

    public int? CreatedUserId { get; set; }

    public string Email { get; set; } = null!;

    public string Token { get; set; } = null!;

    public string Link { get; set; } = null!;

    public string? DefaultHome { get; set; }

    public string? Groups { get; set; }

    public string? Accounts { get; set; }

    public string? Customers { get; set; }

    public UserRole Role { get; set; }

    public bool ReadOnly { get; set; }

    public DateTime CreatedUtc { get; set; }

    public DateTime ExpiresUtc { get; set; }

    public DateTime? AcceptedUtc { get; set; }

    public bool IsAccepted { get; set; }

    public bool IsRejected { get; set; }

    public virtual Org Org { get; set; } = null!;

    public virtual User User { get; set; } = null!;

    public virtual User? CreatedUser { get; set; }
}
