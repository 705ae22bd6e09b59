/*
 * Header for a received dispute notification file. It links the stored TaldazaFile, the
 * distributor and an optional acknowledgement, and records a record count, file and internal
 * timestamps, and receipt and processing times. It owns the dispute detail and dispute update
 * advice rows that point back to it, and both collections start empty.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class DisputeNotificationFile
{
    public int DisputeFileId { get; set; }
    public int JurisdictionId { get; set; }
    public int FileId { get; set; }
    public int DistributorId { get; set; }
    public DateTime? DisputeFileTimestamp { get; set; }
    public DateTime? InternalTimestamp { get; set; }
    /// <summary>
    /// Marked obsolete; the enum-typed Status below is the other status field on this record.
    /// </summary>
    [Obsolete]
    public int TransactionStatusId { get; set; }
    public string? Direction { get; set; }
    public int RecordCount { get; set; }
    public DateTime? ReceivedAtUtc { get; set; }
    public DateTime? ProcessedAtUtc { get; set; }
    /// <summary>
    /// Nullable foreign key for the optional Acknowledgement navigation.
    /// </summary>
    public int? AcknowledgementId { get; set; }
    public int OrgId { get; set; }

    public eTaldazaDisputeFileStatus Status { get; set; }
    public string? Note { get; set; }

    public virtual Acknowledgement? Acknowledgement { get; set; }

    public virtual Distributor Distributor { get; set; } = null!;

    public virtual TaldazaFile File { get; set; } = null!;

    public virtual ICollection<DisputeDetail> DisputeDetails { get; set; } = new List<DisputeDetail>();

    public virtual ICollection<DisputeUpdateAdvice> DisputeUpdateAdvices { get; set; } = new List<DisputeUpdateAdvice>();

}
