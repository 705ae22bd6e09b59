/*
 * Carries the detail view of one permission grant. This adds the org code, group name and resource
 * name taken from related entities to the grant's own ids, permission, expiry and deny or clear
 * flags.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class GrantDataDto
{
    public int GrantId { get; set; }
    public int OrgId { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public string GroupName { get; set; } = string.Empty;
    public int GroupId { get; set; }
    public string ResourceName { get; set; } = string.Empty;
    public int ResourceId { get; set; }
    public Permission Permission { get; set; }
    public DateTime ExpiresDateTimeUtc { get; set; }
    public bool Deny { get; set; }
    public bool Clear { get; set; }
    /// <summary>
    /// Reads Org, Group and Resource on the grant. Each must be non-null, or reading its name
    /// throws during conversion.
    /// </summary>
    public static explicit operator GrantDataDto(Grant v)
            => new()
            {
                GrantId = v.GrantId,
                OrgId = v.OrgId,
                OrgCode = v.Org.OrgCode,
                GroupName = v.Group.GroupName,
                GroupId = v.GroupId,
                ResourceName = v.Resource.ResourceName,
                ResourceId = v.ResourceId,
                Permission = v.Permission,
                ExpiresDateTimeUtc = v.ExpiresDateTimeUtc,
                Deny = v.Deny,
                Clear = v.Clear
            };
}
