/*
 * One member in a group's detail view, filled by the GroupDataDto cast from the membership, its
 * user and that user's login.
 */
namespace BraroLio.Portal.Model.Interface;

public class GroupMembership
{
    public int MembershipId { get; set; }
    public int UserId { get; set; }
    public string OrgUserId { get; set; } = string.Empty;
    public string OrgUserName { get; set; } = string.Empty;
    public string LoginName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public int LoginId { get; set; }
}
