/*
 * Links a login to an org as a user and holds an org-specific name and string id plus admin, owner
 * and active flags. The user also carries collections for its file downloads, invitations, labels,
 * memberships, files, accounts, customers and purchase groups. The user is an IOrgEntity through
 * its OrgId.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class User : IOrgEntity
{
    public int UserId { get; set; }

    public int OrgId { get; set; }

    public int LoginId { get; set; }

    public string? OrgUserName { get; set; }

    /// <summary>
    /// A string id kept separate from the integer UserId key.
    /// </summary>
    public string? OrgUserId { get; set; }

    public bool IsAdmin { get; set; }

    public bool IsOwner { get; set; }

    public bool IsActive { get; set; }

    public virtual Login Login { get; set; } = null!;

    public virtual Org Org { get; set; } = null!;

    public virtual ICollection<FileRequestDownload> FileRequestDownloads { get; set; } = new List<FileRequestDownload>();

    /// <summary>
    /// Invitation refers to User through two references, so each reference gets its own inverse
    /// collection here and in InvitationUsers.
    /// </summary>
    public virtual ICollection<Invitation> InvitationCreatedUsers { get; set; } = new List<Invitation>();

    public virtual ICollection<Invitation> InvitationUsers { get; set; } = new List<Invitation>();

    public virtual ICollection<Label> Labels { get; set; } = new List<Label>();

    public virtual ICollection<Membership> Memberships { get; set; } = new List<Membership>();

    public virtual ICollection<PortalFile> PortalFiles { get; set; } = new List<PortalFile>();

    public virtual ICollection<UserAccount> UserAccounts { get; set; } = new List<UserAccount>();

    public virtual ICollection<UserCustomer> UserCustomers { get; set; } = new List<UserCustomer>();

    public virtual ICollection<PurchaseGroupUser> PurchaseGroupUsers { get; set; } = new List<PurchaseGroupUser>();
}
