/*
 * Carries a grant row for list results and offers two ways to build it. One is an explicit
 * conversion from a single Grant object already in memory. The other is a projection over a Grant
 * query that yields the same eleven fields and is evaluated only when enumerated.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class GrantItemDto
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
    /// Like the detail conversion, this reads names through Org, Group and Resource, so each must
    /// be non-null on the supplied grant.
    /// </summary>
    public static explicit operator GrantItemDto(Grant v)
            => new()
            {
                GrantId = v.GrantId,
                OrgId = v.OrgId,
                GroupId = v.GroupId,
                ResourceId = v.ResourceId,
                Permission = v.Permission,
                ExpiresDateTimeUtc = v.ExpiresDateTimeUtc,
                Deny = v.Deny,
                Clear = v.Clear,
                OrgCode = v.Org.OrgCode,
                GroupName = v.Group.GroupName,
                ResourceName = v.Resource.ResourceName
            };
    /// <summary>
    /// Builds the same field mapping as the conversion above as an expression over the query, so
    /// the related names are read as part of the query when it runs.
    /// </summary>
    public static IQueryable<GrantItemDto> Select(IQueryable<Grant> source)
            => source.Select(v => new GrantItemDto
            {
                GrantId = v.GrantId,
                OrgId = v.OrgId,
                GroupId = v.GroupId,
                ResourceId = v.ResourceId,
                Permission = v.Permission,
                ExpiresDateTimeUtc = v.ExpiresDateTimeUtc,
                Deny = v.Deny,
                Clear = v.Clear,
                OrgCode = v.Org.OrgCode,
                GroupName = v.Group.GroupName,
                ResourceName = v.Resource.ResourceName
            });
}
