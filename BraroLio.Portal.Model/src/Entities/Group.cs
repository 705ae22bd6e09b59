/*
 * A named group within an org that holds its memberships and grants, both starting as empty lists,
 * and an optional group type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Group : IOrgEntity
{
    public int GroupId { get; set; }

    public int OrgId { get; set; }

    public Org? Org { get; set; }

    public string GroupName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;

    public List<Membership> Memberships { get; set; } = new();

    public List<Grant> Grants { get; set; } = new();

    /// <summary>
    /// Nullable, so a group may have no type; the [ForeignKey] below makes this the key behind
    /// GroupType.
    /// </summary>
    public GroupTypeEnum? GroupTypeId { get; set; }

    [ForeignKey(nameof(GroupTypeId))]
    public virtual GroupType? GroupType { get; set; }
}
