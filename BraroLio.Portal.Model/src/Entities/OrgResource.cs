/*
 * Links an Org to a Resource and marks whether that pairing is active.
 */
namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class OrgResource
{
    public int OrgId { get; set; }

    public virtual Org Org { get; set; } = null!;

    public int ResourceId { get; set; }

    public virtual Resource Resource { get; set; } = null!;


    public bool IsActive { get; set; }
}
