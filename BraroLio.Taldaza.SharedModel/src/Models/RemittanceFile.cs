/*
 * Entity for a remittance file of one distributor and jurisdiction, carrying record count and
 * totals, receive and processing times, a status and an optional link to a TaldazaFile.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class RemittanceFile
{
    public int JurisdictionId { get; set; }

    public int RemittanceFileId { get; set; }

    public int? FileId { get; set; }

    public int DistributorId { get; set; }

    public DateTime Timestamp { get; set; }

    public int StatusId { get; set; }

    public string? Direction { get; set; } = null!;

    public int RemittanceRecordCount { get; set; }

    public decimal TotalAmountExclGst { get; set; }

    public decimal TotalGstPayable { get; set; }

    public decimal TotalPayble { get; set; }

    public DateTime ReceivedAtUtc { get; set; }

    /// <summary>
    /// Unlike ReceivedAtUtc, this is nullable, so an unprocessed file can leave it null.
    /// </summary>
    public DateTime? ProcessedAtUtc { get; set; }

    public int? AcknowledgementId { get; set; }

    public int OrgId { get; set; }

    public virtual Distributor Distributor { get; set; } = null!;

    public virtual TaldazaFile? File { get; set; }

    /// <summary>
    /// The details that point at this file through their optional RemittanceFileId; the list starts
    /// empty.
    /// </summary>
    public virtual ICollection<RemittanceDetail> RemittanceDetails { get; set; } = new List<RemittanceDetail>();
}
