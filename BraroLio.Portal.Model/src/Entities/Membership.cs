/*
 * Puts a User into a Group within an Org; it implements IOrgEntity through OrgId and Org.
 */
namespace BraroLio.Portal.Model.Entities;

public class Membership : IOrgEntity
{
    public int MembershipId { get; set; }

    public int GroupId { get; set; }

    public Group Group { get; set; } = null!;

    public int UserId { get; set; }

    public User User { get; set; } = null!;

    public Org Org { get; set; } = null!;

    public int OrgId { get; set; }
}
