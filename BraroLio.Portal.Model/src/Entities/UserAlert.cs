/*
 * Links an alert to a login, with creator details from ICreatedBy. UserGroupId is the foreign key
 * for the User navigation, which resolves to a Login and not to a User entity.
 */
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Entities.Base;

namespace BraroLio.Portal.Model.Entities;

public partial class UserAlert : ICreatedBy
{
    public int Id { get; set; }
    public int AlertId { get; set; }
    public int UserGroupId { get; set; }

    public string? CreatedBy { get; set; }
    public string? CreatedName { get; set; }
    public DateTime CreatedUtc { get; set; }

    public virtual Alert Alert { get; set; } = null!;

    [ForeignKey("UserGroupId")]
    public virtual Login User { get; set; } = null!;
}
