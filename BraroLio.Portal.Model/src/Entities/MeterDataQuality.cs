/*
 * Lookup row for a meter data quality code, keyed by a byte, with flags for actual, final,
 * estimated, predicated, billable and error.
 */
namespace BraroLio.Portal.Model.Entities;

public class MeterDataQuality
{
    public byte MeterDataQualityId { get; set; }

    public string QualityCode { get; set; } = null!;

    public bool IsActual { get; set; }

    public bool IsFinal { get; set; }

    public bool IsEstimated { get; set; }

    public bool IsPredicated { get; set; }

    public bool IsBillable { get; set; }

    public bool IsError { get; set; }

    public string? ShortCode { get; set; }
}
