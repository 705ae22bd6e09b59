/*
 * Defines a named resource in a tree through ParentResourceId, where a null parent marks a root
 * and ChildResources holds the resources beneath it. Grants and per-org links attach to each
 * resource, and OwnershipRequired defaults to false.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Resource
{
    public int ResourceId { get; set; }

    public int? ParentResourceId { get; set; }

    public string ResourceName { get; set; } = string.Empty;

    public bool OwnershipRequired { get; set; } = false;

    public virtual Resource? ParentResource { get; set; }

    public virtual ICollection<Grant> Grants { get; set; } = new List<Grant>();

    public virtual ICollection<Resource> ChildResources { get; set; } = new List<Resource>();

    public virtual ICollection<OrgResource> OrgResources { get; set; } = new List<OrgResource>();
}
