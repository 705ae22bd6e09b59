/*
 * Header record for a received credit balance file, linking the stored file, distributor,
 * jurisdiction and an optional acknowledgement by plain ids, with no navigation properties. The
 * period bounds are dates without a time part, and the receipt and processing timestamps stay null
 * until they are set.
 */
using System;

namespace BraroLio.Taldaza.SharedModel.Models;

public class CreditBalanceFile
{
    public int CreditBalanceFileId { get; set; }
    public int JurisdictionId { get; set; }
    public int FileId { get; set; }
    public int DistributorId { get; set; }
    public int TransactionStatusId { get; set; }
    public string? Direction { get; set; }
    public DateOnly? PeriodStart { get; set; }
    public DateOnly? PeriodEnd { get; set; }
    public DateTime? ReceivedAtUtc { get; set; }
    public DateTime? ProcessedAtUtc { get; set; }
    public int? AcknowledgementId { get; set; }
    public int OrgId { get; set; }
}
