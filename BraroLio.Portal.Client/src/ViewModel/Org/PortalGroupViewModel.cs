/*
 * Links a group to an org and a user through an optional membership, with a flag marking the group
 * as selected; every other field may be null.
 */
namespace BraroLio.Portal.Client.ViewModel.Org;

public class PortalGroupViewModel
{
    public int? OrgId { get; set; }
    public int? MembershipId { get; set; }
    public string? OrgCode { get; set; }
    public int? GroupId { get; set; }
    public string? GroupName { get; set; }
    public int? UserId { get; set; }
    public bool IsSelectedGroup { get; set; }
}
