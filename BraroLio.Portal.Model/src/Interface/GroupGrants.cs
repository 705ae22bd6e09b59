/*
 * One grant in a group's detail view, filled by the GroupDataDto cast with its resource's name.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class GroupGrants
{
    public int GrantId { get; set; }
    public string ResourceName { get; set; } = string.Empty;
    public int ResourceId { get; set; }
    public Permission Permission { get; set; }
    public bool Clear { get; set; }
    public bool Deny { get; set; }
}
