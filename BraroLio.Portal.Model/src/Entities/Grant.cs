/*
 * Grants or denies one permission on a resource to a group within an org, with a Clear flag and an
 * expiry.
 */
namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Grant : IOrgEntity
{
    public int GrantId { get; set; }
    public int OrgId { get; set; }
    public Org? Org { get; set; }

    public Group? Group { get; set; }

    public int GroupId { get; set; }

    public Resource? Resource { get; set; }

    public int ResourceId { get; set; }

    public Permission Permission { get; set; }

    public bool Deny { get; set; }

    public bool Clear { get; set; }

    /// <summary>
    /// Defaults to the last calendar day DateTime can hold, so a grant created without an expiry
    /// expires far in the future.
    /// </summary>
    public DateTime ExpiresDateTimeUtc { get; set; } = new(9999, 12, 31);
}
