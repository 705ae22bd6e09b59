/*
 * A dispute code as defined for one jurisdiction, with a required code, name and description, and
 * the mappings that tie it to internal DisputeCode rows.
 */
using System.Collections.Generic;

namespace BraroLio.Taldaza.SharedModel.Models;

public class JurisdictionDisputeCode
{
    public int DisputeCodeId { get; set; }
    public int JurisdictionId { get; set; }
    public string Code { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string Description { get; set; } = null!;

    public virtual ICollection<DisputeCodeJurisdictionMapping> DisputeCodeJurisdictionMappings { get; set; } = new List<DisputeCodeJurisdictionMapping>();
}
