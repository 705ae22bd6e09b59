/*
 * Holds one read record tied to a parent site id, with its version, estimated and final flags,
 * nullable net value, quality, read type and creation time.
 */
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class CisDayRecordDto
{
    public DateTime ReadDate { get; set; }
    public short VersionNumber { get; set; }
    public int ParentSite_Id { get; set; }
    public bool IsEstimated { get; set; }
    public bool IsFinal { get; set; }
    public decimal? NetValue { get; set; }
    public DateTime CreatedUtc { get; set; }
    public int ReadQuality { get; set; }
    public CisReadType ReadType { get; set; }
}
