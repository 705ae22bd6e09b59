/*
 * Ties a site code to an org and carries the account child mappings that refer to it, starting as
 * an empty list.
 */
namespace BraroLio.Portal.Model.Entities;

public class Connection
{
    public int ConnectionId { get; set; }
    public int OrgId { get; set; }
    public string? SiteCode { get; set; }

    public virtual Org? Org { get; set; }
    public virtual List<AccountChildConnectionMapping> AccountChildConnectionMappings { get; set; } = new();
}
