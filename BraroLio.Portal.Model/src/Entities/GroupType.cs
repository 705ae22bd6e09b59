/*
 * Names each GroupTypeEnum value and lists the groups of that type, starting with none.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class GroupType
{
    public GroupTypeEnum GroupTypeId { get; set; }

    public string Name { get; set; } = string.Empty;

    public virtual ICollection<Group> Groups { get; set; } = new List<Group>();
}
